using System;
using TordeRel;
using UnityEngine;

namespace CalraFen
{
	// Polls the first gamepad through the engine's input each frame, stores its state in
	// ControllerInputDelegator and fires the delegator's events: a button sends Pressed on the frame
	// it goes down, Stay on every further frame it is held and Released on the frame it comes up; an
	// axis is sent every frame it is off centre and once more when it returns to centre.
	public class ControllerInputHandling : SingletonInitializationBehaviour<ControllerInputHandling>
	{
		private const int gamepadId = 0;

		public string primaryAxisX = "LeftStickX";
		public string primaryAxisY = "LeftStickY";
		public string secondaryAxisX = "RightStickX";
		public string secondaryAxisY = "RightStickY";
		public string dPadAxisX = "DPadX";
		public string dPadAxisY = "DPadY";
		public string leftTriggerAxis = "LeftTrigger";
		public string rightTriggerAxis = "RightTrigger";

		// A d-pad axis beyond this value counts as its direction button held.
		public float dPadButtonThreshold = 0.5f;

		private ControllerInputState lastState;

		// There is no rumble output, so no vibration is left running to stop.
		public void resetVibration()
		{
		}

		private void Update()
		{
			var state = ReadState();
			ControllerInputDelegator.SetCurrentInputState(PlayerIndex.One, state);

			FireAxis(lastState.ThumbSticks.Left, state.ThumbSticks.Left, ControllerInputDelegator.FirePrimaryAxis);
			FireAxis(lastState.ThumbSticks.Right, state.ThumbSticks.Right, ControllerInputDelegator.FireSecondaryAxis);
			FireAxis(DPadAxis(lastState), DPadAxis(state), ControllerInputDelegator.FireDPadAxis);
			FireTrigger(lastState.Triggers.Left, state.Triggers.Left, ControllerInputDelegator.FireLeftTrigger);
			FireTrigger(lastState.Triggers.Right, state.Triggers.Right, ControllerInputDelegator.FireRightTrigger);

			FireButton(lastState.DPad.Left, state.DPad.Left, ControllerInputDelegator.FireDPadLeft);
			FireButton(lastState.DPad.Up, state.DPad.Up, ControllerInputDelegator.FireDPadUp);
			FireButton(lastState.DPad.Right, state.DPad.Right, ControllerInputDelegator.FireDPadRight);
			FireButton(lastState.DPad.Down, state.DPad.Down, ControllerInputDelegator.FireDPadDown);

			FireButton(lastState.Buttons.A, state.Buttons.A, ControllerInputDelegator.FireButton1);
			FireButton(lastState.Buttons.B, state.Buttons.B, ControllerInputDelegator.FireButton2);
			FireButton(lastState.Buttons.X, state.Buttons.X, ControllerInputDelegator.FireButton3);
			FireButton(lastState.Buttons.Y, state.Buttons.Y, ControllerInputDelegator.FireButton4);
			FireButton(lastState.Buttons.Start, state.Buttons.Start, ControllerInputDelegator.FireStartButton);
			FireButton(lastState.Buttons.Back, state.Buttons.Back, ControllerInputDelegator.FireSelectButton);
			FireButton(lastState.Buttons.LeftShoulder, state.Buttons.LeftShoulder, ControllerInputDelegator.FireLeftBumper);
			FireButton(lastState.Buttons.RightShoulder, state.Buttons.RightShoulder, ControllerInputDelegator.FireRightBumper);
			FireButton(lastState.Buttons.LeftStick, state.Buttons.LeftStick, ControllerInputDelegator.FirePrimaryAnalogPress);
			FireButton(lastState.Buttons.RightStick, state.Buttons.RightStick, ControllerInputDelegator.FireSecondaryAnalogPress);

			lastState = state;
		}

		// Buttons follow the usual gamepad layout of the engine's joystick buttons: 0 A, 1 B, 2 X,
		// 3 Y, 4 left shoulder, 5 right shoulder, 6 back, 7 start, 8 left stick, 9 right stick.
		private ControllerInputState ReadState()
		{
			var state = new ControllerInputState();
			state.Buttons.A = Input.GetKey(KeyCode.JoystickButton0);
			state.Buttons.B = Input.GetKey(KeyCode.JoystickButton1);
			state.Buttons.X = Input.GetKey(KeyCode.JoystickButton2);
			state.Buttons.Y = Input.GetKey(KeyCode.JoystickButton3);
			state.Buttons.LeftShoulder = Input.GetKey(KeyCode.JoystickButton4);
			state.Buttons.RightShoulder = Input.GetKey(KeyCode.JoystickButton5);
			state.Buttons.Back = Input.GetKey(KeyCode.JoystickButton6);
			state.Buttons.Start = Input.GetKey(KeyCode.JoystickButton7);
			state.Buttons.LeftStick = Input.GetKey(KeyCode.JoystickButton8);
			state.Buttons.RightStick = Input.GetKey(KeyCode.JoystickButton9);

			state.ThumbSticks.Left = new Vector2(Input.GetAxisRaw(primaryAxisX), Input.GetAxisRaw(primaryAxisY));
			state.ThumbSticks.Right = new Vector2(Input.GetAxisRaw(secondaryAxisX), Input.GetAxisRaw(secondaryAxisY));
			state.Triggers.Left = Input.GetAxisRaw(leftTriggerAxis);
			state.Triggers.Right = Input.GetAxisRaw(rightTriggerAxis);

			float dPadX = Input.GetAxisRaw(dPadAxisX);
			float dPadY = Input.GetAxisRaw(dPadAxisY);
			state.DPad.Left = dPadX < -dPadButtonThreshold;
			state.DPad.Right = dPadX > dPadButtonThreshold;
			state.DPad.Down = dPadY < -dPadButtonThreshold;
			state.DPad.Up = dPadY > dPadButtonThreshold;
			return state;
		}

		private static Vector2 DPadAxis(ControllerInputState state)
		{
			return new Vector2((state.DPad.Right ? 1f : 0f) - (state.DPad.Left ? 1f : 0f), (state.DPad.Up ? 1f : 0f) - (state.DPad.Down ? 1f : 0f));
		}

		private static void FireAxis(Vector2 last, Vector2 current, Action<int, Vector2> fire)
		{
			if (current != Vector2.zero || last != Vector2.zero)
			{
				fire(gamepadId, current);
			}
		}

		private static void FireTrigger(float last, float current, Action<int, float> fire)
		{
			if (current != 0f || last != 0f)
			{
				fire(gamepadId, current);
			}
		}

		private static void FireButton(bool wasDown, bool isDown, Action<int, ButtonPressState> fire)
		{
			if (isDown)
			{
				fire(gamepadId, wasDown ? ButtonPressState.Stay : ButtonPressState.Pressed);
			}
			else if (wasDown)
			{
				fire(gamepadId, ButtonPressState.Released);
			}
		}
	}
}
