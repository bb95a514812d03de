// Stand-in for the Unity engine: Animator and AnimatorStateInfo. No controller runs: the Animator keeps its
// parameters, the triggers set (until ResetTrigger; host-side `triggers`) and the state last given to Play, which
// GetCurrentAnimatorStateInfo reports (normalizedTime = seconds since Play * speed, length 1).
using System.Collections.Generic;

namespace UnityEngine
{

	public struct AnimatorStateInfo
	{
		readonly string state;

		internal AnimatorStateInfo(string state, float normalizedTime)
		{
			this.state = state;
			this.normalizedTime = normalizedTime;
		}

		public float normalizedTime { get; }
		public bool IsName(string name) { return state != null && (name == state || name.EndsWith("." + state)); }
	}

	public class Animator : Behaviour
	{
		Dictionary<string, object> parameters;
		HashSet<string> triggerSet;
		string state;
		float playedAt;

		/// <summary>Host-side: the triggers set and not yet reset.</summary>
		public HashSet<string> triggers { get { return triggerSet ?? (triggerSet = new HashSet<string>()); } }
		Dictionary<string, object> values { get { return parameters ?? (parameters = new Dictionary<string, object>()); } }

		public float speed { get; set; } = 1;

		public void SetTrigger(string name) { triggers.Add(name); }
		public void ResetTrigger(string name) { triggers.Remove(name); }
		public void SetBool(string name, bool value) { values[name] = value; }
		public bool GetBool(string name) { return Get<bool>(name); }

		T Get<T>(string name)
		{
			object value;
			return values.TryGetValue(name, out value) && value is T ? (T)value : default(T);
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = 0)
		{
			state = stateName;
			playedAt = Time.time - normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(state, (Time.time - playedAt) * speed);
		}
	}
}
