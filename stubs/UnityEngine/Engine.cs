// Stand-in for the Unity engine: the player loop and the host-side controls (not in real Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Host side of the stand-in: runs frames, resets state, marks prefabs. Not part of Unity.</summary>
	public static class Engine
	{
		internal enum Phase { Fixed, Update, EndOfFrame }

		internal sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float rate;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<(Object obj, double due)> pendingDestroy = new List<(Object, double)>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Frames stepped since the last Reset.</summary>
		public static int Frame { get; private set; }

		/// <summary>Exceptions thrown by scripts (also logged with Debug.LogException).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Raised by Reset; other stand-in parts subscribe from their static constructors.</summary>
		public static event Action onReset;

		#region Host API
		/// <summary>Destroys every scene object and asset, and resets time, input, screen, prefs and resources.</summary>
		public static void Reset()
		{
			for (int pass = 0; pass < 5; pass++)
			{
				var roots = objects.FindAll(g => !g.isAsset && !g.destroyed && g.transform.parent == null);
				if (roots.Count == 0) break;
				foreach (var go in roots) DestroyNow(go);
			}
			foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			Frame = 0;
			Time.Reset();
			Input.Reset();
			Screen.SetSize(1280, 720);
			PlayerPrefs.DeleteAll();
			Resources.Reset();
			Physics2D.gravity = new Vector2(0f, -9.81f);
			Application.openedUrls.Clear();
			Application.systemLanguage = Application.MachineLanguage();
			Random.InitState(0);
			onReset?.Invoke();
			Exceptions.Clear();
		}

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Step(float dt = 1f / 60f)
		{
			Frame++;
			Time.Advance(dt);
			foreach (var mb in behaviours.ToArray())
				if (!mb.started && mb.onEnabled) { mb.started = true; Call(mb, "Start"); }
			// FixedUpdate runs exactly once per Step, whatever dt is. Unity runs it zero or more
			// times per frame to keep a fixed timestep.
			CallAll("FixedUpdate");
			RunCoroutines(Phase.Fixed);
			CallAll("Update");
			RunCoroutines(Phase.Update);
			CallAll("LateUpdate");
			RunInvokes();
			// OnGUI is called once per Step. Unity calls it once per GUI event, which is at least
			// a layout and a repaint pass each frame, plus any input events.
			CallAll("OnGUI");
			RunCoroutines(Phase.EndOfFrame);
			foreach (var p in pendingDestroy.ToArray())
				if (p.due <= Time.timeD + 1e-6) { pendingDestroy.Remove(p); DestroyNow(p.obj); }
		}

		/// <summary>Steps frames of dt until the given game time has passed.</summary>
		public static void Run(float seconds, float dt = 1f / 60f)
		{
			int n = (int)Math.Ceiling(seconds / dt - 1e-4);
			for (int i = 0; i < n; i++) Step(dt);
		}

		/// <summary>Marks go and its children as an asset: no messages, not found by Find*, cloned by Instantiate.</summary>
		public static GameObject Prefab(GameObject go)
		{
			MarkAsset(go);
			go.activeSelf0 = true;
			return go;
		}

		static void MarkAsset(GameObject go)
		{
			go.isAsset = true;
			foreach (var c in go.components)
				if (c is MonoBehaviour mb) { mb.onEnabled = false; Stop(mb); }
			foreach (var t in go.transform.children) MarkAsset(t.gameObject);
		}
		#endregion

		#region Messages
		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		static MethodInfo Message(Type type, string name)
		{
			if (!messages.TryGetValue((type, name), out var m))
				messages[(type, name)] = m = FindMethod(type, name, null, false);
			return m;
		}

		/// <summary>Finds an instance method by name (any visibility, inherited) taking no argument or one that fits value.</summary>
		internal static MethodInfo FindMethod(Type type, string name, object value, bool allowArg = true)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					var ps = m.GetParameters();
					if (ps.Length == 0 || ps.Length == 1 && allowArg && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
				}
			return null;
		}

		static void Invoke(MonoBehaviour mb, MethodInfo m, object value)
		{
			object r;
			try { r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 1 ? new[] { value } : null, null); }
			catch (Exception e) { Report(e); return; }
			if (r is IEnumerator routine && mb.isActiveOwner()) StartCoroutine(mb, routine, null);
		}

		static void Call(MonoBehaviour mb, string name)
		{
			var m = Message(mb.GetType(), name);
			if (m != null) Invoke(mb, m, null);
		}

		static void CallAll(string name)
		{
			foreach (var mb in behaviours.ToArray())
				if (mb.started && mb.onEnabled) Call(mb, name);
		}

		/// <summary>SendMessage to one script; false when it has no such method.</summary>
		internal static bool Send(MonoBehaviour mb, string name, object value)
		{
			var m = FindMethod(mb.GetType(), name, value);
			if (m == null) return false;
			Invoke(mb, m, value);
			return true;
		}
		#endregion

		#region Activation and destruction
		internal static void Activate(GameObject go)
		{
			if (go.isAsset) return;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) Wake(mb);
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (mb.go.isAsset) return;
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			UpdateEnabled(mb);
		}

		internal static void UpdateEnabled(MonoBehaviour mb)
		{
			bool on = mb.awoken && mb.enabled0 && mb.isActiveOwner();
			if (on == mb.onEnabled) return;
			mb.onEnabled = on;
			Call(mb, on ? "OnEnable" : "OnDisable");
		}

		internal static void Deactivate(GameObject go)
		{
			if (go.isAsset) return;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb) { UpdateEnabled(mb); Stop(mb); }
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
		}

		static void Stop(MonoBehaviour mb)
		{
			foreach (var c in coroutines) if (c.owner == mb) c.Stop();
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject go)
			{
				DestroyTree(go);
				go.transform.Link(null);
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (o is Component c)
			{
				Kill(c);
				c.go.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (var c in go.components.ToArray()) Kill(c);
			foreach (var t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
			go.destroyed = true;
			objects.Remove(go);
		}

		static void Kill(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
				if (mb.awoken && !mb.go.isAsset) Call(mb, "OnDestroy");
				Stop(mb);
				invokes.RemoveAll(i => i.owner == mb);
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}
		#endregion

		#region Coroutines, invokes, lookups
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
			c.stack.Push(routine);
			coroutines.Add(c);
			c.Advance();
			return c;
		}

		static void RunCoroutines(Phase phase)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (!c.owner.isActiveOwner()) c.Stop();
				else if (c.Ready(phase)) c.Advance();
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void RunInvokes()
		{
			foreach (var inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv) || Time.timeD < inv.due - 1e-6 || !inv.owner.isActiveOwner()) continue;
				if (inv.rate > 0) inv.due += inv.rate; else invokes.Remove(inv);
				if (!Send(inv.owner, inv.method, null))
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
			}
		}

		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			foreach (var go in objects.ToArray())
			{
				if (go.isAsset || go.destroyed || !includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}
		#endregion
	}
}
