/*
 * A camera that eases towards a spot set by pos and its target, then looks at the target. The
 * saved CameraHeight and CameraDistance values are used here as plain multipliers, defaulting to
 * 1.
 */
using UnityEngine;

public class CamSmoothLookAtFromPos : MonoBehaviour
{
	public Transform pos;
	public Transform target;
	public float damping = 6f;
	public float positionY = 2f;
	public float positionZ = -8.5f;
	public float heightFactor = 1f;
	public float distanceFactor = 1f;

	void Start()
	{
		SetCameraHeight();
		SetCameraDistance();
	}

	public void SetTarget(Transform t)
	{
		target = t;
	}

	public void SetCameraHeight()
	{
		heightFactor = PlayerPrefs.GetFloat("CameraHeight", 1f);
	}

	public void SetCameraDistance()
	{
		distanceFactor = PlayerPrefs.GetFloat("CameraDistance", 1f);
	}

	// Sits behind pos, on the far side from the target, and turns to look at the target.
	void LateUpdate()
	{
		if (pos == null)
			return;
		// With no target, the camera sits behind pos along pos.forward. Dropping y keeps only the
		// flat direction, so a target straight above pos gives a near-zero vector and also falls
		// back to pos.forward.
		Vector3 toTarget = target != null ? target.position - pos.position : pos.forward;
		toTarget.y = 0;
		if (toTarget.sqrMagnitude < 0.0001f)
			toTarget = pos.forward;
		// positionZ is negative, so the camera lands on the far side of pos from the target. With
		// the defaults it sits 8.5 m back from pos and 2 m up.
		Vector3 wanted = pos.position + toTarget.normalized * positionZ * distanceFactor + Vector3.up * positionY * heightFactor;
		transform.position = Vector3.Lerp(transform.position, wanted, Mathf.Clamp01(damping * Time.deltaTime));
		transform.LookAt(target != null ? target.position : pos.position);
	}
}
