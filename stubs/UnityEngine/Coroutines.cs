// Stand-in for the Unity engine: coroutines and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	/// <summary>Yieldable operation; subclasses (web requests) set or override isDone.</summary>
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Unity's AsyncOperation.isDone is read-only to scripts, while here subclasses may set or
		/// override it.
		/// </summary>
		public virtual bool isDone { get; protected internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame;
		internal double until;
		internal bool done;

		internal void Stop() { done = true; }

		/// <summary>Runs the routine until its next yield.</summary>
		internal void Advance()
		{
			while (!done)
			{
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Engine.Report(e); done = true; return; }
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count > 0) continue;
					done = true;
					foreach (var waiter in Engine.coroutines.ToArray()) if (waiter.wait == this && !waiter.done) waiter.Advance();
					return;
				}
				var y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
				if (y is Coroutine c && c.done) continue;
				wait = y;
				frame = Engine.Frame;
				if (y is WaitForSeconds w) until = Time.timeD + w.seconds;
				return;
			}
		}

		internal bool Ready(Engine.Phase phase)
		{
			if (wait is WaitForEndOfFrame) return phase == Engine.Phase.EndOfFrame;
			if (phase != Engine.Phase.Update || Engine.Frame <= frame) return false;
			switch (wait)
			{
				case WaitForSeconds _: return Time.timeD >= until - 1e-6;
				case Coroutine c: return c.done;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}
	}
}
