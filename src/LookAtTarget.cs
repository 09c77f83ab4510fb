/*
 * Turns this object smoothly toward target each frame; speed 5 at 50 fps gives a 0.1 Slerp step.
 */
using UnityEngine;

public class LookAtTarget : MonoBehaviour
{
	public Transform target;
	public float speed = 5f;

	void Update()
	{
		if (target == null)
			return;
		Vector3 dir = target.position - transform.position;
		// Skips a target that sits at this position, since there is no direction to look along.
		if (dir.sqrMagnitude < 0.0001f)
			return;
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir), Mathf.Clamp01(speed * Time.deltaTime));
	}
}
