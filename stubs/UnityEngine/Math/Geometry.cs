// Stand-in for the engine's Ray, Plane and Bounds: plain geometry, no physics.
using System.Globalization;

namespace UnityEngine
{
	public struct Ray
	{
		Vector3 dir;

		public Vector3 origin;
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }

		public Vector3 GetPoint(float distance) { return origin + dir * distance; }

		public override string ToString() { return "Origin: " + origin + ", Dir: " + dir; }
	}

	public struct Plane
	{
		Vector3 n;

		public float distance;
		public Vector3 normal { get { return n; } set { n = value.normalized; } }

		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, n);
			float ndot = -Vector3.Dot(ray.origin, n) - distance;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", center, extents);
		}
	}
}
