// Stand-in for the iTween tween library: a small working replacement (own code) with the calls the game makes.
// Each tween is an iTween component on its target that interpolates over frames (Time.deltaTime) and removes
// itself when done; iTween.tweens is the registry of running tweens (an entry cleared from it stops its tween).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInOutSine, easeOutExpo }
	public enum LoopType { none, pingPong }

	/// <summary>Running tweens: each entry holds "type" ("move"/"rotate"/"scale"), "target" and "tween".</summary>
	public static List<Hashtable> tweens = new List<Hashtable>();

	static iTween() { Engine.onReset += () => tweens.Clear(); }

	Hashtable entry, args;
	string type;
	Vector3 from, to;
	float time, elapsed;
	bool local, begun, paused;
	EaseType ease;

	/// <summary>Builds an argument table from name/value pairs; names are case-insensitive (kept lower case).</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i].ToString().ToLowerInvariant()] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate"); }

	/// <summary>One step toward "position" per call, covering dt/time of the remaining way.</summary>
	public static void MoveUpdate(GameObject target, Hashtable args)
	{
		args = Lower(args);
		bool isLocal = Flag(args, "islocal");
		Transform tr = target.transform;
		Vector3 current = isLocal ? tr.localPosition : tr.position;
		Vector3 goal = (Vector3)args["position"];
		float step = Math.Min(1f, Time.deltaTime / Math.Max(Number(args, "time", 1f), 1e-4f));
		Vector3 next = current + (goal - current) * step;
		if (isLocal) tr.localPosition = next; else tr.position = next;
	}

	public static void Pause(string type) { SetPaused(type, true); }
	public static void Resume(string type) { SetPaused(type, false); }

	/// <summary>Removes every tween on the target.</summary>
	public static void Stop(GameObject target)
	{
		foreach (Hashtable e in tweens.ToArray())
		{
			if ((GameObject)e["target"] != target) continue;
			tweens.Remove(e);
			Destroy((iTween)e["tween"]);
		}
	}

	static void SetPaused(string type, bool value)
	{
		foreach (Hashtable e in tweens)
			if (string.Equals((string)e["type"], type, StringComparison.OrdinalIgnoreCase))
				((iTween)e["tween"]).paused = value;
	}

	static void Launch(GameObject target, Hashtable args, string type)
	{
		args = Lower(args);
		// A new tween replaces a running one of the same type on the same object.
		tweens.RemoveAll(e => (GameObject)e["target"] == target && (string)e["type"] == type);
		iTween tw = target.AddComponent<iTween>();
		tw.args = args;
		tw.type = type;
		tw.local = Flag(args, "islocal");
		tw.time = Number(args, "time", 1f);
		tw.ease = args["easetype"] != null ? (EaseType)args["easetype"] : EaseType.easeOutExpo; // the library's default
		tw.entry = new Hashtable { { "type", type }, { "target", target }, { "tween", tw } };
		tweens.Add(tw.entry);
	}

	void Update()
	{
		if (!tweens.Contains(entry)) { Destroy(this); return; }
		if (paused) return;
		if (!begun)
		{
			begun = true;
			from = Current();
			to = (Vector3)args[type == "move" ? "position" : type == "scale" ? "scale" : "rotation"];
			if (type == "rotate")
				to = new Vector3(from.x + Angle(to.x - from.x), from.y + Angle(to.y - from.y), from.z + Angle(to.z - from.z));
		}
		elapsed += Time.deltaTime;
		float t = elapsed >= time - 1e-4f ? 1f : elapsed / time;
		Apply(from + (to - from) * Ease(ease, t));
		if (t < 1f) return;
		tweens.Remove(entry);
		Destroy(this);
		if (args["oncomplete"] is string method)
			SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}

	void OnDestroy() { tweens.Remove(entry); }

	Vector3 Current()
	{
		if (type == "scale") return transform.localScale;
		if (type == "rotate") return local ? transform.localEulerAngles : transform.eulerAngles;
		return local ? transform.localPosition : transform.position;
	}

	void Apply(Vector3 v)
	{
		if (type == "scale") transform.localScale = v;
		else if (type == "rotate") { if (local) transform.localEulerAngles = v; else transform.eulerAngles = v; }
		else if (local) transform.localPosition = v;
		else transform.position = v;
	}

	static float Angle(float delta)
	{
		delta %= 360f;
		return delta > 180f ? delta - 360f : delta < -180f ? delta + 360f : delta;
	}

	static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.linear: return t;
			case EaseType.easeInOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2f;
			default: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t); // easeOutExpo
		}
	}

	static Hashtable Lower(Hashtable args)
	{
		Hashtable table = new Hashtable();
		foreach (DictionaryEntry e in args) table[e.Key.ToString().ToLowerInvariant()] = e.Value;
		return table;
	}

	static bool Flag(Hashtable args, string key) { return args[key] != null && Convert.ToBoolean(args[key]); }

	static float Number(Hashtable args, string key, float fallback) { return args[key] != null ? Convert.ToSingle(args[key]) : fallback; }
}
