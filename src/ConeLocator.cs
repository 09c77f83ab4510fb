using UnityEngine;

// Puts cone spawn points on the ground inside the arena: keeps them within its box and drops them onto the surface below.
public class ConeLocator : MonoBehaviour
{
	public static ConeLocator instance;

	public Vector3 size = new Vector3(200f, 100f, 200f);
	public float rayHeight = 50f;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public bool GetPointOnMesh(ref Vector3 point, ref Vector3 normal)
	{
		Vector3 c = transform.position;
		point.x = Mathf.Clamp(point.x, c.x - size.x / 2, c.x + size.x / 2);
		point.z = Mathf.Clamp(point.z, c.z - size.z / 2, c.z + size.z / 2);
		RaycastHit hit;
		if (!Physics.Raycast(new Vector3(point.x, c.y + rayHeight, point.z), Vector3.down, out hit, rayHeight + size.y))
			return false;
		point = hit.point;
		normal = hit.normal;
		return true;
	}
}
