/*
 * On click, hides any CameraRotate GUI, opens the "Player Credits " screen and sets camera
 * DisableRotating to 1000.
 */
using UnityEngine;

public class PlayerDevMenuButton : MonoBehaviour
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
		GuiManager.SetGui("Player Credits ", string.Empty);
		if (CameraRotate.instance != null)
		{
			CameraRotate.instance.DisableRotating = 1000;
		}
	}
}
