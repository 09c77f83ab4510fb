// Small vector and number helpers used by cameras, decals and labels.
using System;
using UnityEngine;

public static class mathUtiles
{
	// Nearest whole number, so a measured ratio such as 2.9999 lines counts as 3.
	public static int ToInt(float value)
	{
		return (int)Math.Round(value, MidpointRounding.AwayFromZero);
	}

	public static Vector3 Clamp(Vector3 v, Vector3 a, Vector3 b)
	{
		return new Vector3(Mathf.Clamp(v.x, Mathf.Min(a.x, b.x), Mathf.Max(a.x, b.x)),
			Mathf.Clamp(v.y, Mathf.Min(a.y, b.y), Mathf.Max(a.y, b.y)),
			Mathf.Clamp(v.z, Mathf.Min(a.z, b.z), Mathf.Max(a.z, b.z)));
	}

	// Reflection across the plane through the origin with the given normal.
	public static Vector3 MirrorVector(Vector3 v, Vector3 normal)
	{
		Vector3 n = normal.normalized;
		return v - 2f * Vector3.Dot(v, n) * n;
	}

	public static Vector3 MirrorPos(Vector3 pos, Vector3 normal)
	{
		return MirrorVector(pos, normal);
	}
}
