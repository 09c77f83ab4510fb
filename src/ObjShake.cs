/*
 * Serializable group of three colored camera shakes and one random shaker.
 */
using UnityEngine;

[System.Serializable]
public class ObjShake
{
	public WHCameraShake shakeYellow;
	public WHCameraShake shakeGreen;
	public WHCameraShake shakeRed;
	public WHCameraRandomShaker shakeRand;
}
