/*
 * Swings the camera sideways while the target car drifts, but only in camera mode 4; in other
 * modes it resets its local rotation to zero each frame. The DetectDonut angle picks the yaw
 * target: above 1 gives maxAngle, below -1 gives 360 minus maxAngle, and anything else gives zero.
 * Each target is reached with SmoothDampAngle.
 */
using UnityEngine;

public class DriftCam : MonoBehaviour
{

	public CameraControl camCtrl;


	private DetectDonut detectDonut;

	
	public Vector3 angleAxis;
	
	public float currentVelocity;
	public float smoothTime = 0.3f;
	public float maxSpeed = 1;
	public float maxSpeedIdle = 1;
	
	public float maxAngle = 20;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (camCtrl == null)
			return;
	
		angleAxis = transform.localEulerAngles;
		if (camCtrl.m_currCamera != 4)
		{
			angleAxis.x = 0;
			angleAxis.y = 0;
			angleAxis.z = 0;
			transform.localEulerAngles = angleAxis;
			return;
		}
		
		if (camCtrl.Target == null)
			return;
		
		// Cached once, so a later change of target keeps using the first car's DetectDonut.
		if (detectDonut == null)
			detectDonut = camCtrl.Target.GetComponent<DetectDonut>();
		
		angleAxis.x = 0;
		angleAxis.z = 0;
		if(detectDonut.angle > 1f)
		{
			angleAxis.y = Mathf.SmoothDampAngle(angleAxis.y, maxAngle, ref currentVelocity, smoothTime, maxSpeed, Time.smoothDeltaTime);
		}
		else if(detectDonut.angle < -1f)
		{
			angleAxis.y = Mathf.SmoothDampAngle(angleAxis.y, 360f - maxAngle, ref currentVelocity, smoothTime, maxSpeed, Time.smoothDeltaTime);
		}
		else
		{
			angleAxis.y = Mathf.SmoothDampAngle(angleAxis.y, 0, ref currentVelocity, smoothTime, maxSpeed, Time.smoothDeltaTime);
		}
		
		transform.localEulerAngles = angleAxis;
	}
}
