/*
 * Opens the store URL from ConfigFile.GooglePlayUrl when the object receives an OnClick message.
 */
using UnityEngine;

public class UpdateButton : MonoBehaviour
{
	void OnClick()
	{
		Application.OpenURL(ConfigFile.GooglePlayUrl);
	}
}
