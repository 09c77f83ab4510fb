/*
 * Each frame, shows the button and its children only while the input holds at least one character.
 */
using UnityEngine;

public class ControllButtonByInput : MonoBehaviour
{
	public UIButton button;
	public UIInput input;

	void Start()
	{
	}

	void Update()
	{
		if (button != null && input != null)
		{
			button.gameObject.SetActiveRecursively(input.text.Length > 0);
		}
	}
}
