/*
 * Start wraps the routine and runs it through the engine's coroutine on the host, which defaults
 * to the behaviour. Run keeps a stack of enumerators: nested routines are pushed and advanced
 * until exhausted, then popped, so the outer routine resumes after them. Finish is the single end
 * point. It sets the state, clears the stack, detaches from the host's OnDisabled and notifies the
 * StateChanged and WhenFinished listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TordeRel.Coroutines.CustomCoroutines
{
	// Runs an IEnumerable routine on a host behaviour. Yielded IEnumerables, IEnumerators and IYields are
	// awaited inside the routine; other yield instructions go to the engine. An exception ends it in Error.
	public class CoroutineEx : IYield
	{
		private readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
		private readonly MonoBehaviour behaviour;
		/// <summary>
		/// ReferenceEquals tells a routine started without a behaviour apart from one whose
		/// behaviour is later destroyed, which the engine's == reports as null.
		/// </summary>
		private readonly bool hasBehaviour;
		private MonoBehaviour host;
		private Coroutine coroutine;
		private YieldState state = YieldState.Yielding;
		private Action<CoroutineEx> finished;

		public object Behaviour
		{
			get
			{
				return behaviour;
			}
		}

		public YieldState State
		{
			get
			{
				return state;
			}
		}

		public event Action<IYield> StateChanged;

		private CoroutineEx(MonoBehaviour behaviour, IEnumerable routine)
		{
			this.behaviour = behaviour;
			hasBehaviour = !object.ReferenceEquals(behaviour, null);
			routines.Push(routine.GetEnumerator());
		}

		public static CoroutineEx Start(MonoBehaviour behaviour, IEnumerable routine, MonoBehaviour host)
		{
			var coroutineEx = new CoroutineEx(behaviour, routine);
			coroutineEx.host = host != null ? host : behaviour;
			var hostEvents = coroutineEx.host as ICustomCoroutineBehaviour;
			if (hostEvents != null)
				hostEvents.OnDisabled += coroutineEx.OnHostDisabled;
			coroutineEx.coroutine = coroutineEx.host.StartCoroutine(coroutineEx.Run());
			return coroutineEx;
		}

		public void WhenFinished(Action<CoroutineEx> action)
		{
			// When called after the end, the action runs at once.
			if (state == YieldState.Yielding)
				finished += action;
			else
				action(this);
		}

		// A stopped routine ends in Error, so whoever waits for it does not wait forever.
		public void Stop()
		{
			if (state != YieldState.Yielding)
				return;
			if (coroutine != null && host != null)
				host.StopCoroutine(coroutine);
			Finish(YieldState.Error);
		}

		private void OnHostDisabled(ICustomCoroutineBehaviour hostBehaviour)
		{
			// The engine stops coroutines when their host object is deactivated, not when it is disabled.
			if (host == null || !host.gameObject.activeInHierarchy)
				Stop();
		}

		private IEnumerator Run()
		{
			while (routines.Count > 0)
			{
				// Stop may have finished the routine between frames.
				if (state != YieldState.Yielding)
					yield break;
				if (hasBehaviour && behaviour == null)
				{
					Finish(YieldState.Error);
					yield break;
				}

				var routine = routines.Peek();
				object current;
				try
				{
					if (!routine.MoveNext())
					{
						routines.Pop();
						continue;
					}
					current = routine.Current;
				}
				catch (Exception e)
				{
					Debug.LogException(e, behaviour);
					Finish(YieldState.Error);
					yield break;
				}

				// An awaited IYield is polled once a frame, and any end state, Error included,
				// resumes this routine. A yielded string is not nested although it is IEnumerable;
				// it goes to the engine with the other values.
				if (current is IYield)
				{
					var awaited = (IYield)current;
					while (awaited.State == YieldState.None || awaited.State == YieldState.Yielding)
						yield return null;
				}
				else if (current is IEnumerable && !(current is string))
					routines.Push(((IEnumerable)current).GetEnumerator());
				else if (current is IEnumerator)
					routines.Push((IEnumerator)current);
				else
					yield return current;
			}
			// A routine that was stopped keeps its Error state.
			if (state == YieldState.Yielding)
				Finish(YieldState.Done);
		}

		private void Finish(YieldState endState)
		{
			state = endState;
			routines.Clear();
			var hostEvents = host as ICustomCoroutineBehaviour;
			if (hostEvents != null)
				hostEvents.OnDisabled -= OnHostDisabled;
			var h = StateChanged;
			if (h != null)
				h(this);
			var f = finished;
			// Cleared before the call, so each action runs once even if it starts a new wait on
			// this routine.
			finished = null;
			if (f != null)
				f(this);
		}
	}
}
