/*
 * Logs error messages at start and on press-down; the TrackData lookup only chooses which message.
 * onOK activates the UIRadioButton on the object named controlsButton when one exists.
 */
using UnityEngine;

public class SettingsProfileButton : MonoBehaviour
{
	void Start()
	{
		Debug.LogError("Is this used ? ...");
	}

	void OnPress(bool pressed)
	{
		if (pressed)
		{
			TrackData td = TrackListData.GetDataOf(Application.loadedLevelName);
			if (td == null)
			{
				Debug.LogError("Is this used?");
			}
			else
			{
				Debug.LogError("Is this used ? ...");
			}
		}
	}

	void onOK()
	{
		GameObject controlsB = GameObject.Find("controlsButton");
		if (controlsB)
		{
			controlsB.GetComponent<UIRadioButton>().Activate();
		}
	}
}
