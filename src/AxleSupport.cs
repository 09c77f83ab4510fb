/*
 * Switches the sibling CarControl between rear-wheel and four-wheel drive when OnFourWheel or
 * OnRearWheel is called, and shows the indicator only for four-wheel drive.
 */
using UnityEngine;

public class AxleSupport : MonoBehaviour
{
	public GameObject fourWheelIndicator;

	void OnFourWheel()
	{
		SetDrive(CarType.DriveType_4WD);
	}

	void OnRearWheel()
	{
		SetDrive(CarType.DriveType_Rear);
	}

	private void SetDrive(CarType type)
	{
		CarControl control = GetComponent<CarControl>();
		if (control != null)
			control.carType = type;
		if (fourWheelIndicator != null)
			fourWheelIndicator.SetActive(type == CarType.DriveType_4WD);
	}
}
