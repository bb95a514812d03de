// Stand-in for the Unity engine: Component and Behaviour.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		/// <summary>
		/// The tag string is only compared here. Unity also logs an error when the tag is not
		/// defined in the tag manager.
		/// </summary>
		public bool CompareTag(string tag) => go.tag == tag;

		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool enabled0 = true;

		public bool enabled
		{
			get { return enabled0; }
			set
			{
				if (enabled0 == value) return;
				enabled0 = value;
				if (this is MonoBehaviour mb) Engine.UpdateEnabled(mb);
			}
		}

		public bool isActiveAndEnabled => enabled0 && !destroyed && go != null && go.activeInHierarchy;
	}
}
