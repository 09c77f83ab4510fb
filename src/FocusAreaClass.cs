using System.Collections.Generic;
using UnityEngine;

// A tap area on the garage car (its number plate): its parent's collider takes the tap, which sends `message`
// (by default the number plate editor) to the garage camera while DrawFocuseArea has focus on.
public class FocusAreaClass : MonoBehaviour
{
	public static readonly List<FocusAreaClass> all = new List<FocusAreaClass>();
	public string message = "ShowNumberPlateGUI";
	bool focus = true;

	void Awake()
	{
		all.Add(this);
		DrawFocuseArea area = FindObjectOfType<DrawFocuseArea>();
		if (area != null) SetFocus(area.focusEnabled);
	}

	void OnDestroy() { all.Remove(this); }

	public void SetFocus(bool on)
	{
		focus = on;
		Collider c = transform.parent != null ? transform.parent.collider : null;
		if (c != null) c.enabled = on;
	}

	void OnClick()
	{
		if (!focus || CameraRotate.instance == null || !CameraRotate.instance.inputEnabled) return;
		CameraRotate.instance.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}
}
