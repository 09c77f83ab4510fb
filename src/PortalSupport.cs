using UnityEngine;

// Marks a car that can use portals and moves it through them, keeping its speed along the exit's direction.
public class PortalSupport : MonoBehaviour
{
	public int portalsUsed;

	public void Teleport(Transform exit)
	{
		float speed = rigidbody != null ? rigidbody.velocity.magnitude : 0f;
		transform.position = exit.position;
		transform.rotation = exit.rotation;
		if (rigidbody != null)
		{
			rigidbody.velocity = exit.forward * speed;
			rigidbody.angularVelocity = Vector3.zero;
		}
		portalsUsed++;
	}
}
