/*
 * Switches between four control-scheme objects so only one stays active: each activate method
 * first turns all four off, then enables its own.
 */
using UnityEngine;

public class ActivateControl : MonoBehaviour
{
	public GameObject keyboard;
	public GameObject joypad;
	public GameObject joystick;
	public GameObject accelerometer;
	
	
	/// <summary>
	/// Needs all four references assigned; an unassigned one fails here before any control is
	/// enabled.
	/// </summary>
	void disableAllControls()
	{
		keyboard.active = false;
		joypad.active = false;
		joystick.active = false;
		accelerometer.active = false; 
	}
	
	void activateKeyboard()
	{
		disableAllControls();
		keyboard.active = true;
	}
	
	void activateJoypad()
	{
		disableAllControls();
		joypad.active = true;
	}
	
	void activateJoystick()
	{
		disableAllControls();
		joystick.active = true;
	}
	
	void activateAccelerometer()
	{
		disableAllControls();
		accelerometer.active = true;
	}
}
