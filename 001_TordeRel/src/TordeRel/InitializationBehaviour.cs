/*
 * The engine messages are forwarded to Initializer, and the explicit IInitializingBehaviour
 * members are what it uses to set State, hold the AwakeEx coroutine and call
 * OnEnableEx/OnDisableEx. FindService looks a dependency up through Injection first and then by a
 * search of all loaded components. Require subscribes to each new dependency, raises
 * DependencyDepth above it and returns a routine that waits for it to finish initializing. Each
 * change of state goes out through StateChanged, and the WhenFinished callbacks run once when Done
 * or Error is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel.Coroutines.CustomCoroutines;
using UnityEngine;

namespace TordeRel
{
	// Base of the framework's behaviours. The first enable runs AwakeEx as a coroutine on the Initializer
	// and keeps the behaviour disabled until it is done; then OnEnableEx/OnDisableEx/OnDestroyEx take the
	// place of the engine's messages. Services fetched with GetService are dependencies: when one raises
	// Changed, OnServiceChanged runs, and HasChanged tells which service it was.
	public abstract class InitializationBehaviour : MonoBehaviour, IInitializingBehaviour, IDependencyObject, ICustomCoroutineBehaviour
	{
		/// <summary>
		/// A shared empty routine, returned when there is nothing to wait for.
		/// </summary>
		private static readonly IEnumerable nothing = new object[0];

		private YieldState state;
		private InitializationBehaviourState flags;
		private CoroutineEx coroutineAwakeEx;
		/// <summary>
		/// One-shot callbacks, cleared before they run so that each one fires once.
		/// </summary>
		private Action<IYield> whenFinished;
		private readonly List<IDependencyObject> services = new List<IDependencyObject>();
		/// <summary>
		/// The dependency whose Changed event is being handled; it is null outside a change.
		/// </summary>
		private IDependencyObject changedService;
		/// <summary>
		/// One more than the deepest dependency registered by Require, and 0 with none: a service
		/// at depth 2 makes this at least 3.
		/// </summary>
		private int dependencyDepth;

		public event Action<IYield> StateChanged;
		public event Action<IDependencyObject> Changed;
		public event Action<ICustomCoroutineBehaviour> OnDisabled;

		public YieldState State
		{
			get
			{
				return state;
			}
		}

		public int DependencyDepth
		{
			get
			{
				return dependencyDepth;
			}
		}

		protected virtual bool isSingleton
		{
			get
			{
				return false;
			}
		}

		bool IInitializingBehaviour.IsEnabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		bool IInitializingBehaviour.IsEnabledInHierarchy
		{
			get
			{
				// Follows the OnEnableEx and OnDisableEx calls rather than the engine's enabled
				// flag.
				return (flags & InitializationBehaviourState.IsEnabledInHierarchy) != 0;
			}
		}

		CoroutineEx IInitializingBehaviour.CoroutineAwakeEx
		{
			get
			{
				return coroutineAwakeEx;
			}
			set
			{
				coroutineAwakeEx = value;
			}
		}

		void IInitializingBehaviour.SetState(YieldState newState, bool sendYield)
		{
			state = newState;
			if (sendYield)
				((IInitializingBehaviour)this).SendStateYield();
		}

		void IInitializingBehaviour.SendStateYield()
		{
			flags |= InitializationBehaviourState.SentStateChanged;
			var h = StateChanged;
			if (h != null)
				h(this);
			if (state == YieldState.Done || state == YieldState.Error)
			{
				// The list is cleared before the callbacks run so each runs once; a callback added
				// while the state is already Done runs at once in WhenFinished instead of being
				// queued.
				var actions = whenFinished;
				whenFinished = null;
				if (actions != null)
					actions(this);
			}
		}

		public void WhenFinished(Action<IYield> action)
		{
			// Once finished, the action runs immediately and is not stored.
			if (state == YieldState.Done || state == YieldState.Error)
				action(this);
			else
				whenFinished += action;
		}

		IEnumerable IInitializingBehaviour.AwakeEx()
		{
			return AwakeEx();
		}

		void IInitializingBehaviour.OnEnableEx()
		{
			flags |= InitializationBehaviourState.IsEnabledInHierarchy | InitializationBehaviourState.WasEnabled;
			OnEnableEx();
			// Everything counts as changed on enable, so the behaviour catches up with its services.
			flags |= InitializationBehaviourState.IsChangeOverride;
			// The finally block drops the override even if OnServiceChanged throws; without it,
			// every later HasChanged would answer true.
			try
			{
				OnServiceChanged();
			}
			finally
			{
				flags &= ~InitializationBehaviourState.IsChangeOverride;
			}
		}

		void IInitializingBehaviour.OnDisableEx()
		{
			flags &= ~InitializationBehaviourState.IsEnabledInHierarchy;
			OnDisableEx();
		}

		// ######
		//  Engine messages
		// ######

		protected virtual void Awake()
		{
			// Registered in Awake, before this object's OnEnable, and removed again in OnDestroy.
			if (isSingleton)
				Injection.AddSingleton(this);
		}

		protected void OnEnable()
		{
			Initializer.NotifyEnabled(this);
		}

		protected void OnDisable()
		{
			Initializer.NotifyDisabled(this);
			var h = OnDisabled;
			if (h != null)
				h(this);
		}

		protected void OnDestroy()
		{
			// Stops an AwakeEx that is still running and unsubscribes from every service, so a
			// destroyed behaviour gets no more change calls.
			if (coroutineAwakeEx != null)
				coroutineAwakeEx.Stop();
			for (int i = 0; i < services.Count; i++)
				services[i].Changed -= OnDependencyChanged;
			services.Clear();
			if (isSingleton)
				Injection.RemoveSingleton(this);
			OnDestroyEx();
		}

		// ######
		//  Overridables
		// ######

		protected virtual IEnumerable AwakeEx()
		{
			return nothing;
		}

		protected virtual void OnEnableEx()
		{
		}

		protected virtual void OnDisableEx()
		{
		}

		protected virtual void OnDestroyEx()
		{
		}

		protected virtual void OnServiceChanged()
		{
		}

		// ######
		//  Changes
		// ######

		public void SetChanged()
		{
			var h = Changed;
			if (h != null)
				h(this);
		}

		protected bool HasChanged(params IDependencyObject[] dependencies)
		{
			// During the catch-up after enable, every check answers true.
			if ((flags & InitializationBehaviourState.IsChangeOverride) != 0)
				return true;
			for (int i = 0; i < dependencies.Length; i++)
			{
				// Compared by reference, so only the instance that raised Changed matches; null
				// entries are skipped.
				if (dependencies[i] != null && object.ReferenceEquals(dependencies[i], changedService))
					return true;
			}
			return false;
		}

		protected bool IsChanging(IDependencyObject dependency)
		{
			var binding = dependency as IBinding;
			// A binding that reports IsChanging also counts, even when it did not raise the
			// current change.
			return HasChanged(dependency) || (binding != null && binding.IsChanging);
		}

		private void OnDependencyChanged(IDependencyObject dependency)
		{
			// A disabled behaviour catches up on its next enable.
			if ((flags & InitializationBehaviourState.IsEnabledInHierarchy) == 0 || this == null)
				return;
			// The previous value is restored afterwards, so a change raised from inside
			// OnServiceChanged nests without losing the outer one.
			var previous = changedService;
			changedService = dependency;
			try
			{
				OnServiceChanged();
			}
			catch (Exception e)
			{
				// The exception is logged here instead of propagating into the service's Changed
				// invocation, where it would stop that service's remaining handlers from running.
				Debug.LogException(e, this);
			}
			finally
			{
				changedService = previous;
			}
		}

		// ######
		//  Services
		// ######

		// A ref that already holds a live service keeps it unless forceFetch is set. The lookup runs at
		// once; the returned routine waits until the service is initialized and fails if none was found.
		// searchForAll also searches every loaded object when the providers find nothing.
		public IEnumerable GetService<T>(ref T service, string name = null, bool forceFetch = false, bool searchForAll = true, bool synchron = false)
		{
			// IsMissing also treats a destroyed engine object as missing, so a stale reference is
			// fetched again.
			if (forceFetch || IsMissing(service))
				service = (T)FindService(typeof(T), name, searchForAll);
			return Require(service, typeof(T), name, synchron, false);
		}

		public IEnumerable GetService<T>(out T service, string name = null)
		{
			service = (T)FindService(typeof(T), name, true);
			return Require(service, typeof(T), name, false, false);
		}

		/// <summary>
		/// Optional: when no service is found, the routine is empty instead of throwing.
		/// </summary>
		public IEnumerable TryGetService<T>(ref T service, string name = null)
		{
			if (IsMissing(service))
				service = (T)FindService(typeof(T), name, true);
			return Require(service, typeof(T), name, false, true);
		}

		public IEnumerable TryGetService<T>(out T service)
		{
			service = (T)FindService(typeof(T), null, true);
			return Require(service, typeof(T), null, false, true);
		}

		// Waits until a service of type T exists.
		public IEnumerable WaitForService<T>(string name = null)
		{
			// Polls again after each yield; it neither registers the service as a dependency nor
			// waits for its initialization.
			while (FindService(typeof(T), name, true) == null)
				yield return null;
		}

		// Waits until a service of type T exists, is initialized and enabled.
		public IEnumerable WaitForServiceAlive<T>(string name = null)
		{
			while (true)
			{
				var service = FindService(typeof(T), name, true);
				var behaviour = service as Behaviour;
				var initializing = service as IInitializingBehaviour;
				if (service != null && (initializing == null || initializing.State == YieldState.Done) && (behaviour == null || behaviour.isActiveAndEnabled))
					yield break;
				// A service that is still queued is started now, so the wait does not stall behind
				// the queue.
				if (initializing != null)
					StartQueuedInitialization(initializing);
				yield return null;
			}
		}

		public IEnumerable WaitForServiceSync<T>(string name = null)
		{
			object service;
			while ((service = FindService(typeof(T), name, true)) == null)
				yield return null;
			// A service that is not ISync passes null, which ends the wait at once.
			yield return WaitForServiceSync(service as ISync);
		}

		// Waits until the sync behaviour has finished syncing, Done or Error. One still queued by a lock
		// is initialized at once, so waiting under a lock does not block.
		public static IEnumerable WaitForServiceSync(ISync sync)
		{
			if (sync == null)
				yield break;
			var initializing = sync as IInitializingBehaviour;
			if (initializing != null)
				StartQueuedInitialization(initializing);
			while (sync.SyncState != SyncState.Done && sync.SyncState != SyncState.Error)
			{
				// Stops waiting if the behaviour is destroyed before it finishes syncing.
				if (IsMissing(sync))
					yield break;
				yield return null;
			}
		}

		public static IEnumerable WaitAll(params IEnumerable[] routines)
		{
			for (int i = 0; i < routines.Length; i++)
			{
				// Null entries are skipped; the others are yielded in the order given.
				if (routines[i] != null)
					yield return routines[i];
			}
		}

		public CoroutineEx StartCoroutine(IEnumerable routine)
		{
			return CoroutineEx.Start(this, routine, this);
		}

		public void StartCoroutine(IEnumerable routine, out CoroutineEx coroutine)
		{
			coroutine = CoroutineEx.Start(this, routine, this);
		}

		private object FindService(Type type, string name, bool searchForAll)
		{
			var service = Injection.Get(this, type, name);
			if (service != null || !searchForAll)
				return service;
			// Scans the active loaded components and takes the first of the requested type whose
			// name Injection.HasName accepts.
			var components = FindObjectsOfType<Component>();
			for (int i = 0; i < components.Length; i++)
			{
				if (type.IsInstanceOfType(components[i]) && Injection.HasName(components[i], name))
					return components[i];
			}
			return null;
		}

		private IEnumerable Require(object service, Type type, string name, bool synchron, bool optional)
		{
			// When synchron is set, a missing required service also gives an empty routine, not
			// one that throws.
			if (IsMissing(service))
				return optional || synchron ? nothing : Missing(type, name);
			var dependency = service as IDependencyObject;
			// Self-references and duplicates are skipped, so each service is subscribed once and
			// this behaviour never counts toward its own depth.
			if (dependency != null && !object.ReferenceEquals(dependency, this) && !services.Contains(dependency))
			{
				services.Add(dependency);
				dependency.Changed += OnDependencyChanged;
				dependencyDepth = Mathf.Max(dependencyDepth, dependency.DependencyDepth + 1);
			}
			var initializing = service as IInitializingBehaviour;
			// Synchronous fetches, and services that are not initializing behaviours, need no
			// wait.
			if (synchron || initializing == null || object.ReferenceEquals(initializing, this))
				return nothing;
			return WaitForInitialized(initializing);
		}

		/// <summary>
		/// Because this is an iterator, it throws only when the routine is first advanced, not when
		/// Require returns it.
		/// </summary>
		private IEnumerable Missing(Type type, string name)
		{
			throw new InvalidOperationException(this.name + " found no service " + type.Name + (string.IsNullOrEmpty(name) ? string.Empty : " named " + name));
			yield break;
		}

		private static IEnumerable WaitForInitialized(IInitializingBehaviour service)
		{
			StartQueuedInitialization(service);
			// Waits for Done; a service that reaches Error makes the waiting routine throw.
			while (service.State != YieldState.Done)
			{
				if (service.State == YieldState.Error)
					throw new InvalidOperationException("Service " + service + " failed to initialize");
				yield return null;
			}
		}

		private static void StartQueuedInitialization(IInitializingBehaviour service)
		{
			// Only a behaviour still in Yielding is started; one that is already running or
			// finished is left alone.
			if (service.State == YieldState.Yielding)
				Initializer.StartInitialization(service, true);
		}

		private static bool IsMissing(object service)
		{
			var unityObject = service as UnityEngine.Object;
			// The ReferenceEquals check tells a real null apart from a destroyed engine object,
			// which compares equal to null through the engine's == operator.
			return service == null || (!object.ReferenceEquals(unityObject, null) && unityObject == null);
		}
	}
}
