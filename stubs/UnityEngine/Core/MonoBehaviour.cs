// Stand-in for the engine's MonoBehaviour: coroutines, Invoke and the yield instructions, run by Host's frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs each coroutine as a stack of enumerators: a yielded enumerator is pushed and run in
	/// place, a finished one is popped, and any other yielded value is kept in waitingOn. Ready
	/// checks waitingOn against the frame phase that Host passes to Step before the routine moves
	/// on. StartCoroutine takes the first step at once. Host's frames then step the coroutines and
	/// run the due Invoke calls of each MonoBehaviour, dropping those that end or are stopped.
	/// </summary>
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float resumeAt;
		internal int yieldFrame;
		internal bool done;

		internal Coroutine(IEnumerator routine, string methodName)
		{
			this.methodName = methodName;
			stack.Push(routine);
		}
		internal bool Holds(IEnumerator e) { return stack.Contains(e); }

		// Runs the routine until it yields something to wait for; 'phase' says which point of the frame this is.
		internal void Step(Host.Phase phase)
		{
			if (done) return;
			if (!Ready(phase)) return;
			waitingOn = null;
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); done = true; return; }
				if (done) return;
				if (!more) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				waitingOn = y ?? Host.NextFrame;
				yieldFrame = Time.frameCount;
				if (y is Coroutine c && c.done) { waitingOn = null; continue; }
				return;
			}
			done = true;
		}

		bool Ready(Host.Phase phase)
		{
			switch (waitingOn)
			{
				case null: return true;
				case WaitForSeconds _: return phase == Host.Phase.Update && Time.time >= resumeAt && Time.frameCount > yieldFrame;
				case WaitForEndOfFrame _: return phase == Host.Phase.EndOfFrame;
				case WaitForFixedUpdate _: return phase == Host.Phase.Fixed;
				case Coroutine c: return c.done && phase == Host.Phase.Update;
				case WWW www: return www.isDone && phase == Host.Phase.Update;
				case AsyncOperation op: return op.isDone && phase == Host.Phase.Update;
				default: return phase == Host.Phase.Update && Time.frameCount > yieldFrame;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal List<Coroutine> coroutines = new List<Coroutine>();
		internal List<(string method, float at, float repeat)> invokes = new List<(string, float, float)>();

		internal override void ResetClone()
		{
			base.ResetClone();
			coroutines = new List<Coroutine>();
			invokes = new List<(string, float, float)>();
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName).FirstOrDefault();
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
			return Begin((IEnumerator)m.Invoke(this, args), methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(routine, methodName);
			coroutines.Add(c);
			c.Step(Host.Phase.Update);
			if (c.done) coroutines.Remove(c);
			return c;
		}

		public void StopCoroutine(IEnumerator routine) { Stop(c => c.Holds(routine)); }
		public void StopCoroutine(string methodName) { Stop(c => c.methodName == methodName); }
		public void StopCoroutine(Coroutine routine) { Stop(c => c == routine); }
		public void StopAllCoroutines() { Stop(c => true); }
		void Stop(Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(which).ToArray()) { c.done = true; coroutines.Remove(c); }
		}

		internal void StepCoroutines(Host.Phase phase)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (destroyed) return;
				c.Step(phase);
				if (c.done) coroutines.Remove(c);
			}
		}

		public void Invoke(string methodName, float time) { invokes.Add((methodName, Time.time + time, -1f)); }
		public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }

		internal void RunInvokes()
		{
			foreach (var inv in invokes.ToArray())
			{
				if (destroyed || !invokes.Contains(inv) || Time.time < inv.at) continue;
				invokes.Remove(inv);
				if (inv.repeat >= 0f) invokes.Add((inv.method, inv.at + Math.Max(inv.repeat, 0.0001f), inv.repeat));
				MethodInfo m = Messages.Find(GetType(), inv.method).FirstOrDefault(x => x.GetParameters().Length == 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + inv.method + " couldn't be called.");
				else Messages.Call(this, m, null);
			}
		}

		public static void print(object message) { Debug.Log(message); }
	}
}
