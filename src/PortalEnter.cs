using UnityEngine;

// A portal's entrance: a car with PortalSupport driving into it comes out at the exit, and the portal closes.
public class PortalEnter : MonoBehaviour
{
	public static PortalEnter instance;

	public Transform exit;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	void OnTriggerEnter(Collider other)
	{
		PortalSupport car = other.GetComponentInParent<PortalSupport>();
		if (car == null || exit == null)
			return;
		car.Teleport(exit);
		Destroy(gameObject);
	}
}
