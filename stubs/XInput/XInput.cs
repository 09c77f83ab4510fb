// Stand-in for the XInput game-controller binding helper: no controller is connected, so every action maps to no key.
using System.Collections.Generic;
using UnityEngine;

public class XInput
{
	static XInput _instance;
	readonly Dictionary<string, KeyCode> bindings = new Dictionary<string, KeyCode>();

	public static XInput instance { get { return _instance ?? (_instance = new XInput()); } }

	public KeyCode GetKeyFor(string action)
	{
		KeyCode key;
		return bindings.TryGetValue(action, out key) ? key : default(KeyCode);
	}
}
