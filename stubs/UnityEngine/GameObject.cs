// Stand-in for the Unity engine: GameObject (components, activation, tags, lookups, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf0 = true;
		internal bool isAsset;
		Transform trans;

		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			Attach(new Transform());
			Engine.objects.Add(this);
		}

		public Transform transform => trans;
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is accepted as a tag here. Unity throws when the tag is not defined in the
		/// tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		#region Activation
		public bool activeSelf => activeSelf0;
		public bool activeInHierarchy => activeSelf0 && !destroyed && (trans.parent == null || trans.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeSelf0 == value) return;
			bool was = activeInHierarchy;
			activeSelf0 = value;
			if (was != activeInHierarchy) { if (value) Engine.Activate(this); else Engine.Deactivate(this); }
		}
		#endregion

		#region Components
		internal void Attach(Component c)
		{
			c.go = this;
			if (c is Transform t)
			{
				if (trans != null) { t.Replace(trans); components.Remove(trans); trans.destroyed = true; }
				trans = t;
				components.Insert(0, t);
				return;
			}
			components.Add(c);
			if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform) && trans is RectTransform) return trans;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb && activeInHierarchy) Engine.Wake(mb);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { var l = new List<T>(); Collect(l, false, true); return l.ToArray(); }

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var l = new List<T>();
			Collect(l, true, includeInactive, true);
			return l.Count > 0 ? l[0] : default;
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, true, includeInactive); return l.ToArray(); }

		public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
		public T GetComponentInParent<T>(bool includeInactive)
		{
			for (var t = trans; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					foreach (var c in t.gameObject.components) if (c is T r) return r;
			return default;
		}

		void Collect<T>(List<T> list, bool children, bool includeInactive, bool firstOnly = false)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (var c in components)
				if (c is T r) { list.Add(r); if (firstOnly) return; }
			if (children)
				foreach (var child in trans.children.ToArray())
				{
					child.gameObject.Collect(list, true, includeInactive, firstOnly);
					if (firstOnly && list.Count > 0) return;
				}
		}
		#endregion

		#region Messages
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (var c in components.ToArray())
					if (c is MonoBehaviour mb && !mb.destroyed && Engine.Send(mb, methodName, value)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		#endregion

		#region Find
		public static GameObject Find(string name)
		{
			var parts = name.Split('/');
			foreach (var go in Engine.objects)
				if (!go.isAsset && !go.destroyed && go.activeInHierarchy && PathMatches(go.trans, parts)) return go;
			return null;
		}

		static bool PathMatches(Transform t, string[] parts)
		{
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (i == 0 && parts[0] == "") return t == null;
				if (t == null || t.name != parts[i]) return false;
				t = t.parent;
			}
			return true;
		}

		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag)
		{
			var all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var l = new List<GameObject>();
			foreach (var go in Engine.objects)
				if (!go.isAsset && !go.destroyed && go.tag == tag && go.activeInHierarchy) l.Add(go);
			return l.ToArray();
		}
		#endregion
	}
}
