/*
 * Swaps child icons between "icon" when released and "icon_d" when pressed. OnPress enables the
 * new icon at once. LateUpdate hides the old icon only after the state changes, so one icon is
 * visible at each step.
 */
using UnityEngine;

public class UIButtonUpDown : MonoBehaviour
{
	private bool nowPressed;

	private bool latePressed;

	private void Start()
	{
		// Starting latePressed as true with nowPressed false forces the first LateUpdate to hide
		// "icon_d".
		latePressed = true;
		OnPress(false);
	}

	private void LateUpdate()
	{
		if (nowPressed != latePressed)
		{
			if (nowPressed)
			{
				utiles.enableChildrenByName(base.gameObject.transform, false, "icon");
			}
			else
			{
				utiles.enableChildrenByName(base.gameObject.transform, false, "icon_d");
			}
			latePressed = nowPressed;
		}
	}

	private void OnPress(bool isPressed)
	{
		nowPressed = isPressed;
		if (nowPressed)
		{
			utiles.enableChildrenByName(base.gameObject.transform, true, "icon_d");
		}
		else
		{
			utiles.enableChildrenByName(base.gameObject.transform, true, "icon");
		}
	}
}
