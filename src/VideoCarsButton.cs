using System.Collections.Generic;
using UnityEngine;

// "Watch ads for this car": plays the ad playlist of the car on show; once it is unlocked by its ads the buttons go away.
public class VideoCarsButton : MonoBehaviour
{
	static readonly List<VideoCarsButton> all = new List<VideoCarsButton>();

	void Awake() { all.Add(this); }
	void OnDestroy() { all.Remove(this); }

	string CarId
	{
		get
		{
			ToggleUnlockButton t = ToggleUnlockButton.Instance;
			return t != null && t.currentCar != null ? t.currentCar.carID : null;
		}
	}

	void OnClick()
	{
		string id = CarId;
		if (!string.IsNullOrEmpty(id) && AdManager.Instance != null) AdManager.ShowAdPlaylist(id);
	}

	public static void UnlockCar(string carId)
	{
		if (AdManager.Instance != null) AdManager.Instance.Reset();
		foreach (VideoCarsButton b in all.ToArray())
		{
			string id = b.CarId;
			if (id != null && id.ToLower() == (carId ?? string.Empty).ToLower()) b.gameObject.SetActive(false);
		}
	}
}
