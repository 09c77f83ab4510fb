using UnityEngine;

// The garage's tap areas on the shown car (FocusAreaClass, e.g. its number plates): on only while the car is owned,
// so a locked car can't be customised.
public class DrawFocuseArea : MonoBehaviour
{
	public bool focusEnabled = true;

	public void EnableFocus() { SetFocus(true); }
	public void DisableFocus() { SetFocus(false); }

	void SetFocus(bool on)
	{
		focusEnabled = on;
		foreach (FocusAreaClass area in FocusAreaClass.all)
			area.SetFocus(on);
	}

	void OnEnable() { SetFocus(focusEnabled); }
}
