using TordeRel;

namespace CalraFen
{
	// Front end of the input system: hands a handler to the controller, keyboard and mouse delegate
	// managers whose handler interface it implements.
	public class InputManager : SingletonInitializationBehaviour<InputManager>
	{
		// Mouse handlers check this before acting on mouse input.
		public bool MouseEnabled = true;

		public static void RegisterInputHandler(IInputHandler handler)
		{
			Route<IControllerInputHandler>(handler, true);
			Route<IKeyboardInputHandler>(handler, true);
			Route<IMouseInputHandler>(handler, true);
		}

		public static void UnRegisterInputHandler(IInputHandler handler)
		{
			Route<IControllerInputHandler>(handler, false);
			Route<IKeyboardInputHandler>(handler, false);
			Route<IMouseInputHandler>(handler, false);
		}

		private static void Route<THandler>(IInputHandler handler, bool register) where THandler : class, IInputHandler
		{
			var typedHandler = handler as THandler;
			var manager = InputDelegateManager<THandler>.instance;
			if (typedHandler == null || manager == null)
			{
				return;
			}

			if (register)
			{
				manager.RegisterInputHandler(typedHandler);
			}
			else
			{
				manager.UnRegisterInputHandler(typedHandler);
			}
		}
	}
}
