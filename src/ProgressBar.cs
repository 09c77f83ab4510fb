/*
 * Sets the child "foreground" x scale to Progress percent of its first-seen scale. For example, an
 * original x of 2 with Progress 25 gives 2 * 25 * 0.01 = 0.5.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
	Transform background = null;
	Transform foreground = null;
	Vector3 orginalForegroundPosition;
	Vector3 orginalForegroundScale;
	Vector3 foregroundDirection;
	int progress = 50;

	public int Progress
	{
		get { return progress; }
		set
		{
			progress = value;
			setProgress();
		}
	}

	void setProgress()
	{
		// On the first set, finds the children and captures the foreground's starting scale as the
		// 100% width.
		if (background == null)
		{
			background = transform.FindChild("background");
			foreground = transform.FindChild("foreground");
			orginalForegroundScale = foreground.localScale;
			orginalForegroundPosition = foreground.localPosition;
			foregroundDirection = foreground.right;
		}

		Vector3 s = foreground.localScale;
		s.x = (orginalForegroundScale.x * progress * 0.01f);
		foreground.localScale = s;
	}
}
