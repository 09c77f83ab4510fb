/*
 * Shows this object's renderer only while something is inside its trigger; it is hidden from
 * Awake.
 */
using UnityEngine;

public class ToggleObjectTrigger : MonoBehaviour
{
	private void Awake()
	{
		base.renderer.enabled = false;
	}

	private void OnTriggerEnter()
	{
		base.renderer.enabled = true;
	}

	private void OnTriggerExit()
	{
		base.renderer.enabled = false;
	}
}
