/*
 * Turns the assigned motion-blur component on or off from the mobile settings flag.
 */
using UnityEngine;

public class SettingsApply : MonoBehaviour {
	
	public MonoBehaviour AmplifyMotionMobile;
	
	void Start () {
		if (AmplifyMotionMobile){
			AmplifyMotionMobile.enabled = MobileSettings.isMotionBlur;
		}
	}
}
