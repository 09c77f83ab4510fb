/*
 * Exposes the wheel's current input. instance() finds the scene's WheelCtrl once and caches it,
 * and GetInputValue copies the held state into the caller's object field by field.
 */
using UnityEngine;

// A force-feedback steering wheel (DirectInput). None is connected unless a test's own call connects one.
public class WheelCtrl : MonoBehaviour
{
	public class InputValue
	{
		public float accelerator;
		public float brake;
		public float steering;
		public bool paddleLeft;
		public bool paddleRight;
		public bool sp;
		public bool flash;
		public bool pit;
		public bool scroll;
		public bool radio;
		public bool water;
		public bool wiper;
		public bool r3;
		public bool l3;
	}

	/// <summary>
	/// Its force calls have empty bodies, so they change nothing.
	/// </summary>
	public class DInput
	{
		public void SetForceCoordinate(float value) { }
		public void PlayConstantForce(float value) { }
		public void StopConstantForce() { }
	}

	private static WheelCtrl wheel;

	public DInput dinput = new DInput();
	public InputValue state = new InputValue();
	public bool connected;

	public static WheelCtrl instance()
	{
		// A destroyed cached wheel compares equal to null in Unity, so the next call searches the
		// scene again.
		if (wheel == null)
			wheel = FindObjectOfType<WheelCtrl>();
		return wheel;
	}

	public bool IsConnected()
	{
		return connected;
	}

	public void GetInputValue(ref InputValue value)
	{
		// While disconnected the caller's value is left as it was, even a null one.
		if (!connected)
			return;
		// A null value is replaced by a new object, which the caller gets back through ref.
		if (value == null)
			value = new InputValue();
		value.accelerator = state.accelerator;
		value.brake = state.brake;
		value.steering = state.steering;
		value.paddleLeft = state.paddleLeft;
		value.paddleRight = state.paddleRight;
		value.sp = state.sp;
		value.flash = state.flash;
		value.pit = state.pit;
		value.scroll = state.scroll;
		value.radio = state.radio;
		value.water = state.water;
		value.wiper = state.wiper;
		value.r3 = state.r3;
		value.l3 = state.l3;
	}
}
