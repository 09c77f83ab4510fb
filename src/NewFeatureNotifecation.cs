/*
 * Shows a one-time notice marker: the object's hierarchy path keys a stored flag, and a click sets
 * the flag, hides the marker and forwards the click to button.
 */
using UnityEngine;

public class NewFeatureNotifecation : UnityEngine.MonoBehaviour
{

	public UnityEngine.GameObject button;

	string nameStr = string.Empty;

	void Awake()
	{
		for (UnityEngine.Transform t = transform; t != null; t = t.parent)
		{
			// Each ancestor is prepended, so an object "Badge" under "Menu" yields "Menu/Badge/".
			nameStr = t.gameObject.name + "/" + nameStr;
		}

		UnityEngine.Debug.Log("====================================== " + nameStr);
		if (EncryptedPlayerPrefs.GetInt("notifecation_" + nameStr, 0) == 1)
		{
			gameObject.SetActive(false);
		}
	}

	void Start()
	{
	}

	void OnClick()
	{
		EncryptedPlayerPrefs.SetInt("notifecation_" + nameStr, 1); 
		gameObject.SetActive(false);
		button.SendMessage("OnClick");

	}

}
