using UnityEngine;

// On-screen steering wheel: dragging sideways turns it; position.x is -1..1 and it springs back when released.
public class UISteering : MonoBehaviour
{
	public float range = 150f;
	public Vector2 position;

	void OnPress(bool pressed)
	{
		if (!pressed)
			ResetJoystick();
	}

	void OnDrag(Vector2 delta)
	{
		position.x = Mathf.Clamp(position.x + delta.x / range, -1f, 1f);
	}

	public void ResetJoystick()
	{
		position = Vector2.zero;
	}
}
