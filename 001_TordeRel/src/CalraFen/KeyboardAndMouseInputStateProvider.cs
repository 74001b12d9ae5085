using System.Collections.Generic;
using TordeRel;
using UnityEngine;

namespace CalraFen
{
	// Keyboard and mouse as seen in one frame. The keyboard is read as the engine's named input
	// axes and buttons, keyed by name.
	public class KeyboardAndMouseInputState
	{
		public Dictionary<string, float> Keyboard = new Dictionary<string, float>();
		public MouseState Mouse;

		public struct MouseState
		{
			public Vector2 Position;
			public bool Left, Right, Middle;
			public float Wheel;
		}
	}

	// Polls keyboard and mouse through the engine's input each frame and hands the change from the
	// last frame to the keyboard and mouse delegators.
	public class KeyboardAndMouseInputStateProvider : SingletonInitializationBehaviour<KeyboardAndMouseInputStateProvider>
	{
		// Names of the engine input axes and buttons read as keyboard input.
		public string[] keyboardAxes = { "Horizontal", "Vertical", "SecHorizontal", "SecVertical", "Submit", "Cancel", "Undo", "AutoStrutting", "SwapMaterial", "PauseDrive" };

		private KeyboardAndMouseInputState currentState = new KeyboardAndMouseInputState();
		private KeyboardAndMouseInputState lastState = new KeyboardAndMouseInputState();

		// Keyboard and mouse are one device, so every player index reads the same state.
		public KeyboardAndMouseInputState GetCurrentState(PlayerIndex playerIndex)
		{
			return currentState;
		}

		// True when the mouse moved, scrolled or had a button down in the last polled frame.
		public bool MouseChanged()
		{
			var now = currentState.Mouse;
			var before = lastState.Mouse;
			return now.Position != before.Position || now.Wheel != 0f
				|| now.Left || now.Right || now.Middle || before.Left || before.Right || before.Middle;
		}

		private void Update()
		{
			var state = lastState;
			lastState = currentState;
			currentState = state;

			for (int i = 0; i < keyboardAxes.Length; i++)
			{
				string axis = keyboardAxes[i];
				float value = Input.GetAxisRaw(axis);
				if (value == 0f && Input.GetButton(axis))
				{
					value = 1f;
				}
				state.Keyboard[axis] = value;
			}

			state.Mouse.Position = Input.mousePosition;
			state.Mouse.Left = Input.GetMouseButton(0);
			state.Mouse.Right = Input.GetMouseButton(1);
			state.Mouse.Middle = Input.GetMouseButton(2);
			state.Mouse.Wheel = Input.mouseScrollDelta.y;

			var keyboard = InputDelegateManager<IKeyboardInputHandler>.instance as KeyboardInputDelegator;
			if (keyboard != null && keyboard.isActiveAndEnabled)
			{
				keyboard.Deliver(lastState, currentState);
			}

			var mouse = InputDelegateManager<IMouseInputHandler>.instance as MouseInputDelegator;
			if (mouse != null && mouse.isActiveAndEnabled)
			{
				mouse.Deliver(lastState, currentState);
			}
		}
	}
}
