// Stand-in for the Unity engine's coroutines and yield instructions (UnityEngine): Coroutine, WaitFor*, CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal object m_Wait;
		internal int m_WaitFrame;
		internal long m_WaitPhase;
		internal double m_WaitUntil;
		internal List<Coroutine> m_Waiters;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		double m_Until = -1;

		public WaitForSecondsRealtime(float time) { waitTime = time; }

		public float waitTime { get; set; }

		public override bool keepWaiting
		{
			get
			{
				if (m_Until < 0) m_Until = Time.s_Realtime + waitTime;
				if (Time.s_Realtime < m_Until) return true;
				m_Until = -1;
				return false;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		Action<AsyncOperation> m_Completed;

		public bool isDone { get; private set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }

		public event Action<AsyncOperation> completed
		{
			add { if (isDone) value(this); else m_Completed += value; }
			remove { m_Completed -= value; }
		}

		internal void Complete()
		{
			if (isDone) return;
			progress = 1f;
			isDone = true;
			Action<AsyncOperation> handler = m_Completed;
			m_Completed = null;
			if (handler != null) handler(this);
		}
	}

	internal static class CoroutineScheduler
	{
		internal enum Phase { Update, FixedUpdate, EndOfFrame }

		static readonly List<Coroutine> s_Running = new List<Coroutine>();
		static long s_PhaseSerial;

		internal static void Reset() { s_Running.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.m_GameObject.activeInHierarchy || owner.m_Destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = owner, m_Root = routine };
			co.m_Stack.Push(routine);
			(owner.m_Coroutines ?? (owner.m_Coroutines = new List<Coroutine>())).Add(co);
			s_Running.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(Coroutine co)
		{
			if (co.m_Done) return;
			co.m_Done = true;
			co.m_Stack.Clear();
			if (co.m_Owner.m_Coroutines != null) co.m_Owner.m_Coroutines.Remove(co);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			if (owner.m_Coroutines == null || owner.m_Coroutines.Count == 0) return;
			foreach (Coroutine co in owner.m_Coroutines.ToArray()) Stop(co);
		}

		static void Finish(Coroutine co)
		{
			Stop(co);
			if (co.m_Waiters == null) return;
			List<Coroutine> waiters = co.m_Waiters;
			co.m_Waiters = null;
			foreach (Coroutine w in waiters)
				if (!w.m_Done && w.m_Wait == co) { w.m_Wait = null; Step(w); }
		}

		static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, co.m_Owner); Finish(co); return; }
				if (co.m_Done) return;
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null) { co.m_Stack.Push(nested); continue; }
				Coroutine other = y as Coroutine;
				if (other != null)
				{
					if (other.m_Done) continue;
					(other.m_Waiters ?? (other.m_Waiters = new List<Coroutine>())).Add(co);
				}
				co.m_Wait = y;
				co.m_WaitFrame = Time.frameCount;
				co.m_WaitPhase = s_PhaseSerial;
				WaitForSeconds ws = y as WaitForSeconds;
				if (ws != null) co.m_WaitUntil = Time.s_Time + ws.m_Seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, Phase phase)
		{
			object w = co.m_Wait;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame && co.m_WaitPhase < s_PhaseSerial;
			if (w is WaitForFixedUpdate) return phase == Phase.FixedUpdate && co.m_WaitPhase < s_PhaseSerial;
			if (phase != Phase.Update || w is Coroutine || co.m_WaitFrame >= Time.frameCount) return false;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return !(w is WaitForSeconds) || Time.s_Time >= co.m_WaitUntil;
		}

		internal static void Run(Phase phase)
		{
			s_PhaseSerial++;
			int count = s_Running.Count;
			for (int i = 0; i < count; i++)
			{
				Coroutine co = s_Running[i];
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed) { Stop(co); continue; }
				if (Ready(co, phase)) { co.m_Wait = null; Step(co); }
			}
			s_Running.RemoveAll(c => c.m_Done);
		}
	}
}
