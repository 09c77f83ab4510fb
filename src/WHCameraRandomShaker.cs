/*
 * Triggers one randomly chosen WHCameraShake, using this object's own shakes when none are listed.
 */
using UnityEngine;

public class WHCameraRandomShaker : MonoBehaviour
{
	public WHCameraShake[] shakes;

	public void doRandomShake()
	{
		if (shakes == null || shakes.Length == 0)
			shakes = GetComponents<WHCameraShake>();
		if (shakes.Length == 0)
			return;
		shakes[Random.Range(0, shakes.Length)].Shake();
	}
}
