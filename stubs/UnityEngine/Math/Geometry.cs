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

		public Plane(Vector3 inNormal, Vector3 inPoint) { n = inNormal.normalized; distance = -Vector3.Dot(n, inPoint); }
		public Plane(Vector3 inNormal, float d) { n = inNormal.normalized; distance = d; }

		public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(n, point) + distance; }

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

		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public bool Contains(Vector3 p)
		{
			Vector3 a = min, b = max;
			return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", center, extents);
		}
	}
}
