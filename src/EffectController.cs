/*
 * Every frame, disables four optional image effects when the quality level is below Good and
 * enables them otherwise. Unassigned references are skipped.
 */
using UnityEngine;

public class EffectController : MonoBehaviour
{
	public Generate2DReflection generate2dReflection;

	public GlowEffectThreshold_26 glowEffect;

	public MotionBlurEdge motionBlur;

	public ColorCorrectionEffect colorCorrection;

	private void Update()
	{
		// Because this runs in every Update, enabling or disabling these effects elsewhere is
		// overridden on the next frame.
		if (QualitySettings.currentLevel < QualityLevel.Good)
		{
			if (generate2dReflection != null)
			{
				generate2dReflection.enabled = false;
			}
			if (glowEffect != null)
			{
				glowEffect.enabled = false;
			}
			if (motionBlur != null)
			{
				motionBlur.enabled = false;
			}
			if (colorCorrection != null)
			{
				colorCorrection.enabled = false;
			}
		}
		else
		{
			if (generate2dReflection != null)
			{
				generate2dReflection.enabled = true;
			}
			if (glowEffect != null)
			{
				glowEffect.enabled = true;
			}
			if (motionBlur != null)
			{
				motionBlur.enabled = true;
			}
			if (colorCorrection != null)
			{
				colorCorrection.enabled = true;
			}
		}
	}
}
