/*
 * Tracks the car the player drives, stops a car by zeroing its inputs with full brake, and toggles
 * slow motion through Time.timeScale.
 */
using UnityEngine;

public class CarMain : MonoBehaviour
{
	public static bool speedHackDetected;

	public CarControl[] Cars = new CarControl[1];
	public bool gamePaused;
	public bool isSlowMo;
	public float slowTime = 5f;
	public float slowMoScale = 0.3f;
	public float regenerationTime = 5f;

	private CarControl selectedCar;

	public CarControl getSelectedCar()
	{
		return selectedCar;
	}

	public void SelectCar(CarControl car)
	{
		if (car == null)
			return;
		// Selecting a different car first leaves the previously selected one braked and disabled.
		if (selectedCar != null && selectedCar != car)
			DisableCar(selectedCar);
		selectedCar = car;
		car.enabled = true;
	}

	public void DisableCar(CarControl car)
	{
		if (car == null)
			return;
		car.motorInput = 0;
		car.steerInput = 0;
		car.brakeInput = 1;
		car.handbrakeInput = 0;
		car.enabled = false;
		if (selectedCar == car)
			selectedCar = null;
	}

	public void _ToggleSlowMo()
	{
		// Slow motion is refused while paused or once a speed hack is flagged, and the time scale
		// stays as it was.
		if (gamePaused || speedHackDetected)
			return;
		isSlowMo = !isSlowMo;
		Time.timeScale = isSlowMo ? slowMoScale : 1f;
	}
}
