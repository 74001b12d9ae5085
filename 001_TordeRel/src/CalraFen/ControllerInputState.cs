using UnityEngine;

namespace CalraFen
{
	// Snapshot of one gamepad. A struct, so an unset state reads as nothing pressed.
	public struct ControllerInputState
	{
		public ButtonStates Buttons;
		public DPadStates DPad;
		public ThumbStickStates ThumbSticks;
		public TriggerStates Triggers;

		public struct ButtonStates
		{
			public bool A, B, X, Y, Start, Back, LeftShoulder, RightShoulder, LeftStick, RightStick;
		}

		public struct DPadStates
		{
			public bool Left, Up, Right, Down;
		}

		public struct ThumbStickStates
		{
			public Vector2 Left, Right;
		}

		public struct TriggerStates
		{
			public float Left, Right;
		}
	}
}
