// Stand-in for NGUI's UICamera: no raycasting; Press/Click/Drag deliver a tap to an object as the real camera's messages.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static GameObject mSel;

	public static GameObject selectedObject
	{
		get { return mSel; }
		set
		{
			if (mSel == value) return;
			if (mSel != null) Notify(mSel, "OnSelect", false);
			mSel = value;
			if (mSel != null) Notify(mSel, "OnSelect", true);
		}
	}

	static void Notify(GameObject go, string fn, object arg)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(fn, arg, SendMessageOptions.DontRequireReceiver);
	}

	// Input reaches an active object only through an enabled UICamera: the one above it if there is
	// one, otherwise any in the scene (or none at all in a scene without UICameras).
	public static bool Accepts(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		UICamera cam = NGUITools.FindInParents<UICamera>(go);
		if (cam != null) return cam.enabled && cam.gameObject.activeInHierarchy;
		UICamera[] all = FindObjectsOfType<UICamera>();
		if (all.Length == 0) return true;
		foreach (UICamera c in all) if (c.enabled && c.gameObject.activeInHierarchy) return true;
		return false;
	}

	public static bool Press(GameObject go, bool pressed)
	{
		if (!Accepts(go)) return false;
		Notify(go, "OnPress", pressed);
		if (pressed) selectedObject = go;
		return true;
	}

	public static bool Click(GameObject go)
	{
		if (!Press(go, true)) return false;
		Press(go, false);
		if (go.activeInHierarchy) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	public static bool Drag(GameObject go, Vector2 delta)
	{
		if (!Accepts(go)) return false;
		Notify(go, "OnDrag", delta);
		return true;
	}
}
