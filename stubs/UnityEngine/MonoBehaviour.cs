// Stand-in for the Unity engine: MonoBehaviour (coroutines, Invoke, print).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, onEnabled, started;



		#region Coroutines
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new System.NullReferenceException("routine is null");
			if (!isActiveOwner())
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine, null);
		}

		internal bool isActiveOwner() => !destroyed && go != null && go.activeInHierarchy && !go.isAsset;

		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
		public void StopAllCoroutines()
		{
			foreach (var c in Engine.coroutines) if (c.owner == this) c.Stop();
		}
		#endregion

		#region Invoke
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, due = Time.timeD + time, rate = repeatRate });
		}
		#endregion
	}
}
