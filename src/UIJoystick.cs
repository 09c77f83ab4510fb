using UnityEngine;

// On-screen stick: NGUI press and drag move it; position is the offset from the centre, -1..1 on each axis.
public class UIJoystick : MonoBehaviour
{
	public float radius = 100f;
	public Vector2 position;

	private Vector2 offset;

	void OnPress(bool pressed)
	{
		if (!pressed)
		{
			offset = Vector2.zero;
			position = Vector2.zero;
		}
	}

	void OnDrag(Vector2 delta)
	{
		offset += delta;
		if (offset.magnitude > radius)
			offset = offset.normalized * radius;
		position = offset / radius;
	}
}
