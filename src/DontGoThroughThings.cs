using UnityEngine;

// Keeps a fast ball from passing through thin colliders: each fixed step it casts along the last move and, on a hit, puts the ball back at the contact.
public class DontGoThroughThings : MonoBehaviour
{
	public LayerMask layerMask = -1;
	public float minimumExtent = 0.5f;
	Vector3 previousPosition;

	void Start()
	{
		previousPosition = transform.position;
	}

	void FixedUpdate()
	{
		Vector3 move = transform.position - previousPosition;
		float distance = move.magnitude;
		RaycastHit hit;
		if (distance > minimumExtent && Physics.Raycast(previousPosition, move, out hit, distance, layerMask.value))
			transform.position = hit.point - move / distance * minimumExtent * 0.9f;
		previousPosition = transform.position;
	}
}
