using UnityEngine;

// The cheap floor reflection EffectController turns off on weaker devices: its reflection camera runs only while this is enabled.
public class Generate2DReflection : MonoBehaviour
{
	public Camera reflectionCamera;

	void OnEnable()
	{
		if (reflectionCamera != null)
			reflectionCamera.enabled = true;
	}

	void OnDisable()
	{
		if (reflectionCamera != null)
			reflectionCamera.enabled = false;
	}
}
