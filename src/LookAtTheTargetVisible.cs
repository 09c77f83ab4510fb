/*
 * Points at target only while its renderer is visible to some camera.
 */
using UnityEngine;

public class LookAtTheTargetVisible : MonoBehaviour
{
	public Transform target;

	void Update()
	{
		if (target == null || renderer == null || !renderer.isVisible)
			return;
		transform.LookAt(target.position);
	}
}
