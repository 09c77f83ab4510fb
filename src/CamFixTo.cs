/*
 * Pins this camera to Pos's position and rotation after each frame's movement.
 */
using UnityEngine;

public class CamFixTo : MonoBehaviour
{
	public Transform Pos;

	void LateUpdate()
	{
		if (Pos == null)
			return;
		transform.position = Pos.position;
		transform.rotation = Pos.rotation;
	}
}
