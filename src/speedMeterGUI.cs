/*
 * Each frame it clamps rpm and speed to their limits, then pushes them to the optional bars,
 * counters and needles in objects. It also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class speedMeterGUI : MonoBehaviour
{
	public speedMeterObjects objects = new speedMeterObjects();
	public int rpmValue;
	public int speedValue;
	
	public int maxRpmLimit=100;
	public float minRpmAngle=75;
	public float maxRpmAngle=275;

	public int maxSpeedLimit=999;
	public float minSpeedAngle=75;
	public float maxSpeedAngle=275;

	// Update list of sprites in children
	void Update()
	{
		rpmValue = Mathf.Clamp(rpmValue, 0, maxRpmLimit);
		speedValue = Mathf.Clamp(speedValue, 0, maxSpeedLimit);
		if(objects.leftRPMBar) objects.leftRPMBar.progress = rpmValue;
		if(objects.rightRPMBar) objects.rightRPMBar.progress = rpmValue;
		if(objects.speedCounter) objects.speedCounter.speedValue = speedValue;
		// The counter gets rpm times 100, so 42 shows 4200. At 100 the result is 10000, which the
		// counter clamps to 9999.
		if(objects.rpmCounter) objects.rpmCounter.rpmValue = rpmValue*100;
		if(objects.rpmNeedle)
		{
			// The needle angle is interpolated over the range. Rpm 50 of 100 gives 175 degrees
			// about z, with a fixed 180 about y.
			float kf = (float)rpmValue/(float)maxRpmLimit;
			float kf2 = Mathf.Lerp(minRpmAngle, maxRpmAngle, kf);
			objects.rpmNeedle.localRotation = Quaternion.Euler(0,180,kf2);
		}
		if(objects.speedNeedle)
		{
			float kf = (float)speedValue/(float)maxSpeedLimit;
			float kf2 = Mathf.Lerp(minSpeedAngle, maxSpeedAngle, kf);
			objects.speedNeedle.localRotation = Quaternion.Euler(0,180,kf2);
		}
	}
}
