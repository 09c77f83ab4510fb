using UnityEngine;

// A car of the daily rewards list: shows the car (greyed while not owned); a tap shows it in the garage.
public class CarButton1 : MonoBehaviour
{
	public string CarId;
	public UIGridSelected grid;
	public UILabel nameLabel;
	public UITexture icon;
	public Color lockedColor = new Color(1f, 1f, 1f, 0.4f);

	public void SetCar(string carId)
	{
		CarId = carId;
		CarInformations car = CarButton.Find(carId);
		if (nameLabel != null) nameLabel.text = car == null ? carId : (string.IsNullOrEmpty(car.coloredName) ? car.carName : car.coloredName);
		if (icon != null) icon.color = car != null && car.unlocked ? Color.white : lockedColor;
	}

	void OnClick()
	{
		CarInformations car = CarButton.Find(CarId);
		if (car != null && grid != null && grid.Selected != car.gameObject)
			grid.Selected = car.gameObject;
	}
}
