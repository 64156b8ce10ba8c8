// Stand-in for the Unity engine: coroutines and yield instructions, stepped by Engine.Frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame
	{
	}

	// As in Unity, a custom instruction is an enumerator that keeps going while keepWaiting is true.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public void Reset() { }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }

		public override bool keepWaiting { get { return predicate(); } }
	}

	public sealed class Coroutine
	{
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Routine }

		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		readonly List<Coroutine> waiters = new List<Coroutine>();
		internal Wait wait;
		internal int waitFrame;
		internal double resumeTime;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		// Runs the routine until it yields something that waits.
		internal void Step()
		{
			while (!done)
			{
				var top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Engine.LogException(e);
					Finish();
					return;
				}
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0)
					{
						Finish();
						return;
					}
					continue;
				}
				var yielded = top.Current;
				if (yielded is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				if (yielded is Coroutine other)
				{
					if (other.done) continue;
					wait = Wait.Routine;
					other.waiters.Add(this);
					return;
				}
				waitFrame = Engine.frameCount;
				if (yielded is WaitForSeconds w)
				{
					wait = Wait.Seconds;
					resumeTime = Engine.time + w.seconds;
				}
				else if (yielded is WaitForEndOfFrame)
				{
					wait = Wait.EndOfFrame;
					if (Engine.endPass) waitFrame++;
				}
				else wait = Wait.NextFrame;
				return;
			}
		}

		void Finish()
		{
			done = true;
			foreach (var w in waiters.ToArray())
				if (!w.done && w.wait == Wait.Routine) w.Step();
			waiters.Clear();
		}
	}
}
