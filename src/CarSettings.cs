/*
 * Per-car settings: a tc flag and a traction axle index, defaulting to 1.
 */
using UnityEngine;

public class CarSettings : MonoBehaviour
{
	public bool tc = true;
	public int tractionAxle = 1;
}
