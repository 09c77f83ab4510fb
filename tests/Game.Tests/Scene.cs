using System;
using System.IO;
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

	// A dialog prefab as the game loads it from path: a Message with its captions, an input if asked and its buttons.
	public static GameObject Dialog(string path, int captions, bool input, int buttons)
	{
		var d = new GameObject(Path.GetFileName(path), typeof(Message));
		Resources.Provide(path, d);
		for (int i = 0; i < captions; i++) Child(d, "caption" + i, typeof(UILabel), typeof(MessageCaption));
		if (input) Child(d, "input", typeof(UIInput), typeof(MessageInput));
		for (int i = 0; i < buttons; i++) Child(d, "button" + i, typeof(MessageButton));
		return d;
	}
}
