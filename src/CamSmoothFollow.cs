// Camera that follows its target from behind: height and distance come from the saved camera options (0..1 between the min and max), and it eases towards
// its place each frame.
using UnityEngine;

public class CamSmoothFollow : MonoBehaviour
{
	public Transform target;
	public float minHeight = 1f, maxHeight = 5f;
	public float minDistance = 3f, maxDistance = 10f;
	public float damping = 3f;
	public float height = 3f;
	public float distance = 6.5f;

	void Start()
	{
		SetCameraHeight();
		SetCameraDistance();
	}

	public void SetCameraHeight()
	{
		height = Mathf.Lerp(minHeight, maxHeight, PlayerPrefs.GetFloat("CameraHeight", .5f));
	}

	public void SetCameraDistance()
	{
		distance = Mathf.Lerp(minDistance, maxDistance, PlayerPrefs.GetFloat("CameraDistance", .5f));
	}

	void LateUpdate()
	{
		if (target == null) return;
		Vector3 wanted = target.position - target.forward * distance + Vector3.up * height;
		transform.position = Vector3.Lerp(transform.position, wanted, Mathf.Clamp01(damping * Time.deltaTime));
		transform.LookAt(target);
	}
}
