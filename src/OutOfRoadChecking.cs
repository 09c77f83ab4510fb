using UnityEngine;

// Tracks whether the car is off the road: road triggers are tagged "Road"; outside all of them it is off.
public class OutOfRoadChecking : MonoBehaviour
{
	public string roadTag = "Road";
	public bool isOutOfRoad;

	private int roadsInside;

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag != roadTag)
			return;
		roadsInside++;
		isOutOfRoad = false;
	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag != roadTag)
			return;
		roadsInside = Mathf.Max(0, roadsInside - 1);
		isOutOfRoad = roadsInside == 0;
	}
}
