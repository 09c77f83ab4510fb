/*
 * Each frame the yaw change is added to a running turn while the car slides on the ground. Each
 * full circle counts as a donut and is reported to GameSession, and getFinalScore returns the
 * count.
 */
using UnityEngine;

public class DetectDonut : MonoBehaviour
{
	public float angle;
	public float minSpeed = 2f;
	public float minDriftAngle = 20f;
	public int donutCount;
	public float turned;

	private CarControl carControl;
	private float lastYaw;

	void Start()
	{
		carControl = GetComponent<CarControl>();
		lastYaw = transform.eulerAngles.y;
	}

	void Update()
	{
		float yaw = transform.eulerAngles.y;
		// DeltaAngle wraps the step, so a yaw going from 350 to 10 degrees gives +20, not -340.
		float delta = Mathf.DeltaAngle(lastYaw, yaw);
		lastYaw = yaw;

		Vector3 velocity = rigidbody != null ? rigidbody.velocity : Vector3.zero;
		velocity.y = 0;
		// Below minSpeed the angle is 0, which resets the turn. The sign tells which side of the
		// car the velocity lies on.
		angle = velocity.magnitude < minSpeed ? 0f : Vector3.Angle(transform.forward, velocity) * Mathf.Sign(Vector3.Dot(transform.right, velocity));

		bool grounded = carControl == null || carControl.grounded;
		// A donut is a full turn on the ground while sliding, all in one direction.
		if (!grounded || Mathf.Abs(angle) < minDriftAngle || (turned != 0 && Mathf.Sign(delta) != Mathf.Sign(turned) && delta != 0))
		{
			turned = 0;
			return;
		}
		turned += delta;
		if (Mathf.Abs(turned) >= 360f)
		{
			turned = 0;
			donutCount++;
			if (GameSession.Instance != null)
				GameSession.Instance.SendMessage("didDonut", SendMessageOptions.DontRequireReceiver);
		}
	}

	public int getFinalScore()
	{
		return donutCount;
	}
}
