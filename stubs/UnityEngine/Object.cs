// Stand-in for the Unity engine: Object (fake null, Destroy, Instantiate, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int instanceId = ++nextId;
		string objName = "";
		internal bool destroyed;

		public string name
		{
			get { return this is Component c && c.gameObject is GameObject g ? g.objName : objName; }
			set { if (this is Component c && c.gameObject is GameObject g) g.objName = value; else objName = value ?? ""; }
		}


		public static bool operator ==(Object x, Object y)
		{
			bool xn = (object)x == null || x.destroyed, yn = (object)y == null || y.destroyed;
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;
		public override bool Equals(object o) => o is Object ob ? this == ob : o == null && destroyed;
		public override int GetHashCode() => instanceId;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		#region Destroy
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj) Engine.pendingDestroy.Add((obj, Time.timeD + t));
		}
		/// <summary>
		/// Unity keeps the target alive across scene loads; this stub ignores the call.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }
		#endregion

		#region Find
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
		public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
		public static Object FindObjectOfType(Type type, bool includeInactive)
		{
			foreach (var o in Engine.FindAll(type, includeInactive)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			var list = new List<T>();
			foreach (var o in Engine.FindAll(typeof(T), includeInactive)) list.Add((T)o);
			return list.ToArray();
		}
		#endregion

		#region Instantiate
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, default);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				// Unity copies such an object through serialization, but this is a shallow copy:
				// reference fields, such as a Material's property dictionary, stay shared with the
				// original.
				var copy = (Object)original.MemberwiseCloneWithNewId();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = CreateTree(srcGo, map);
			foreach (var pair in map)
				if (pair.Key is Component sc) CopyFields(sc, pair.Value, sc.GetType(), map);
			root.name = srcGo.name + "(Clone)";
			var t = root.transform;
			if (position.HasValue) { t.SetParent(parent, false); t.position = position.Value; t.rotation = rotation; }
			else if (parent != null) t.SetParent(parent, worldStays);
			else { t.localPosition = srcGo.transform.position; t.localRotation = srcGo.transform.rotation; }
			foreach (var pair in map)
				if (pair.Value is GameObject g) g.isAsset = false;
			if (root.activeInHierarchy) Engine.Activate(root);
			return (Object)map[original];
		}

		internal object MemberwiseCloneWithNewId()
		{
			var copy = (Object)MemberwiseClone();
			typeof(Object).GetField(nameof(instanceId), BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, ++nextId);
			return copy;
		}

		static GameObject CreateTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, true);
			go.activeSelf0 = src.activeSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			if (src.transform is RectTransform) go.AddComponent<RectTransform>();
			map[src] = go;
			map[src.transform] = go.transform;
			var st = src.transform;
			go.transform.SetLocal(st.localPosition, st.localRotation, st.localScale);
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in st)
				CreateTree(child.gameObject, map).transform.Link(go.transform);
			return go;
		}

		static readonly HashSet<Type> core = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
		{
			if (src is Behaviour b) ((Behaviour)dst).enabled0 = b.enabled0;
			for (var t = type; t != null && !core.Contains(t); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!engine && (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
					if (engine && !Copyable(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		static bool Copyable(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray
			|| t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || PlainSerializable(t);

		static bool PlainSerializable(Type t) => t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(t);

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsGenericType || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract) return false;
			return t.IsValueType || PlainSerializable(t);
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
				case Array a:
					var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
					return arr;
				case IList l when v.GetType().IsGenericType:
					var list = (IList)Activator.CreateInstance(v.GetType());
					foreach (var e in l) list.Add(CopyValue(e, map));
					return list;
			}
			var type = v.GetType();
			if (type.IsValueType || typeof(Delegate).IsAssignableFrom(type)) return v;
			var copy = Activator.CreateInstance(type, true);
			CopyFields(v, copy, type, map);
			return copy;
		}
		#endregion
	}
}
