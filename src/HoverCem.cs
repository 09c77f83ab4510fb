/*
 * EnableDrone snaps the camera to startPosition and turns it on. LateUpdate then eases it toward
 * its spot behind the car, facing the car, until DisableDrone.
 */
using UnityEngine;

// The drone camera: flies from the main camera's spot and hovers above and behind the target car.
public class HoverCem : MonoBehaviour
{
	public Transform targetCar;
	public Transform startPosition;
	public float height = 8f;
	public float distance = 10f;
	public float speed = 2f;
	public bool droneActive;

	public void EnableDrone()
	{
		if (startPosition != null)
		{
			transform.position = startPosition.position;
			transform.rotation = startPosition.rotation;
		}
		droneActive = true;
		gameObject.SetActive(true);
		if (camera != null)
			camera.enabled = true;
	}

	public void DisableDrone()
	{
		droneActive = false;
		if (camera != null)
			camera.enabled = false;
	}

	void LateUpdate()
	{
		if (!droneActive || targetCar == null)
			return;
		Vector3 wanted = targetCar.position - targetCar.forward * distance + Vector3.up * height;
		// With speed 2 at 50 frames a second, the camera closes 4% of the gap each frame; the
		// clamp keeps a long frame from overshooting.
		transform.position = Vector3.Lerp(transform.position, wanted, Mathf.Clamp01(speed * Time.deltaTime));
		transform.LookAt(targetCar.position);
	}
}
