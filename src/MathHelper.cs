using UnityEngine;

public static class MathHelper
{
	// Signed angle in degrees from one direction to another around the given up axis; positive turns right.
	public static float GetAngle(Vector3 from, Vector3 to, Vector3 up)
	{
		float angle = Vector3.Angle(from, to);
		return Vector3.Dot(Vector3.Cross(from, to), up) < 0 ? -angle : angle;
	}
}
