using UnityEngine;

// Keeps a distortion effect's camera aligned with the scene's main camera.
public class DistortionMobileCamera : MonoBehaviour
{
	public Camera mainCamera;

	void LateUpdate()
	{
		if (mainCamera == null || camera == null)
			return;
		transform.position = mainCamera.transform.position;
		transform.rotation = mainCamera.transform.rotation;
		camera.fieldOfView = mainCamera.fieldOfView;
	}
}
