using UnityEngine;

// One colour of the paint shop's primary (body) or secondary (rims) palette: a tap paints the shown car with it and
// saves it; the marker shows which button holds the car's current colour.
public class PaintButton : MonoBehaviour
{
	public int colorIndex;
	public bool secondary;
	public GameObject selection;
	public bool selected;

	public string ColorName { get { return PaintPalette.instance.Name(colorIndex); } }

	public void makeSelection(string currentColor)
	{
		selected = !string.IsNullOrEmpty(currentColor) && PaintPalette.instance.GetColor(currentColor) == PaintPalette.instance.GetColor(ColorName);
		if (selection != null) selection.SetActive(selected);
	}

	void OnClick()
	{
		CarInformations car = ToggleUnlockButton.Instance != null ? ToggleUnlockButton.Instance.currentCar : null;
		if (car == null) car = CarInformations.GetSelectedCar();
		if (car == null || car.isLocked) return;

		string c = ColorName;
		if (secondary) car.SetSecondaryColor(c);
		else car.SetPrimaryColor(c);
		if (car.carInstance != null)
			foreach (SetTextureFromPlayerPref s in car.carInstance.GetComponentsInChildren<SetTextureFromPlayerPref>())
			{
				if (secondary) s.SetSecondaryColor(c);
				else s.SetPrimaryColor(c);
			}
		if (PaintShop.Instance != null)
		{
			PaintShop.Instance.Setup(car);
			PaintShop.Instance.Refresh();
		}
	}
}
