/*
 * One wheel's steer angle and ground contact, which CarControl writes and reads each frame.
 */
using UnityEngine;

public class CarWheel : MonoBehaviour
{
	public float steerAngle;
	public bool isGrounded = true;

	public CarWheel getWheelCollider()
	{
		return this;
	}
}
