/*
 * Fines rigidbodies passing faster than speed, in km/h. CheckCarSpeed is reached by name through
 * SendMessage from a trigger child. On a fine it records the speed in the car's CarSpeedFines and
 * flashes light for about 0.1 s. When takePhoto is set, it also enables camera and adds a screen
 * capture to view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeedCamera : MonoBehaviour
{
	public float speed;

	public Light light;

	public Camera camera;

	private float onTime = 0f;

	public bool takePhoto = false;

	public List<Texture2D> view = null;

	void Start()
	{
		light.enabled = false;
		view = new List<Texture2D>();
	}

	void Update()
	{
		if (light.enabled)
		{
			onTime += Time.deltaTime;
			// onTime is reset to 0 on each fine, so a new fine restarts the 0.1 s flash.
			if (onTime > 0.1f)
			{
				light.enabled = false;
			}
		}
	}

	private IEnumerator TakeTemporaryScreenshot()
	{
		float startTime = Time.time;
		// Waiting for the end of the frame lets ReadPixels read the fully rendered frame.
		yield return new WaitForEndOfFrame();
		Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		texture.Apply();
		float endTime = Time.time - startTime;
		Debug.Log("Taking screenshot took " + endTime.ToString("0.000") + " seconds");
		view.Add(texture);
		camera.enabled = false;
	}

	void CheckCarSpeed(GameObject obj)
	{
		CarSpeedFines carFines = obj.GetComponent<CarSpeedFines>();
		if (carFines == null || carFines.enabled == false)
		{
			return;
		}
		// lastFineTime is updated before the speed test, so any check, even one under the limit,
		// blocks the same car for 0.2 s.
		if (carFines.lastFineTime != 0 && Time.time < carFines.lastFineTime + 0.2f)
		{
			return;
		}
		carFines.lastFineTime = Time.time;
		// Only the forward and sideways components are used; vertical velocity is ignored.
		Vector2 velocity = new Vector2(
			Vector3.Dot(obj.rigidbody.velocity, obj.transform.forward),
			Vector3.Dot(obj.rigidbody.velocity, obj.transform.right)
		);
		// Treats one unit per second as one m/s, so 25 units/s forward gives 90 km/h.
		float kmh = (velocity.magnitude * 3.6f);
		if (kmh > speed)
		{
			CarSpeedFines.SpeedFine fine = new CarSpeedFines.SpeedFine();
			fine.speed = kmh;
			carFines.fines.Add(fine);

			light.enabled = true;
			onTime = 0;

			if (takePhoto)
			{
				camera.enabled = true;
				StartCoroutine(TakeTemporaryScreenshot());
			}
		}
	}
}
