/*
 * Holds a car's driving inputs, friction settings and drive type for other components to read and
 * set. Each frame it copies ground contact from its four CarWheel objects and writes the steer
 * angle to the front two. grounded is true while any one wheel touches. wallWalk also requires the
 * car to be tilted from world up by more than wallAngle degrees.
 */
using UnityEngine;

public class CarControl : MonoBehaviour
{
	public CarWheel WheelFL;
	public CarWheel WheelFR;
	public CarWheel WheelRL;
	public CarWheel WheelRR;
	public Transform CenterOfMass;

	public CarFrictionCurve ForwardWheelFriction = new CarFrictionCurve();
	public CarFrictionCurve SidewaysWheelFriction = new CarFrictionCurve();
	public CarType carType = CarType.DriveType_Rear;

	public float steerMax = 35f;
	public float steerInput;
	public float motorInput;
	public float brakeInput;
	public float handbrakeInput;
	public int gearInput = 1;

	public bool flagOut;
	public bool honkHorn;
	public bool lightsOn;
	public bool hazardsOn;
	public bool sirenOn;

	public bool autoBrake;
	public bool enableStability;
	public float stableValue = 1f;

	public float pingFactor = 1f;
	public float pingFactorA = 1.2f;
	public float pingFactorB = 0.4f;
	public float pingFactorC = 200f;

	public bool wheelFlOnGround = true;
	public bool wheelFrOnGround = true;
	public bool wheelRlOnGround = true;
	public bool wheelRrOnGround = true;
	public bool wallWalk;
	public float wallAngle = 45f;

	public bool nosOn;

	public bool grounded
	{
		get { return wheelFlOnGround || wheelFrOnGround || wheelRlOnGround || wheelRrOnGround; }
	}

	public bool isOnGround
	{
		get { return grounded; }
	}

	void Awake()
	{
		if (CenterOfMass == null)
			CenterOfMass = utiles.findChildByName<Transform>(transform, "CenterOfMass", false);
		// Runs in Awake so the rigidbody's centre of mass is moved before the car starts driving.
		// FixCenterOfMass converts the marker's world position into the car's local space, which
		// centerOfMass expects.
		FixCenterOfMass();
	}

	public void FixCenterOfMass()
	{
		if (CenterOfMass != null && rigidbody != null)
			rigidbody.centerOfMass = transform.InverseTransformPoint(CenterOfMass.position);
	}

	public void ApplyNos(bool on)
	{
		nosOn = on;
	}

	void Update()
	{
		if (WheelFL != null) wheelFlOnGround = WheelFL.isGrounded;
		if (WheelFR != null) wheelFrOnGround = WheelFR.isGrounded;
		if (WheelRL != null) wheelRlOnGround = WheelRL.isGrounded;
		if (WheelRR != null) wheelRrOnGround = WheelRR.isGrounded;
		// For example, a car on a 60 degree bank with wallAngle 45 counts as wall-walking, and
		// Airborne then stops adding air time.
		wallWalk = grounded && Vector3.Angle(transform.up, Vector3.up) > wallAngle;
		// Only the front wheels steer: steerInput 0.5 with steerMax 35 gives 17.5 degrees.
		if (WheelFL != null) WheelFL.steerAngle = steerInput * steerMax;
		if (WheelFR != null) WheelFR.steerAngle = steerInput * steerMax;
	}
}
