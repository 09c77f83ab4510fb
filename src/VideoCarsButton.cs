using System.Collections.Generic;
using UnityEngine;

// "Watch ads for this car": plays the car's ad playlist; once the car is unlocked by its ads its buttons go away.
public class VideoCarsButton : MonoBehaviour
{
	static readonly List<VideoCarsButton> all = new List<VideoCarsButton>();
	public string carId;

	void Awake() { all.Add(this); }
	void OnDestroy() { all.Remove(this); }

	string CarId
	{
		get
		{
			if (!string.IsNullOrEmpty(carId)) return carId;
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
