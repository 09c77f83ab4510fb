// Stand-in for the engine's Object: names and ids, destruction at the end of the frame, the fake null, Instantiate and the Find family.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Gives each object a new id and counts a destroyed object as null in comparisons and bool
	/// tests. Destroy waits on Host until its delay passes, while DestroyImmediate acts at once.
	/// HideFlags here has no members, unlike Unity's.
	/// </summary>
	public enum HideFlags { }

	public class Object
	{
		static int nextId;
		int instanceId = ++nextId;
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return instanceId; }
		public int GetInstanceID() { return instanceId; }
		public override bool Equals(object other) { return (other is Object o) ? this == o : (other == null && IsNull(this)); }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Host.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored here, so assets are destroyed too; Unity refuses to
		/// destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!IsNull(obj)) obj.DestroyNow(); }
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

		internal virtual void DestroyNow() { destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Marks the root of any object given, whereas Unity applies this only to root objects
			// and warns for the others.
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return CloneObject(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = CloneObject(original, null);
			Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return clone;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		static Object CloneObject(Object original, Transform parent)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.GiveNewId();
				copy.name = original.name + "(Clone)";
				copy.AfterClone();
				return copy;
			}
			GameObject cloneGo = GameObject.CloneHierarchy(go, parent);
			if (original is Component c)
			{
				int index = Array.IndexOf(go.GetComponents<Component>(), c);
				return cloneGo.GetComponents<Component>()[index];
			}
			return cloneGo;
		}

		// An asset whose contents are not values copies them here, so a clone does not share them with its original.
		internal virtual void AfterClone() { }

		internal void GiveNewId() { instanceId = ++nextId; }

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Host.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			// As the engine does, the array is of the type asked for, so `as T[]` and `(T[])` work on it.
			if (!typeof(Object).IsAssignableFrom(type)) return found.ToArray();
			var typed = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(typed);
			return typed;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	}
}
