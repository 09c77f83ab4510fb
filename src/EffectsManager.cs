/*
 * Switches the listed effect behaviours on or off by index and ignores out-of-range or empty
 * slots. ResetAll turns all of them off.
 */
using UnityEngine;

public class EffectsManager : MonoBehaviour
{
	public static EffectsManager instance;

	public Behaviour[] fects = new Behaviour[0];

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public void ToggleFilter(int index, bool on)
	{
		if (index >= 0 && index < fects.Length && fects[index] != null)
			fects[index].enabled = on;
	}

	public void ResetAll()
	{
		foreach (Behaviour b in fects)
			if (b != null)
				b.enabled = false;
	}
}
