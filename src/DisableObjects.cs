/*
 * Hides all renderers under theObject while something is inside this trigger and shows them again
 * when it leaves. The renderers are collected once in Start, so renderers added later are not
 * toggled.
 */
using UnityEngine;

public class DisableObjects : MonoBehaviour
{
	public GameObject theObject;

	private Renderer[] renders;

	private void Start()
	{
		Component[] componentsInChildren = theObject.transform.GetComponentsInChildren(typeof(Renderer));
		renders = new Renderer[componentsInChildren.Length];
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			renders[i] = (componentsInChildren[i] as Renderer);
		}
	}

	private void OnTriggerEnter()
	{
		Renderer[] array = renders;
		foreach (Renderer renderer in array)
		{
			renderer.enabled = false;
		}
	}

	private void OnTriggerExit()
	{
		Renderer[] array = renders;
		foreach (Renderer renderer in array)
		{
			renderer.enabled = true;
		}
	}
}
