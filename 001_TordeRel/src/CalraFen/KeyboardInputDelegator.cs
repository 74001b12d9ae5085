using System.Collections.Generic;

namespace CalraFen
{
	// Delivers keyboard input to the registered keyboard handlers. Every named key is sent as an
	// axis value each frame it is non-zero and once more when it returns to zero, and as a button:
	// Pressed on the frame it goes down, Stay while held, Released on the frame it comes up.
	public class KeyboardInputDelegator : InputDelegateManager<IKeyboardInputHandler>
	{
		public override DelegateManagerType managerType
		{
			get { return DelegateManagerType.Keyboard; }
		}

		public override string providerName
		{
			get { return "KeyboardInputManager on " + gameObject.name; }
		}

		internal void Deliver(KeyboardAndMouseInputState lastState, KeyboardAndMouseInputState currentState)
		{
			var handlers = GetInputHandlers();
			foreach (KeyValuePair<string, float> key in currentState.Keyboard)
			{
				float lastValue;
				lastState.Keyboard.TryGetValue(key.Key, out lastValue);
				if (key.Value == 0f && lastValue == 0f)
				{
					continue;
				}

				var state = key.Value == 0f ? ButtonPressState.Released : (lastValue == 0f ? ButtonPressState.Pressed : ButtonPressState.Stay);
				for (int i = 0; i < handlers.Length; i++)
				{
					if (IsRegistered(handlers[i]))
					{
						handlers[i].OnKeyboardAxisInputAsAxis(key.Key, key.Value);
					}
					if (IsRegistered(handlers[i]))
					{
						handlers[i].OnKeyboardAxisInputAsButton(key.Key, state);
					}
				}
			}
		}
	}
}
