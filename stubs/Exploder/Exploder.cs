// Stand-in for the Exploder asset's exploder component: holds its settings, breaks nothing.
using UnityEngine;

public class Exploder : MonoBehaviour
{
	public float radius = 10f;
	public float explodeDuration = 2f;
}
