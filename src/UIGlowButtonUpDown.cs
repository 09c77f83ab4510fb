/*
 * Shows children named "Glow" while the button is pressed and hides them otherwise. The state is
 * reset on Start and each OnEnable. LateUpdate reapplies the same visibility once after each
 * change.
 */
using UnityEngine;

public class UIGlowButtonUpDown : IgnoreTimeScale
{
	private bool nowPressed;

	private bool latePressed;

	private void Start()
	{
		latePressed = true;
		OnPress(false);
	}

	private void OnEnable()
	{
		// Setting latePressed opposite to the released state forces LateUpdate to reapply the
		// hidden glow after re-enabling.
		latePressed = true;
		OnPress(false);
	}

	private void LateUpdate()
	{
		if (nowPressed != latePressed)
		{
			if (nowPressed)
			{
				utiles.enableChildrenByName(base.gameObject.transform, true, "Glow");
			}
			else
			{
				utiles.enableChildrenByName(base.gameObject.transform, false, "Glow");
			}
			latePressed = nowPressed;
		}
	}

	private void OnPress(bool isPressed)
	{
		nowPressed = isPressed;
		if (nowPressed)
		{
			utiles.enableChildrenByName(base.gameObject.transform, true, "Glow");
		}
		else
		{
			utiles.enableChildrenByName(base.gameObject.transform, false, "Glow");
		}
	}
}
