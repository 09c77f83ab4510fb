/*
 * InsertPortal places one PortalEnter at a time. It puts it distanceAhead units in front of the
 * session's player car, facing the car's way, and sends its exit to exitPoint or, without one, to
 * this spawner.
 */
using UnityEngine;

// Opens a portal ahead of the player's car whose exit is this spawner's exit point.
public class PortalSpawner : MonoBehaviour
{
	public static PortalSpawner instance;

	public GameObject portalPrefab;
	public Transform exitPoint;
	public float distanceAhead = 20f;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public void InsertPortal()
	{
		// Nothing happens while a portal exists, because PortalEnter.instance clears only when
		// that portal is destroyed.
		if (PortalEnter.instance != null || GameSession.Instance == null)
			return;
		GameObject car = GameSession.Instance.playerCar;
		if (car == null || car.GetComponent<PortalSupport>() == null)
			return;
		Vector3 pos = car.transform.position + car.transform.forward * distanceAhead;
		GameObject portal = portalPrefab != null ? Instantiate(portalPrefab, pos, car.transform.rotation) : new GameObject("PortalEnter");
		// Set again because the fallback empty object is created at the origin.
		portal.transform.position = pos;
		portal.transform.rotation = car.transform.rotation;
		PortalEnter enter = portal.GetComponent<PortalEnter>();
		if (enter == null)
			enter = portal.AddComponent<PortalEnter>();
		enter.exit = exitPoint != null ? exitPoint : transform;
	}
}
