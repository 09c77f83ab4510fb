/*
 * On click, hides any CameraRotate GUI, clears all GUI and logs an error message.
 */
using UnityEngine;

public class SettingsButton : MonoBehaviour
{
	void Start()
	{
	}

	void OnClick()
	{
		CameraRotate r = FindObjectOfType(typeof(CameraRotate)) as CameraRotate;
		if (r != null)
		{
			r.DisableGUI();
		}
		GuiManager.ClearGui();
		Debug.LogError("Is this used?");
	}
}
