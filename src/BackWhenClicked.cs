using UnityEngine;

/// <summary>
/// it's add on the GameObject and if user tapped on it will back to previous screen
/// </summary>
public class BackWhenClicked : MonoBehaviour 
{
	void OnClick()
	{
		// Behaves as the back/escape action when the attached object is clicked.
		GuiManager.OnEscape();
	}
}
