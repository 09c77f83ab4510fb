using UnityEngine;

// The car body's wear from hits: each hard collision adds its impact speed.
public class carBodyStatus : MonoBehaviour
{
	public float damage;
	public float minImpact = 5f;

	void OnCollisionEnter(Collision collision)
	{
		float impact = collision.relativeVelocity.magnitude;
		if (impact >= minImpact)
			damage += impact;
	}
}
