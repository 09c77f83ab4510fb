/*
 * Each LateUpdate puts this object's camera, or the object itself, at the source camera's position
 * reflected in the plane y = h, looking along the source's forward with its y flipped.
 */
using UnityEngine;

// Water/floor reflection: mirrors the scene camera below this object's height.
public class ReflectionCamera : MonoBehaviour
{
	public Camera currentCamera;

	void LateUpdate()
	{
		if (currentCamera == null)
			return;
		float h = transform.position.y;
		Transform cam = currentCamera.transform;
		Vector3 p = cam.position;
		Vector3 mirrored = new Vector3(p.x, 2f * h - p.y, p.z);
		Vector3 f = cam.forward;
		Transform own = camera != null ? camera.transform : transform;
		own.position = mirrored;
		own.rotation = Quaternion.LookRotation(new Vector3(f.x, -f.y, f.z), Vector3.up);
	}
}
