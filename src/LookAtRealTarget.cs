/*
 * Turns this object toward the target with a slerp driven by real time, so it keeps tracking when
 * the game's time scale changes.
 */
using UnityEngine;

public class LookAtRealTarget : MonoBehaviour
{
	public Transform target;
    
    private float lastRealtime;
	public float damping = 1;

	void OnAwake()
	{
		lastRealtime = Time.realtimeSinceStartup;
	}

	private float getRealDeltaTime()
	{
		var delta = Time.realtimeSinceStartup - lastRealtime;
		lastRealtime = Time.realtimeSinceStartup;
		return delta;
	}
	
	void LateUpdate ()
	{
		if (!target)
			return;
		
		Quaternion lookAtRotation = Quaternion.LookRotation(target.position-transform.position);
		transform.rotation = Quaternion.Slerp(transform.rotation, lookAtRotation, getRealDeltaTime() * damping);
		
	}
}
