/*
 * Adds a handbrake drift mode to a car. Pulling the handbrake cuts sideways grip to a quarter,
 * turns traction control off and moves the optional center-of-mass marker forward along z. While
 * the drift lasts, each frame pushes the car along the front-left wheel's heading plus the scaled
 * steer angle. Releasing the throttle or the handbrake restores grip, as does pointing within
 * about 26 degrees of the travel direction after one second. Start needs CarSettings and
 * CarControl on the object and forces rear-wheel drive; OnGUI shows a drift score above the car.
 */
using UnityEngine;

public class DriftBehaviour : MonoBehaviour
{
	public float skidPushForce = 0.1f;
	public float skidSteerFactor = 1;
	public float loseTractionTime = 0f;
	public float centerOfMassMoveRange = 0.5f;
	public Transform centerOfMass;

	CarControl control;
	CarSettings settings;

	bool tractionLosed = false;
	float losedElapsed = 0f;
	Vector3 skidForcePosition = Vector3.zero;
	Vector3 skidForceVector = Vector3.zero;

	float orginalFrontGrip;
	float orginalSideGrip;
	/// <summary>
	/// Helper object created in Start; its rotation is set from the wheel each drift frame, and its
	/// forward becomes the push direction.
	/// </summary>
	GameObject wheelDir;

	Vector3 centerOfMassPos = Vector3.zero;

	public float timeScale = 1;

	GUIStyle driftGuiStyle;
	Camera mainCamera;
	float score;
	void OnEnable() { }
	void OnDisable() { }

	void Start()
	{
		wheelDir = new GameObject();
		settings = GetComponent<CarSettings>();
		if (settings == null)
		{
			enabled = false;
			return;
		}

		control = GetComponent<CarControl>();
		if (control == null)
		{
			enabled = false;
			return;
		}

		settings.tc = true;
		tractionLosed = false;

		orginalFrontGrip = control.ForwardWheelFriction.grip;
		orginalSideGrip = control.SidewaysWheelFriction.grip;

		settings.tc = true;
		control.carType = CarType.DriveType_Rear;


		if (centerOfMass)
		{
			centerOfMassPos = centerOfMass.localPosition;
		}
		mainCamera = GameObject.Find("MainCamera").camera;
		driftGuiStyle = new GUIStyle();
		driftGuiStyle.font = Resources.Load("911v2", typeof(Font)) as Font;
		driftGuiStyle.fontSize = 22;
	}
	void gainTraction()
	{
		settings.tc = true;
		tractionLosed = false;
		skidForceVector = Vector3.zero;

		if (centerOfMass)
		{
			centerOfMass.localPosition = centerOfMassPos;
			control.FixCenterOfMass();
		}
		control.SidewaysWheelFriction.grip = orginalSideGrip;
	}

	void loseTraction()
	{
		settings.tc = false;
		tractionLosed = true;
		losedElapsed = 0f;
		score = 0;

		if (centerOfMass)
		{
			Vector3 temp = centerOfMassPos;
			temp.z += centerOfMassMoveRange;
			centerOfMass.localPosition = temp;
			control.FixCenterOfMass();
		}

		control.SidewaysWheelFriction.grip = orginalSideGrip * 0.25f;
	}

	void Update()
	{
		// Applies the inspector timeScale to the whole game every frame.
		Time.timeScale = timeScale;

		if (control.motorInput > 0 && control.brakeInput > 0) // if both accelerate and brake were pressed, lose traction
		{
			settings.tc = false;
		}
		else
		{
			// Otherwise traction control mirrors the drift state, so it is back on whenever no
			// drift is running.
			settings.tc = !tractionLosed;
		}

		if (tractionLosed)
		{
			// Letting go of the throttle ends the drift at once, so a drift needs throttle and
			// handbrake together.
			if (control.motorInput == 0)
			{
				gainTraction();
				return;
			}

			Vector3 temp = control.WheelFL.transform.eulerAngles;
			// Example: wheel yaw 90, steerAngle 20 and skidSteerFactor 1 give a push heading of
			// 110 degrees.
			temp.y += control.WheelFL.getWheelCollider().steerAngle * skidSteerFactor;
			wheelDir.transform.eulerAngles = temp;

			Vector3 velocity = rigidbody.velocity;
			velocity.Normalize();
			float dot = Vector3.Dot(transform.forward, velocity);

			// The dot is 1 when moving straight ahead and 0 when sliding sideways; above 0.9 after
			// one second, grip returns.
			if (losedElapsed > 1 && dot > 0.9f)
			{
				gainTraction();
				return;
			}
			skidForceVector = wheelDir.transform.forward * skidPushForce;

			losedElapsed += Time.deltaTime;
			// Ten points per second of drift, e.g. 2.5 s gives 25; reset only when a new drift
			// starts.
			score = losedElapsed * 10;
			if (control.handbrakeInput == 0)
			{
				gainTraction();
			}
			// Near-sideways slides get angular drag 1 to damp spinning; otherwise rotation is left
			// undamped.
			if (dot < 0.1)
			{
				rigidbody.angularDrag = 1;
			}
			else
			{
				rigidbody.angularDrag = 0;
			}
		}
		else
		{
			if (control.handbrakeInput > 0)
			{
				loseTraction();
			}
		}

		skidForcePosition = rigidbody.worldCenterOfMass;

		// gainTraction zeroes the vector, so the push applies only while drifting; VelocityChange
		// adds skidPushForce m/s regardless of mass.
		if (skidForceVector != Vector3.zero)
		{
			rigidbody.AddForce(skidForceVector, ForceMode.VelocityChange);
		}

	}

	void OnDrawGizmos()
	{
		if (control == null)
		{
			return;
		}

		Color originalColor = Gizmos.color;
		Gizmos.color = Color.red;

		Debug.DrawLine(skidForcePosition, skidForcePosition + skidForceVector * 30, Color.red);

		Vector3 centerPosition = transform.position;
		centerPosition.y += 2;
		Vector3 direction = rigidbody.velocity * 30;
		Vector3 wheelDirection = control.WheelRL.transform.forward * 30;

		Debug.DrawLine(centerPosition, centerPosition + direction, Color.blue);
		Debug.DrawLine(centerPosition, centerPosition + wheelDirection, Color.white);

		Gizmos.color = originalColor;
	}

	void OnGUI()
	{
		// Red until the score reaches 10, then green while drifting and black once the drift has
		// ended.
		if (score < 10)
		{
			driftGuiStyle.normal.textColor = Color.red;
		}
		else
		{
			if (tractionLosed)
			{
				driftGuiStyle.normal.textColor = Color.green;
			}else
			{
				driftGuiStyle.normal.textColor = Color.black;
			}
		}
		// Screen y is flipped because GUI rects count down from the top while WorldToScreenPoint
		// counts up from the bottom.
		Vector3 screenPosition = mainCamera.WorldToScreenPoint(this.gameObject.transform.position);
		GUI.Label(new Rect(screenPosition.x - 50,Screen.height - screenPosition.y - 80 ,100,50),"Drifting",driftGuiStyle);
		GUI.Label(new Rect(screenPosition.x - 50,Screen.height - screenPosition.y - 60,100,50),"Score : " + (int)score ,driftGuiStyle);
	}
}
