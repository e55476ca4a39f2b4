// Stand-in for UnityEngine.MonoBehaviour, coroutines and yield instructions: coroutines, Invoke and the messages run on the frame loop of EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
		internal virtual bool KeepWaiting
		{
			get { return false; }
		}
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		internal float until = -1f;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}

		internal override bool KeepWaiting
		{
			get { return Time.time < until; }
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>
	/// A WaitForFixedUpdate does not wait in this stub: Step treats it as finished and runs the
	/// routine on at once, while Unity resumes it after the next FixedUpdate.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		bool done;
		float doneProgress;
		public int priority;
		/// <summary>
		/// This flag is never read, so a requested level loads at the end of the frame even when it
		/// is false, while Unity holds the load until it is set to true.
		/// </summary>
		public bool allowSceneActivation = true;

		public bool isDone
		{
			get { return done; }
		}

		public float progress
		{
			get { return done ? 1f : doneProgress; }
		}

		protected internal void SetDone()
		{
			done = true;
		}

		protected internal void SetProgress(float value)
		{
			doneProgress = value;
		}

		internal override bool KeepWaiting
		{
			get { return !done; }
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingFor;
		internal int yieldFrame;
		internal bool done;
		internal readonly IEnumerator routine;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
			stack.Push(routine);
		}

		internal override bool KeepWaiting
		{
			get { return !done; }
		}

		// Runs the routine until it yields something to wait for; done when it has finished.
		internal void Step(bool endOfFrame)
		{
			if (done)
			{
				return;
			}
			if (waitingFor != null)
			{
				if (waitingFor is WaitForEndOfFrame)
				{
					if (!endOfFrame)
					{
						return;
					}
				}
				else if (endOfFrame || yieldFrame == Time.frameCount || (waitingFor is YieldInstruction yi && yi.KeepWaiting))
				{
					return;
				}
				waitingFor = null;
			}
			else if (endOfFrame)
			{
				return;
			}
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					done = true;
					return;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				if (current is WaitForSeconds ws)
				{
					ws.until = Time.time + ws.seconds;
				}
				else if (current is YieldInstruction y && !(current is WaitForEndOfFrame) && !y.KeepWaiting)
				{
					continue;
				}
				waitingFor = current ?? NextFrame;
				yieldFrame = Time.frameCount;
				return;
			}
			done = true;
		}

		static readonly object NextFrame = new object();
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Invocation> invocations = new List<Invocation>();
		internal bool awoken;
		internal bool started;
		public bool useGUILayout = true;

		internal sealed class Invocation
		{
			public string method;
			public float time;
			public float repeat;
			public int order;
		}

		static int invoked;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		Coroutine StartCoroutine(IEnumerator routine, string name)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			Coroutine c = new Coroutine(this, routine, name);
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				c.done = true;
				return c;
			}
			coroutines.Add(c);
			c.Step(false);
			return c;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messenger.FindMethod(GetType(), methodName, value);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			// as in Unity, a method by name that is no coroutine is just called
			object result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return result is IEnumerator routine ? StartCoroutine(routine, methodName) : null;
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine)
		{
			return StartCoroutine(routine);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines.Where(c => c.methodName == methodName))
			{
				c.done = true;
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in coroutines.Where(c => c.routine == routine))
			{
				c.done = true;
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				routine.done = true;
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines)
			{
				c.done = true;
			}
			coroutines.Clear();
		}

		public void Invoke(string methodName, float time)
		{
			invocations.Add(new Invocation { method = methodName, time = Time.time + time, repeat = -1f, order = ++invoked });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			invocations.Add(new Invocation { method = methodName, time = Time.time + time, repeat = repeatRate, order = ++invoked });
		}

		public void CancelInvoke()
		{
			invocations.Clear();
		}

		public void CancelInvoke(string methodName)
		{
			invocations.RemoveAll(i => i.method == methodName);
		}

		public bool IsInvoking()
		{
			return invocations.Count > 0;
		}

		public bool IsInvoking(string methodName)
		{
			return invocations.Any(i => i.method == methodName);
		}

		internal void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (destroyed || !gameObject.activeInHierarchy)
				{
					return;
				}
				c.Step(endOfFrame);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// The invocations due run one by one in the order they fell due, those due at once in the order they were made, as
		// Unity's do; one made due by another runs in the same pass.
		internal static void RunInvocations(List<MonoBehaviour> behaviours)
		{
			HashSet<Invocation> ran = new HashSet<Invocation>();
			while (true)
			{
				(MonoBehaviour mb, Invocation i) = behaviours.Where(b => !b.destroyed).SelectMany(b => b.invocations.Where(i => i.time <= Time.time && !ran.Contains(i)).Select(i => (b, i)))
					.OrderBy(d => d.i.time).ThenBy(d => d.i.order).FirstOrDefault();
				if (mb == null)
				{
					return;
				}
				ran.Add(i);
				if (i.repeat > 0f)
				{
					i.time += i.repeat;
				}
				else
				{
					mb.invocations.Remove(i);
				}
				Messenger.Send(mb, i.method, null);
			}
		}
	}
}
