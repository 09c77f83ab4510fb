/*
 * Shows the Everyplay button and opens the game feed when it is clicked. On devices without
 * Everyplay support, it turns the feature off, makes the button unclickable and swaps its icon.
 */
using UnityEngine;

public class ShowEveryplay : MonoBehaviour 
{
	#region Unity function
	// Use this for initialization
	void Start () 
	{
		Show();
	}
	#endregion
	
	#region Public Function
	public void Show()
	{
		gameObject.SetActive(true);
		if (!Everyplay.IsSupported())
		{
			Debug.Log("Everyplay not supported for this device");
			// Turning off the collider stops the button from receiving clicks, so OnClick is never
			// reached on unsupported devices.
			EveryplayManager.EnableEveryplay = false;
			collider.enabled = false;	
			
			// Replaces the icon with the "Everyplay_d" texture file on the child named "icon".
			utiles.findChildByName<UITextureDynamic>(gameObject, "icon",false).File = "Everyplay_d";
		}
	}
	
	public void OnClick()
	{
		Debug.Log("OnEveryPlay");
        Everyplay.ShowWithPath("/feed/game");
	}
	
	#endregion
}
