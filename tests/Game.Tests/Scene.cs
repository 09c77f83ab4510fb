using System;
using UnityEngine;

// What the tests build a scene with.
static class Scene
{
	// A child object under parent, with the given components, as a scene's hierarchy holds it.
	public static GameObject Child(GameObject parent, string name, params Type[] parts)
	{
		var go = new GameObject(name, parts);
		go.transform.parent = parent.transform;
		return go;
	}
}
