// Stand-in for the Unity engine: UnityEngine.Events (UnityAction delegates, UnityEvent).
// A listener whose target is a UnityEngine.Object (a method of a component) counts as an editor-wired (persistent)
// call: Instantiate copies it to the clone, re-pointed to the clone's component. Other listeners are runtime-only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		[Serializable]
		sealed class Call
		{
			public Object target;
			public string method;
			public Delegate action;
		}

		readonly List<Call> calls = new List<Call>();

		protected void Add(Delegate call) { calls.Add(new Call { target = call.Target as Object, method = call.Method.Name, action = call }); }

		/// <summary>The listeners to call now; copied calls are bound to their (re-pointed) target first.</summary>
		protected List<T> Listeners<T>() where T : Delegate
		{
			List<T> list = new List<T>();
			foreach (Call call in calls.ToArray())
				if (Resolve(call, typeof(T)) is T action) list.Add(action);
			return list;
		}

		static Delegate Resolve(Call call, Type type)
		{
			if (call.action == null && call.target) call.action = Delegate.CreateDelegate(type, call.target, call.method, false, false);
			return call.action;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void Invoke() { foreach (UnityAction call in Listeners<UnityAction>()) call(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Listeners<UnityAction<T0>>()) call(arg0); }
	}
}
