using UnityEngine;

namespace CalraFen
{
	/// <summary>
	/// Has three states, where ButtonPressStateSimple has two, so handlers taking this type must
	/// also handle Stay. Pressed comes on the frame the button goes down, Stay on every further
	/// frame it is held, Released on the frame it comes up.
	/// </summary>
	public enum ButtonPressState
	{
		Pressed,
		Stay,
		Released
	}

	public enum ButtonPressStateSimple
	{
		Pressed,
		Released
	}

	/// <summary>
	/// Declared in clockwise order from LEFT, with values 0 to 3. Reordering changes the numbers.
	/// </summary>
	public enum DPadDirection
	{
		LEFT,
		UP,
		RIGHT,
		DOWN
	}

	/// <summary>
	/// Every callback carries gamepadId, so one handler can serve several pads. Axes arrive as
	/// Vector2 and triggers as a single float.
	/// </summary>
	public interface IControllerInputHandler : IInputHandler
	{
		void OnPrimaryAxis(int gamepadId, Vector2 value);
		void OnSecondaryAxis(int gamepadId, Vector2 value);
		void OnDPadAxis(int gamepadId, Vector2 value);
		void OnDPadButton(int gamepadId, DPadDirection direction, ButtonPressState state);
		void OnLeftTrigger(int gamepadId, float value);
		void OnRightTrigger(int gamepadId, float value);
		void OnStartButton(int gamepadId, ButtonPressState state);
		void OnSelectButton(int gamepadId, ButtonPressState state);
		void OnButton1(int gamepadId, ButtonPressState state);
		void OnButton2(int gamepadId, ButtonPressState state);
		void OnButton3(int gamepadId, ButtonPressState state);
		void OnButton4(int gamepadId, ButtonPressState state);
		void OnPrimaryAxisButton(int gamepadId, ButtonPressState state);
		void OnSecondaryAxisButton(int gamepadId, ButtonPressState state);
		void OnLeftBumper(int gamepadId, ButtonPressState state);
		void OnRightBumper(int gamepadId, ButtonPressState state);
	}

	public interface IKeyboardInputHandler : IInputHandler
	{
		/// <summary>
		/// The same key can reach a handler either as a float axis value or as a button state.
		/// </summary>
		void OnKeyboardAxisInputAsAxis(string key, float value);
		void OnKeyboardAxisInputAsButton(string key, ButtonPressState state);
	}

	public interface IMouseInputHandler : IInputHandler
	{
		void OnMouseMove(float x, float y);
		void OnMouseLeftInput(ButtonPressState state);
		void OnMouseRightInput(ButtonPressState state);
		void OnMouseMiddleInput(ButtonPressState state);
		void OnMouseWheelInput(float delta);
	}

	/// <summary>
	/// Left, Right and Middle take the values 0, 1 and 2 in declaration order.
	/// </summary>
	public enum MouseButtons
	{
		Left,
		Right,
		Middle
	}

	/// <summary>
	/// Any is zero and One to Four follow, so (int)PlayerIndex.Two == 2 and Any is the default.
	/// </summary>
	public enum PlayerIndex
	{
		Any,
		One,
		Two,
		Three,
		Four
	}
}
