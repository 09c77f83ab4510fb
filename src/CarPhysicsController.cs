/*
 * Switches a car between normal, drift and nitro states by changing the sibling CarControl's side
 * grip and nitro flag.
 */
using UnityEngine;

public class CarPhysicsController : MonoBehaviour
{
	public enum CarPhysicsState
	{
		Normal,
		Drift,
		Noose
	}

	public float driftSideGrip = 0.25f;

	private CarPhysicsState state = CarPhysicsState.Normal;
	private float normalSideGrip = -1f;

	public CarPhysicsState carPhysicsState
	{
		get { return state; }
		set
		{
			state = value;
			CarControl control = GetComponent<CarControl>();
			if (control == null)
				return;
			// The first set records the normal side grip, and later sets scale from that saved
			// value, so repeated Drift sets don't shrink it further. For example, grip 1 with
			// driftSideGrip 0.25 becomes 0.25 in Drift and returns to 1 otherwise.
			if (normalSideGrip < 0)
				normalSideGrip = control.SidewaysWheelFriction.grip;
			control.SidewaysWheelFriction.grip = value == CarPhysicsState.Drift ? normalSideGrip * driftSideGrip : normalSideGrip;
			control.ApplyNos(value == CarPhysicsState.Noose);
		}
	}
}
