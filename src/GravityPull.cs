/*
 * Runs car gravity and recovery each physics step. Gravity points down below the Gravitron's
 * height and up above it, and down when there is no Gravitron. In interstellar scenes built-in
 * gravity is off and that direction is pushed as a force. The car's grounded and wall-walk state
 * switch drag, gravity and rocket force from GameSession values. A flipped-and-stationary flag
 * lets DoHardReset right the car.
 */
using UnityEngine;

public class GravityPull : MonoBehaviour
{
    public float gravity = 9.8f;
	public float vectorAngle;
	public float dotProduct;
	private GameSession session;
	private Gravitron gravitron;
	private CarControl currentCarControl;
	private ConstantForce cForce;
	public bool carFlippedAndStationary;
	
    void Start()
    {
		session = GameSession.Instance;
		gravitron = Gravitron.instance;

        if (SceneParameters.Instance.Interstellar)
        {
			rigidbody.useGravity = false;
		}

		currentCarControl = gameObject.GetComponent<CarControl>();
		cForce = gameObject.GetComponent<ConstantForce>();
    }
	
	public void DoHardReset()
	{
		if(carFlippedAndStationary)
		{
			ResetCarNew();
		}
	}

    void FixedUpdate()
    {
		Vector3 normal = Vector3.down;

		if(gravitron != null)
		{
			if(transform.position.y < gravitron.transform.position.y)
			{
				normal = Vector3.down;
			}
			else
			{
				normal = Vector3.up;
			}
		}

		// The dot product above 0.9 means the car's up points along gravity, within about 26
		// degrees of upside down.
		vectorAngle = Vector3.Angle(transform.up, normal);
		dotProduct = Vector3.Dot(transform.up, normal);
		
		// Only y is scaled: mass 2 and gravity 9.8 turn (0,-1,0) into (0,-19.6,0).
		normal.y *= gravity * rigidbody.mass;



		if (SceneParameters.Instance.Interstellar)
		{
			rigidbody.AddForce(normal, ForceMode.Force);
		}
		
		if(dotProduct > 0.9f)
		{
			if(rigidbody.velocity.magnitude < 0.5f)
			{
				if(rigidbody.angularVelocity.magnitude < 0.5f)
				{
					carFlippedAndStationary = true;
				}
				else
				{
					carFlippedAndStationary = false;
				}
			}
			else
			{
				carFlippedAndStationary = false;
			}
		}
		else
		{
			carFlippedAndStationary = false;
		}

		// Gravity changed here is only used on the next FixedUpdate, because this step's force was
		// already computed above.
		if(!currentCarControl.grounded && !currentCarControl.wallWalk)
		{
			rigidbody.drag = 0;
			gravity = session.airGravity;
			rigidbody.angularDrag = session.angularDrag;
		}
		else
		{
			if(currentCarControl.wallWalk && rigidbody.velocity.magnitude > 1)
			{
				gravity = 0;
				rigidbody.angularDrag = 0;
				rigidbody.drag = session.drag;

				if(cForce)
				{
					cForce.relativeForce = new Vector3(0, session.rocketForce.y, 0);
				}
			}
			else
			{
				gravity = 9.8f;
				rigidbody.angularDrag = 0;
				rigidbody.drag = 0;

				if(cForce)
				{
					cForce.relativeForce = Vector3.zero;
				}
			}
		}
    }

	void Update ()
	{

	}

	private void ResetCarNew()
	{
		Vector3 direction = Vector3.up;
		Vector3 rotation = transform.localEulerAngles;
		
		rotation.x = 0;
		rotation.z = 0;
		
		if(Gravitron.instance != null)
		{
			// Above the Gravitron gravity points up, so the car is rolled 180 degrees on z and
			// nudged down toward the surface.
			if(transform.position.y > Gravitron.instance.transform.position.y)
			{
				direction = Vector3.down;
				rotation.x = 0;
				rotation.z = 180;
			}
			else
			{
				direction = Vector3.up;
				rotation.x = 0;
				rotation.z = 0;
			}
		}

		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		transform.localEulerAngles = rotation;
		// The step limit of 100 exceeds the 1 unit offset, so this moves the full 1 unit along
		// direction.
		transform.position = Vector3.MoveTowards(transform.position, transform.position + direction * 1f, 100f);

		CarControl car = GetComponent<CarControl>();
		car.brakeInput = 1;
		car.motorInput = 0;
		car.steerInput = 0;
	}
}
