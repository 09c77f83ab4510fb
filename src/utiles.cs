// Scene-tree, component and text helpers shared by most scripts.
using System;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class utiles
{
	// Depth-first search of the children (active or not, the root itself excluded).
	static Transform FindChild(Transform root, string name)
	{
		for (int i = 0; i < root.childCount; i++)
		{
			Transform c = root.GetChild(i);
			if (c.name == name)
				return c;
			c = FindChild(c, name);
			if (c != null)
				return c;
		}
		return null;
	}

	static Transform FindChild(Transform root, string name, bool logIfMissing)
	{
		Transform t = root == null ? null : FindChild(root, name);
		if (t == null && logIfMissing)
			Debug.LogWarning("Child " + name + " not found under " + (root == null ? "null" : root.name));
		return t;
	}

	public static GameObject findChildByName(GameObject root, string name, bool logIfMissing = true)
	{
		Transform t = FindChild(root == null ? null : root.transform, name, logIfMissing);
		return t == null ? null : t.gameObject;
	}

	public static T findChildByName<T>(GameObject root, string name, bool logIfMissing = true) where T : Component
	{
		Transform t = FindChild(root == null ? null : root.transform, name, logIfMissing);
		return t == null ? null : t.GetComponent<T>();
	}

	public static T findChildByName<T>(Component root, string name, bool logIfMissing = true) where T : Component
	{
		Transform t = FindChild(root == null ? null : root.transform, name, logIfMissing);
		return t == null ? null : t.GetComponent<T>();
	}

	// Shows or hides every descendant with that name.
	public static void enableChildrenByName(Transform root, bool enable, string name)
	{
		for (int i = 0; i < root.childCount; i++)
		{
			Transform c = root.GetChild(i);
			if (c.name == name)
				c.gameObject.SetActive(enable);
			enableChildrenByName(c, enable, name);
		}
	}

	// Removes the children at once, so a following search no longer sees them.
	public static void ClearChildren(Transform t)
	{
		for (int i = t.childCount - 1; i >= 0; i--)
			UnityEngine.Object.DestroyImmediate(t.GetChild(i).gameObject);
	}

	// Puts child under parent at the parent's origin and orientation, keeping its own scale.
	public static void AddAsRoot(GameObject child, GameObject parent)
	{
		Vector3 scale = child.transform.localScale;
		child.transform.parent = parent.transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation = Quaternion.identity;
		child.transform.localScale = scale;
	}

	public static T GetComponentBy<T>(Transform t) where T : Component
	{
		T c = t.GetComponent<T>();
		return c != null ? c : t.GetComponentInChildren<T>();
	}

	// The first T on t or on one of its parents.
	public static T GetComponetInParent<T>(Transform t) where T : Component
	{
		for (; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null)
				return c;
		}
		return null;
	}

	public static T GetParent<T>(GameObject go) where T : Component
	{
		return GetComponetInParent<T>(go.transform.parent);
	}

	public static T[] getAllComponents<T>(GameObject go) where T : Component
	{
		return go.GetComponents<T>();
	}

	public static void SetCompnentEnable<T>(GameObject go, bool enable) where T : Behaviour
	{
		T c = go == null ? null : go.GetComponent<T>();
		if (c != null)
			c.enabled = enable;
	}

	// Enables or disables every item except those whose object is named except.
	public static void SetEnabled(Behaviour[] items, bool enable, string except)
	{
		foreach (Behaviour b in items)
		{
			if (b != null && (string.IsNullOrEmpty(except) || b.gameObject.name != except))
				b.enabled = enable;
		}
	}

	// Sets a float field or property by name on a component of a type this code does not know.
	public static void SetComponentFValue(Component c, string member, float value)
	{
		if (c == null)
			return;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		FieldInfo f = c.GetType().GetField(member, flags);
		if (f != null)
		{
			f.SetValue(c, value);
			return;
		}
		PropertyInfo p = c.GetType().GetProperty(member, flags);
		if (p != null && p.CanWrite)
			p.SetValue(c, value);
		else
			Debug.LogWarning(c.GetType().Name + " has no float " + member);
	}

	public static bool Find(int[] values, int value)
	{
		return Array.IndexOf(values, value) >= 0;
	}

	// Player ids travel as "id_#$_bundle"; this gives the id alone.
	public static string GetFirstPartId(string id)
	{
		if (id == null)
			return null;
		int i = id.IndexOf("_#$_", StringComparison.Ordinal);
		return i < 0 ? id : id.Substring(0, i);
	}

	public static DateTime UnixTimeStampToDateTime(double seconds)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
	}

	public static bool IsNullOrEmpty(string s)
	{
		return string.IsNullOrEmpty(s);
	}

	public static bool NotNullOrEmpty(string s)
	{
		return !string.IsNullOrEmpty(s);
	}

	public static bool IsArabic(string s)
	{
		if (s == null)
			return false;
		foreach (char ch in s)
		{
			if ((ch >= '\u0600' && ch <= '\u06FF') || (ch >= '\u0750' && ch <= '\u077F') || (ch >= '\uFB50' && ch <= '\uFEFC'))
				return true;
		}
		return false;
	}

	// Arabic text is reversed into visual order for a left-to-right label; other text is unchanged.
	public static string ToArabic(string s)
	{
		if (!IsArabic(s))
			return s;
		char[] a = s.ToCharArray();
		Array.Reverse(a);
		return new string(a);
	}

	// Western digits become Devanagari digits.
	public static string ToHindi(string s)
	{
		if (s == null)
			return null;
		var sb = new StringBuilder(s);
		for (int i = 0; i < sb.Length; i++)
		{
			if (sb[i] >= '0' && sb[i] <= '9')
				sb[i] = (char)('\u0966' + (sb[i] - '0'));
		}
		return sb.ToString();
	}
}
