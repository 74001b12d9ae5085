/*
 * Treats an initializing behaviour's yield completion as its initialization: callbacks run on
 * finish, and a null behaviour counts as uninitialized.
 */
using System;
using TordeRel.Coroutines.CustomCoroutines;

namespace TordeRel
{
	public static class IInitializingBehaviourExtensions
	{
		public static void WhenInitialized(this IInitializingBehaviour behaviour, Action<IYield> action)
		{
			behaviour.WhenFinished(action);
		}

		public static bool IsInitialized(this IInitializingBehaviour behaviour)
		{
			return behaviour == null ? false : behaviour.State == YieldState.Done;
		}
	}
}
