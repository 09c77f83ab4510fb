// Stand-in for the engine's physics components and queries: they hold their values and simulate nothing; ray and sphere casts hit nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2 }
	public enum RigidbodyInterpolation { None = 0, Interpolate = 1 }
	public enum CollisionDetectionMode { Discrete = 0, Continuous = 1 }
	public enum RigidbodyConstraints
	{
		None = 0, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
		public bool useGravity = true, isKinematic;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;
		bool sleeping;

		/// <summary>
		/// Setting position moves the transform at once here; Unity's Rigidbody.position setter
		/// moves the body and updates the transform only after the next physics step.
		/// </summary>
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
		public void WakeUp() { sleeping = false; }

		// Only the instant modes change velocity; forces over time would need a simulation.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			sleeping = false;
			if (mode == ForceMode.VelocityChange) velocity += force;
			else if (mode == ForceMode.Impulse) velocity += force / mass;
		}
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
		/// <summary>
		/// The position is ignored here, so no torque arises; Unity also turns the body when the
		/// force acts away from its center of mass.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			sleeping = false;
			// Only VelocityChange changes angularVelocity here; in Unity an Impulse torque changes
			// it at once as well, through the inertia tensor.
			if (mode == ForceMode.VelocityChange) angularVelocity += torque;
		}
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }
	}

	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f, staticFriction = 0.6f, dynamicFriction2, staticFriction2;
		public PhysicMaterial() { }
	}

	public class Collider : Behaviour
	{
		public bool isTrigger;
		public PhysicMaterial sharedMaterial;
		PhysicMaterial own;

		// Reading material gives this collider its own copy of the shared one, as the engine does.
		public PhysicMaterial material
		{
			get
			{
				if (own == null || !ReferenceEquals(own, sharedMaterial))
				{
					own = sharedMaterial != null ? Instantiate(sharedMaterial) : new PhysicMaterial();
					if (sharedMaterial != null) own.name = sharedMaterial.name + " (Instance)";
					sharedMaterial = own;
				}
				return own;
			}
			set { sharedMaterial = own = value; }
		}
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
	}

	public class BoxCollider : Collider
	{
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Collision
	{
		public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
		{
			this.collider = collider;
			this.relativeVelocity = relativeVelocity;
			this.contacts = contacts;
		}
		public Collider collider { get; }
		public Vector3 relativeVelocity { get; }
		public ContactPoint[] contacts { get; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null; } }
		public Transform transform { get { GameObject go = gameObject; return go != null ? go.transform : null; } }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		static readonly HashSet<int> ignored = new HashSet<int>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			int key = System.Math.Min(layer1, layer2) * 32 + System.Math.Max(layer1, layer2);
			if (ignore) ignored.Add(key); else ignored.Remove(key);
		}

		// There is no scene geometry to query, so every cast misses.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			return false;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}
		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) { return false; }
	}

	public class ConstantForce : Behaviour
	{
		public Vector3 relativeForce;
	}
}
