// Stand-in for the engine's GameObject: components, active state, tags, layers, messages and the Find family.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		internal bool isAsset;
		bool activeSelfValue = true;
		/// <summary>
		/// Any string can be stored here; Unity throws when a tag that is not defined is assigned.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			var t = new Transform();
			t.Attach(this);
			this.components.Add(t);
			Host.Register(this);
			foreach (Type c in components) AddComponent(c);
		}

		internal GameObject(string name, bool bare)
		{
			this.name = name;
			Host.Register(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy { get { return !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			bool now = activeInHierarchy;
			if (was != now) ActiveChanged(now);
		}
		public void SetActiveRecursively(bool state)
		{
			SetActive(state);
			foreach (Transform child in transform.Children()) child.gameObject.SetActiveRecursively(state);
		}

		internal void ActiveChanged(bool nowActive)
		{
			foreach (Component c in components.ToArray())
				if (c is Behaviour b) b.HierarchyActiveChanged(nowActive);
			foreach (Transform child in transform.Children())
				if (child.gameObject.activeSelf) child.gameObject.ActiveChanged(nowActive);
		}

		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform) || type.IsInstanceOfType(transform)) return transform;
			if (type.IsSubclassOf(typeof(Transform)))
			{
				var replacement = (Transform)Activator.CreateInstance(type, true);
				replacement.Attach(this);
				transform.MoveTo(replacement);
				components[0] = replacement;
				return replacement;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			if (c is Behaviour b) b.Added();
			return c;
		}
		public Component AddComponent(string className) { return AddComponent(Host.FindType(className)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { Type t = Host.FindType(type); return t == null ? null : GetComponent(t); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in transform.Children())
			{
				c = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponents(type));
			foreach (Transform child in transform.Children()) child.gameObject.CollectInChildren(type, includeInactive, list);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			// Inactive game objects still receive the message here; Unity's SendMessage does not
			// send messages to inactive objects.
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy) return false;
			bool any = Messages.Send(this, methodName, parameter);
			foreach (Transform child in transform.Children()) any |= child.gameObject.Broadcast(methodName, parameter);
			return any;
		}
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			for (Transform t = transform; t != null; t = t.parent) any |= Messages.Send(t.gameObject, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string rootName = path.Split('/')[0];
				foreach (GameObject root in Host.AllObjects().Where(g => g.transform.parent == null && g.name == rootName && g.activeInHierarchy))
				{
					Transform found = path.Length == rootName.Length ? root.transform : root.transform.Find(path.Substring(rootName.Length + 1));
					if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
				}
				return null;
			}
			return Host.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// An unknown tag gives an empty array here; Unity throws when asked for a tag that is not
		/// defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.AllObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

		// Legacy shortcuts to the usual components.
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ConstantForce constantForce { get { return GetComponent<ConstantForce>(); } }

		internal static GameObject CloneHierarchy(GameObject original, Transform parent)
		{
			var map = new Dictionary<Object, Object>();
			GameObject clone = CopyTree(original, map);
			foreach (var pair in map)
				if (pair.Value is Component c && !(c is Transform)) RemapFields(c, map);
			clone.name = original.name + "(Clone)";
			if (parent != null) clone.transform.SetParent(parent, false);
			else { clone.transform.localPosition = original.transform.position; clone.transform.localRotation = original.transform.rotation; }
			clone.StartComponents();
			return clone;
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, true);
			go.tag = src.tag; go.layer = src.layer; go.activeSelfValue = src.activeSelfValue;
			map[src] = go;
			foreach (Component c in src.components)
			{
				if (c.destroyed) continue;
				Component copy = c.CloneFor(go);
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.Children())
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.SetParent(go.transform, false);
			}
			return go;
		}

		// Like the engine's copy, a clone gets its own arrays, lists and [Serializable] plain members, and references into the copied
		// hierarchy point at the copies.
		static void RemapFields(object c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v is Object o) { if (map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped); }
					else if (v is Array a)
					{
						var copy = (Array)a.Clone();
						for (int i = 0; i < copy.Length; i++)
							if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
						f.SetValue(c, copy);
					}
					else if (v is System.Collections.IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
					{
						var copy = (System.Collections.IList)Activator.CreateInstance(v.GetType());
						foreach (object e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
						f.SetValue(c, copy);
					}
					else if (v != null && v.GetType().IsClass && v.GetType().IsDefined(typeof(SerializableAttribute), false)
						&& !(v is Delegate) && !v.GetType().FullName.StartsWith("System."))
					{
						object copy = memberwiseClone.Invoke(v, null);
						RemapFields(copy, map);
						f.SetValue(c, copy);
					}
				}
		}

		static readonly MethodInfo memberwiseClone =
			typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal void MarkAsset()
		{
			isAsset = true;
			Host.Unregister(this);
			foreach (Transform child in transform.Children()) child.gameObject.MarkAsset();
		}

		void StartComponents()
		{
			foreach (Component c in components.ToArray())
				if (c is Behaviour b) b.Added();
			foreach (Transform child in transform.Children()) child.gameObject.StartComponents();
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform child in transform.Children()) child.gameObject.DestroyNow();
			bool wasActive = activeInHierarchy;
			foreach (Component c in components.ToArray()) c.Removed(wasActive);
			destroyed = true;
			if (transform.parent != null) transform.SetParent(null, false);
			Host.Unregister(this);
		}
	}

	/// <summary>
	/// Empty here; Unity's PrimitiveType names Sphere, Capsule, Cylinder, Cube, Plane and Quad.
	/// </summary>
	public enum PrimitiveType { }

	// Finds message receivers on a game object by method name, as the engine does by reflection.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		internal static MethodInfo[] Find(Type type, string name)
		{
			lock (cache)
			{
				if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && list.All(o => o.GetBaseDefinition() != m.GetBaseDefinition())));
				return cache[(type, name)] = list.ToArray();
			}
		}

		internal static object Call(MonoBehaviour target, MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				object result = m.Invoke(target, args);
				if (result is System.Collections.IEnumerator e && target.gameObject.activeInHierarchy) target.StartCoroutine(e);
				return result;
			}
			catch (TargetInvocationException ex)
			{
				Debug.LogException(ex.InnerException);
				return null;
			}
		}

		internal static IEnumerable<MethodInfo> FindAny(Type type, string name)
		{
			return type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == name && m.GetParameters().Length == 0);
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || c.destroyed) continue;
				foreach (MethodInfo m in Find(c.GetType(), name))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value)) continue;
					Call(mb, m, value);
					any = true;
					break;
				}
			}
			return any;
		}
	}
}
