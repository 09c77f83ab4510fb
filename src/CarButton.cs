using UnityEngine;

// A button for one car of the garage: shows its name and lock, and picks the car in the garage's car grid.
public class CarButton : MonoBehaviour
{
	public string CarId;
	public UIGridSelected grid;
	public GameObject handler;
	public UILabel nameLabel;
	public GameObject lockIcon;

	void Start() { setInfo(); }

	public static CarInformations Find(string carId)
	{
		if (string.IsNullOrEmpty(carId)) return null;
		foreach (CarInformations c in CarInformations.all)
			if (c != null && c.carID.ToLower() == carId.ToLower()) return c;
		return null;
	}

	// Selects the car in the grid (the garage shows it), then refreshes the button.
	public void SetCar(string carId)
	{
		CarId = carId;
		CarInformations car = Find(carId);
		if (car != null && grid != null && grid.Selected != car.gameObject)
			grid.Selected = car.gameObject;
		setInfo();
	}

	public void setInfo()
	{
		CarInformations car = Find(CarId);
		if (car == null) return;
		if (nameLabel != null) nameLabel.text = string.IsNullOrEmpty(car.coloredName) ? car.carName : car.coloredName;
		if (lockIcon != null) lockIcon.SetActive(!car.unlocked);
	}

	void OnClick()
	{
		SetCar(CarId);
		if (handler != null) handler.SendMessage("OnClick", this, SendMessageOptions.DontRequireReceiver);
	}
}
