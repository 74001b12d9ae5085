/*
 * Receives the last and current mouse snapshots from KeyboardAndMouseInputStateProvider and turns
 * their differences into calls on the registered handlers. The static helpers let other code query
 * the provider even when none exists.
 */
using TordeRel;

namespace CalraFen
{
	// Delivers mouse input to the registered mouse handlers: a move when the pointer moved, each
	// button as Pressed on the frame it goes down, Stay while held and Released on the frame it
	// comes up, and the wheel when it turned.
	public class MouseInputDelegator : InputDelegateManager<IMouseInputHandler>
	{
		/// <summary>
		/// Shared empty state used when no provider exists: pointer at zero, no button down, wheel
		/// still.
		/// </summary>
		private static readonly KeyboardAndMouseInputState noInput = new KeyboardAndMouseInputState();

		public override DelegateManagerType managerType
		{
			get { return DelegateManagerType.Mouse; }
		}

		public override string providerName
		{
			get { return "MouseInputManager on " + gameObject.name; }
		}

		public static KeyboardAndMouseInputState GetCurrentInputState(PlayerIndex playerIndex)
		{
			if (!KeyboardAndMouseInputStateProvider.DoesSingletonInstanceExist())
			{
				return noInput;
			}
			// The provider returns one shared state, whatever the player index.
			return SingletonInitializationBehaviour<KeyboardAndMouseInputStateProvider>.instance.GetCurrentState(playerIndex);
		}

		public static bool MouseChanged()
		{
			// False when no provider exists.
			return KeyboardAndMouseInputStateProvider.DoesSingletonInstanceExist()
				&& SingletonInitializationBehaviour<KeyboardAndMouseInputStateProvider>.instance.MouseChanged();
		}

		internal void Deliver(KeyboardAndMouseInputState lastState, KeyboardAndMouseInputState currentState)
		{
			var last = lastState.Mouse;
			var current = currentState.Mouse;
			// A snapshot of the handlers. IsRegistered is checked again before each call, so a
			// handler unregistered by an earlier callback in this frame receives nothing more.
			var handlers = GetInputHandlers();
			for (int i = 0; i < handlers.Length; i++)
			{
				var handler = handlers[i];
				if (IsRegistered(handler) && current.Position != last.Position)
				{
					handler.OnMouseMove(current.Position.x, current.Position.y);
				}
				// A button is reported on every frame it is down and once more on the frame it
				// comes up.
				if (IsRegistered(handler) && (current.Left || last.Left))
				{
					handler.OnMouseLeftInput(ButtonState(last.Left, current.Left));
				}
				if (IsRegistered(handler) && (current.Right || last.Right))
				{
					handler.OnMouseRightInput(ButtonState(last.Right, current.Right));
				}
				if (IsRegistered(handler) && (current.Middle || last.Middle))
				{
					handler.OnMouseMiddleInput(ButtonState(last.Middle, current.Middle));
				}
				// Only the current frame's scroll is sent; there is no event when the wheel stops.
				if (IsRegistered(handler) && current.Wheel != 0f)
				{
					handler.OnMouseWheelInput(current.Wheel);
				}
			}
		}

		/// <summary>
		/// Called only when one of the two is down: up then down gives Pressed, down then down
		/// gives Stay, and down then up gives Released.
		/// </summary>
		private static ButtonPressState ButtonState(bool wasDown, bool isDown)
		{
			if (!isDown)
			{
				return ButtonPressState.Released;
			}
			return wasDown ? ButtonPressState.Stay : ButtonPressState.Pressed;
		}
	}
}
