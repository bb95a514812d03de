using UnityEngine;
using System.Collections;

/// <summary>
/// Runs a callback once after a delay, as a coroutine of the given behaviour, so the callback is
/// dropped with the behaviour: once it is destroyed nothing runs.
/// </summary>
public static class Timer
{
	public delegate void Task();

	public static void Schedule(MonoBehaviour behaviour, float delay, Task task)
	{
		behaviour.StartCoroutine(RunAfter(delay, task));
	}

	static IEnumerator RunAfter(float delay, Task task)
	{
		yield return new WaitForSeconds(delay);
		task();
	}
}
