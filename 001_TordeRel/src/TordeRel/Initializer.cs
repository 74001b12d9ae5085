/*
 * Runs each IInitializingBehaviour's AwakeEx coroutine and then marks it Done and enabled, or
 * Error if the coroutine ends any other way. A nesting lock count defers work: while it is above
 * zero, new initializations and GameObject activations go into static pending lists. The last
 * Unlock flushes those lists. NotifyEnabled creates a persistent Initializer object on first use
 * and routes each enable event by the behaviour's state. Lock returns a disposable that calls
 * Unlock, so every Lock needs exactly one matching Unlock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel.Coroutines.CustomCoroutines;
using UnityEngine;

namespace TordeRel
{
	public class Initializer : MonoBehaviour
	{
		private static Initializer instance;
		private static bool hasInstance = false;
		/// <summary>
		/// Nesting depth of Lock calls; above zero, initializations and activations are queued
		/// instead of run.
		/// </summary>
		private static int lockCount = 0;

		/// <summary>
		/// Pool of cleared lists that Unlock swaps in for the pending lists, so a swap allocates
		/// only when the pool is empty.
		/// </summary>
		private static Stack<List<GameObject>> activateAfterUnlockBuffer = new Stack<List<GameObject>>(128);
		private static List<GameObject> activateAfterUnlock = new List<GameObject>(10);

		private static Stack<List<IInitializingBehaviour>> initializeAfterUnlockBuffer = new Stack<List<IInitializingBehaviour>>(128);
		private static List<IInitializingBehaviour> initializeAfterUnlock = new List<IInitializingBehaviour>(10);

		public static Initializer Instance
		{
			get
			{
				return instance;
			}
		}

		public static bool IsInitializing
		{
			get
			{
				return lockCount > 0;
			}
		}

		/// <summary>
		/// Only a behaviour in None state is started. It is set to Yielding and disabled first, so
		/// it stays off until FinishInitialize enables it. forceStartWhenLock lets a behaviour
		/// already queued under a lock start now instead of at unlock.
		/// </summary>
		public static void StartInitialization(IInitializingBehaviour initializingBehaviour, bool forceStartWhenLock = false)
		{
			if(initializingBehaviour == null)
			{
				return;
			}

			if(initializingBehaviour.State == YieldState.None)
			{
				initializingBehaviour.SetState(YieldState.Yielding, true);
				initializingBehaviour.IsEnabled = false;

				if(lockCount <= 0)
				{
					_Initialize(initializingBehaviour);
				}
				else
				{
					initializeAfterUnlock.Add(initializingBehaviour);
				}
			}
			else if(forceStartWhenLock && initializingBehaviour.State == YieldState.Yielding && initializeAfterUnlock.Contains(initializingBehaviour))
			{
				initializeAfterUnlock.Remove(initializingBehaviour);
				_Initialize(initializingBehaviour);
			}
		}

		private void OnDestroy()
		{
            if(instance == this)
            {
    			instance = null;
    			hasInstance = false;
			}
		}

		// ######
		//  Enable
		// ######

		public static void NotifyEnabled(IInitializingBehaviour initializingBehaviour)
		{
			// The created instance is passed to every coroutine start in _Initialize, and
			// DontDestroyOnLoad keeps it across scene loads.
			if(!hasInstance)
			{
				var initializerGo = new GameObject(GameObjectHelper.GetInstanceName("Initializer"));
				instance = initializerGo.AddComponent<Initializer>();
				hasInstance = true;
				DontDestroyOnLoad(initializerGo);
			}

			switch(initializingBehaviour.State)
			{
				case YieldState.None:
				{
					//Not initialized yet.
					StartInitialization(initializingBehaviour);
					break;
				}
				case YieldState.Yielding:
				{
					//Initialization is already running. Happens during lock.
					//Don't enable yet
					initializingBehaviour.IsEnabled = false;
					break;
				}
				case YieldState.Done:
				{
					//Having a initialization state of "Done" means the behaviour is already initialized.
					if(!initializingBehaviour.IsEnabledInHierarchy)
					{
					    initializingBehaviour.OnEnableEx();
					}

					break;
				}
				default:
				{
					//Should never happen.
					initializingBehaviour.IsEnabled = false;
					break;
				}
			}
		}

		// ######
		//  Disable
		// ######

		public static void NotifyDisabled(IInitializingBehaviour initializingBehaviour)
		{
			if(initializingBehaviour.IsEnabledInHierarchy)
			{
				initializingBehaviour.OnDisableEx();
			}
		}

		// ######
		//  Lock
		// ######

		public static UnlockOnDispose Lock()
		{
			lockCount++;
			return new UnlockOnDispose();
		}

		/// <summary>
		/// An unbalanced call resets the count to zero before throwing.
		/// </summary>
		public static void Unlock()
		{
			lockCount--;
			if(lockCount < 0)
			{
				lockCount = 0;
				throw new InvalidOperationException("Tried to unlock initialization, but it wasn't locked.");
			}
			else if(lockCount == 0)
			{
				// The pending lists are swapped for fresh ones before processing, so anything
				// queued during the flush (for example after a new Lock) lands in a new list
				// rather than the one being iterated.
				var initializeAfterUnlockTemp = initializeAfterUnlock;
				if(initializeAfterUnlockBuffer.Count > 0)
				{
					initializeAfterUnlock = initializeAfterUnlockBuffer.Pop();
				}
				else
				{
					initializeAfterUnlock = new List<IInitializingBehaviour>(10);
				}

				var activateAfterUnlockTemp = activateAfterUnlock;
				if(activateAfterUnlockBuffer.Count > 0)
				{
					activateAfterUnlock = activateAfterUnlockBuffer.Pop();
				}
				else
				{
					activateAfterUnlock = new List<GameObject>(10);
				}

				// All queued behaviours start initializing before any queued GameObject is
				// activated.
				for(int i = 0; i < initializeAfterUnlockTemp.Count; i++)
				{
					_Initialize(initializeAfterUnlockTemp[i]);
				}

				initializeAfterUnlockTemp.Clear();
				initializeAfterUnlockBuffer.Push(initializeAfterUnlockTemp);

				for(int i = 0; i < activateAfterUnlockTemp.Count; i++)
				{
					var go = activateAfterUnlockTemp[i];
					// Unity's null check skips GameObjects destroyed while they waited.
					if(go != null)
					{
						go.SetActive(true);
					}
				}

				activateAfterUnlockTemp.Clear();
				activateAfterUnlockBuffer.Push(activateAfterUnlockTemp);
			}
		}

		/// <summary>
		/// While locked, the object is queued even if already active. When unlocked, it is
		/// activated only if it is inactive itself.
		/// </summary>
		public static void ActivateOnUnlock(GameObject gameObject)
		{
			if(lockCount > 0)
			{
				activateAfterUnlock.Add(gameObject);
			}
			else if(!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
		}

		// ######
		//  INTERN
		// ######

		private static void _Initialize(IInitializingBehaviour initializingBehaviour)
		{
			// The behaviour is passed as the owning MonoBehaviour, and FinishInitialize casts
			// coroutine.Behaviour back to IInitializingBehaviour.
			initializingBehaviour.CoroutineAwakeEx = CoroutineEx.Start(
				initializingBehaviour as MonoBehaviour,
				initializingBehaviour.AwakeEx(),
				instance);

			initializingBehaviour.CoroutineAwakeEx.WhenFinished(delegate_FinishInitialize);
		}

		/// <summary>
		/// Cached so that each WhenFinished registration reuses one delegate instead of creating a
		/// new one.
		/// </summary>
		private static readonly Action<CoroutineEx> delegate_FinishInitialize = FinishInitialize;
		private static void FinishInitialize(CoroutineEx coroutine)
		{
			var behaviour = (IInitializingBehaviour)coroutine.Behaviour;
			behaviour.CoroutineAwakeEx = null;

            // Any end state other than Done sets Error and leaves the behaviour disabled.
            if(coroutine.State == YieldState.Done)
			{
				behaviour.SetState(YieldState.Done, false);
				behaviour.IsEnabled = true;
				// Called last, after the state is Done and the behaviour is enabled.
				behaviour.SendStateYield();
			}
			else
			{
				behaviour.SetState(YieldState.Error, true);
			}
		}
	}
}
