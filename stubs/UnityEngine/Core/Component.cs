// Stand-in for the engine's Component and Behaviour: the link to the game object and the enable/disable messages.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		GameObject owner;

		internal void Attach(GameObject go) { owner = go; }
		internal virtual Component CloneFor(GameObject go)
		{
			var copy = (Component)MemberwiseClone();
			copy.GiveNewId();
			copy.owner = go;
			copy.ResetClone();
			return copy;
		}
		internal virtual void ResetClone() { }
		internal virtual void Removed(bool wasActive) { destroyed = true; }
		internal override void DestroyNow()
		{
			if (destroyed) return;
			// Destroying a Transform destroys its whole game object here; Unity refuses, logs an
			// error and keeps the object.
			if (this is Transform) { owner.DestroyNow(); return; }
			bool wasActive = owner.activeInHierarchy;
			Removed(wasActive);
			owner.components.Remove(this);
		}

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner?.transform; } }
		public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return owner.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { owner.SendMessageUpwards(methodName, value, options); }

		// Legacy shortcuts to the usual components.
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Collider collider { get { return owner.collider; } }
		public AudioSource audio { get { return owner.audio; } }
		public Animation animation { get { return owner.animation; } }
		public Camera camera { get { return owner.camera; } }
		public Light light { get { return owner.light; } }
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;
		internal bool awoken, started, onEnableCalled;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (!awoken || destroyed) return;
				if (value && gameObject.activeInHierarchy) CallEnable();
				else if (!value && onEnableCalled) CallDisable(false);
			}
		}
		public bool isActiveAndEnabled { get { return enabledValue && gameObject != null && gameObject.activeInHierarchy; } }

		internal override void ResetClone() { awoken = started = onEnableCalled = false; }

		internal void Added()
		{
			if (!gameObject.activeInHierarchy) return;
			CallAwake();
			if (enabledValue) CallEnable();
		}
		internal void HierarchyActiveChanged(bool nowActive)
		{
			if (destroyed) return;
			if (nowActive)
			{
				CallAwake();
				if (enabledValue && !onEnableCalled) CallEnable();
			}
			else if (onEnableCalled) CallDisable(true);
		}
		void CallAwake()
		{
			if (awoken) return;
			awoken = true;
			Host.Track(this);
			Message("Awake");
		}
		void CallEnable() { onEnableCalled = true; Message("OnEnable"); }
		void CallDisable(bool stopCoroutines)
		{
			onEnableCalled = false;
			if (stopCoroutines && this is MonoBehaviour mb) mb.StopAllCoroutines();
			Message("OnDisable");
		}
		internal override void Removed(bool wasActive)
		{
			if (onEnableCalled) CallDisable(true);
			if (awoken) Message("OnDestroy");
			destroyed = true;
		}
		internal void Message(string name)
		{
			if (!(this is MonoBehaviour mb)) return;
			foreach (MethodInfo m in Messages.Find(GetType(), name))
				if (m.GetParameters().Length == 0) { Messages.Call(mb, m, null); return; }
		}
	}
}
