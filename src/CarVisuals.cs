/*
 * Visual flags of a car: a shared tyre-burst switch, a grass flag and a smoke factor.
 */
using UnityEngine;

public class CarVisuals : MonoBehaviour
{
	public static bool tyreBurstable;

	public bool onGrass;
	public float smokeFactor = 1f;
}
