using System.Collections.Generic;
using UnityEngine;

// A hidden room: its contents show while a car is inside any of its triggers.
public class MysteryRoom : MonoBehaviour
{
	public GameObject contents;
	public List<GameObject> carsInside = new List<GameObject>();

	void Start()
	{
		if (contents != null)
			contents.SetActive(false);
	}

	public void CarEnteredRoom(RoomTrigger trigger, GameObject car)
	{
		if (!carsInside.Contains(car))
			carsInside.Add(car);
		Refresh();
	}

	public void CarExitedRoom(RoomTrigger trigger, GameObject car)
	{
		carsInside.Remove(car);
		Refresh();
	}

	private void Refresh()
	{
		if (contents != null)
			contents.SetActive(carsInside.Count > 0);
	}
}
