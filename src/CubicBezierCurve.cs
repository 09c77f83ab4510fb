/*
 * Holds the four control points of one cubic Bézier segment and evaluates it in Bernstein form, so
 * t of 0 gives p0 and t of 1 gives p3.
 */
using UnityEngine;

public class CubicBezierCurve
{
	public Vector3 p0;
	public Vector3 p1;
	public Vector3 p2;
	public Vector3 p3;

	public void GetInterpolatedPoint(float t, out Vector3 point)
	{
		float u = 1f - t;
		point = u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
	}

	public Vector3 GetLastPoint()
	{
		return p3;
	}

	public int GetNumPoints()
	{
		return 4;
	}

	public Vector3 GetPoint(int i)
	{
		switch (i)
		{
			case 0: return p0;
			case 1: return p1;
			case 2: return p2;
			default: return p3;
		}
	}
}
