/*
 * Core contracts: dependency objects that raise Changed and report a depth, and bindings that
 * expose data and a typed change event. It also declares initializing behaviours driven by yield
 * states, service lookup by type and name, and enums for activation and binding events.
 */
using System;
using System.Collections;
using UnityEngine;
using TordeRel.Coroutines.CustomCoroutines;

namespace TordeRel
{
	public enum ActivationType
	{
		OnlyIfPrefabIsActive,
		AlwaysActivate,
		AlwaysDeactivate
	}

	public enum BindingEventType
	{
		Initialized,
		UpdateDataCurrent,
		ClearPrevious,
		DataIsDirty
	}

	public interface IBinding : IDependencyObject
	{
		bool IsBound { get; }
		bool IsChanging { get; }
	}

	public interface IBinding<T> : IBinding, IDependencyObject
	{
		event OnBindingDataChanged<T> DataChanged;
		T Data { get; }
	}

	public interface IDependencyObject
	{
		int DependencyDepth { get; }
		event Action<IDependencyObject> Changed;
	}

	public interface IInitializingBehaviour : IYield
	{
		void SetState(YieldState state, bool sendYield);
		void SendStateYield();
		bool IsEnabled { get; set; }
		bool IsEnabledInHierarchy { get; }
		IEnumerable AwakeEx();
		CoroutineEx CoroutineAwakeEx { get; set; }
		void OnEnableEx();
		void OnDisableEx();
		void WhenFinished(Action<IYield> action);
	}

	public interface INamedServiceProvider
	{
		object GetService(Type type, string name);
	}

	public interface IServiceName
	{
		string InjectName { get; }
	}

	public interface IServicesProvider
	{
		object GetService(Transform current, Type type, string name, Component injectionTarget, bool injectDisabled = false);
	}

	/// <summary>
	/// Flags stored in a byte. Each value is a separate bit, so states combine, e.g.
	/// IsEnabledInHierarchy | SentStateChanged = 9.
	/// </summary>
	[Flags]
	public enum InitializationBehaviourState : byte
	{
		IsEnabledInHierarchy = 1,
		WasEnabled = 2,
		IsChangeOverride = 4,
		SentStateChanged = 8
	}

	public delegate void OnBindingDataChanged<T>(T before, T after);

	/// <summary>
	/// Pairs an Action&lt;IDependencyObject&gt; callback with an active flag. Being a struct, it is
	/// copied on assignment.
	/// </summary>
	public struct StatedDependencyObject
	{
		public bool active;
		public Action<IDependencyObject> dependency;
	}
}
