/*
 * When a car hits this collider, it is stopped, levelled to keep only its yaw, lifted by
 * pushupDistance and held with full brake and no throttle or steering.
 */
using UnityEngine;

public class OuterAreaTrigger : MonoBehaviour
{
	public float pushupDistance = 2;

    void OnCollisionEnter(Collision collision)
    {
		CarControl carControl = utiles.GetComponetInParent<CarControl>(collision.transform);

		if(carControl != null)
		{
			carControl.rigidbody.velocity = Vector3.zero;
			carControl.rigidbody.angularVelocity = Vector3.zero;
			carControl.transform.localEulerAngles = new Vector3(0, carControl.transform.localEulerAngles.y, 0);
			carControl.transform.position += new Vector3(0, pushupDistance, 0);
			carControl.brakeInput = 1;
			carControl.motorInput = 0;
			carControl.steerInput = 0;
		}
    }
}
