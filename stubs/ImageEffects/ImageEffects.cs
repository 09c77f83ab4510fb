// Stand-ins for the camera image effects (Colorful's CC_RadialBlur and the standard image effects): components holding values, drawing nothing.
using UnityEngine;

public class CC_RadialBlur : MonoBehaviour
{
	public float amount = 0.1f;
}

public class ColorCorrectionEffect : MonoBehaviour
{
}

public class DepthOfFieldScatter : MonoBehaviour
{
}

public class GlowEffectThreshold_26 : MonoBehaviour
{
}

public class MotionBlurEdge : MonoBehaviour
{
}
