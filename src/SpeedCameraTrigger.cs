/*
 * Forwards each trigger entry to the parent object's CheckCarSpeed, passing the nearest ancestor
 * of the hit collider that has a Rigidbody.
 */
using UnityEngine;

public class SpeedCameraTrigger : MonoBehaviour
{
	private GameObject parent;

	void Start()
	{
		parent = transform.parent.gameObject;
	}

	void Update()
	{
	}

	void OnTriggerEnter(Collider other)
	{
		GameObject top = other.gameObject;
		// Climbs toward the root; if no Rigidbody is found on the way, nothing is sent.
		while(top.rigidbody == null && top.transform.parent != null)
		{
			top = top.transform.parent.gameObject;
		}
		if (top.rigidbody)
		{
			parent.SendMessage("CheckCarSpeed", top);
		}
	}

	void OnTriggerExit(Collider other)
	{
	}
}
