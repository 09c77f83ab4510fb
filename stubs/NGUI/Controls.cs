// Stand-in for NGUI's buttons, checkboxes, radio buttons, slider and input: they hold their state and send their messages; nothing is drawn.
using UnityEngine;

/// <summary>
/// Has an empty body, unlike NGUI's UIButton, which tints its target on hover and press; here
/// nothing changes colour.
/// </summary>
public class UIButton : MonoBehaviour
{
}

public class UIImageButton : MonoBehaviour
{
}

/// <summary>
/// Holds the hover and pressed scales but never applies them, unlike NGUI's UIButtonScale, which
/// scales its target on hover and press.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren;

	void OnHover(bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }

	void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		if (includeChildren)
		{
			foreach (Transform t in target.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UICheckbox : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	bool mChecked;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value) return;
			mChecked = value;
			if (!string.IsNullOrEmpty(functionName))
				(eventReceiver != null ? eventReceiver : gameObject).SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnClick() { if (enabled) isChecked = !isChecked; }
}

public class UIToggle : MonoBehaviour
{
	public bool State;
}

// Radio buttons that share a parent form one group: activating one deactivates the others.
public class UIRadioButton : MonoBehaviour
{
	public bool activateOnEnable;
	public bool isActive;

	void OnEnable() { if (activateOnEnable) Activate(); }

	void OnClick() { if (enabled) Activate(); }

	public void Activate()
	{
		Transform p = transform.parent;
		if (p != null)
		{
			for (int i = 0; i < p.childCount; i++)
				foreach (UIRadioButton rb in p.GetChild(i).GetComponents<UIRadioButton>())
					if (rb != this) rb.isActive = false;
		}
		isActive = true;
	}
}

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIInput : MonoBehaviour
{
	public int maxChars;
	string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

}
