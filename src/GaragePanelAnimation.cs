/*
 * Toggles a garage panel between its slide-in and slide-out animations. The lazily found static
 * instance stays null if no such component exists in the scene.
 */
using UnityEngine;

public class GaragePanelAnimation : MonoBehaviour {

	private static GaragePanelAnimation _instance;
	public static GaragePanelAnimation instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObject.FindObjectOfType<GaragePanelAnimation>();
			}

			return _instance;
		}
	}
	public string lastAnimationPlayed = "NO ANIMATION TO PLAY";
	public void ToggleAnimation () {
		// The initial value is neither animation name, so the first toggle always slides in.
		if(lastAnimationPlayed == "GarageSlideIn"){
			animation.CrossFade("GarageSlideOut");
			lastAnimationPlayed = "GarageSlideOut";
		}else{
			animation.CrossFade("GarageSlideIn");
			lastAnimationPlayed = "GarageSlideIn";
		}
	}
}
