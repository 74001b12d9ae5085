using System.Collections.Generic;
using TordeRel;

namespace CalraFen
{
	// Base of the per-device delegate managers. Keeps the registered handlers of one handler
	// interface; the default implementation delivers to that list, ControllerInputDelegator
	// replaces it with its delegates.
	public abstract class InputDelegateManager<THandler> : InitializationBehaviour where THandler : class, IInputHandler
	{
		private static InputDelegateManager<THandler> _instance;

		private Dictionary<string, List<IInputHandler>> savedInputHandlers = new Dictionary<string, List<IInputHandler>>();

		protected List<IInputHandler> registeredInputHandlers = new List<IInputHandler>();

		// The manager awakened last; until one has awakened, the scene is searched for one.
		public static InputDelegateManager<THandler> instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<InputDelegateManager<THandler>>();
				}
				return _instance;
			}
		}

		public abstract DelegateManagerType managerType { get; }

		public abstract string providerName { get; }

		protected override void Awake()
		{
			base.Awake();
			_instance = this;
		}

		public virtual void RegisterInputHandler(THandler handler)
		{
			if (!registeredInputHandlers.Contains(handler))
			{
				registeredInputHandlers.Add(handler);
			}
		}

		public virtual void UnRegisterInputHandler(THandler handler)
		{
			registeredInputHandlers.Remove(handler);
		}

		// A new list is made, so a list saved under a key keeps its handlers.
		public virtual void ResetAllDelegates()
		{
			registeredInputHandlers = new List<IInputHandler>();
		}

		public virtual void SaveCurrentDelegateStates(string key, bool overrideValues)
		{
			if (overrideValues || !savedInputHandlers.ContainsKey(key))
			{
				savedInputHandlers[key] = registeredInputHandlers;
			}
		}

		// Brings back the list saved under the key once; an unknown key leaves no handler.
		public virtual void RestoreDelegateStates(string key)
		{
			List<IInputHandler> saved;
			registeredInputHandlers = savedInputHandlers.TryGetValue(key, out saved) ? saved : new List<IInputHandler>();
			savedInputHandlers.Remove(key);
		}

		// A copy of the registered handlers, so a handler may register or unregister while input
		// is being delivered.
		protected THandler[] GetInputHandlers()
		{
			var handlers = new THandler[registeredInputHandlers.Count];
			for (int i = 0; i < handlers.Length; i++)
			{
				handlers[i] = registeredInputHandlers[i] as THandler;
			}
			return handlers;
		}

		protected bool IsRegistered(THandler handler)
		{
			return handler != null && registeredInputHandlers.Contains(handler);
		}
	}
}
