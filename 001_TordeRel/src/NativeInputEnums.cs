/// <summary>
/// Enums for native input: button down and up, phases of move and hover, and kinds of pen motion
/// event.
/// </summary>
public enum NativeInputButtonEvent
{
	Down,
	Up
}

public enum NativeInputEvent
{
	Undefined,
	BeginMove,
	Move,
	EndMove,
	BeginHover,
	MoveHover,
	EndHover
}

public enum SPenMotionEventType
{
	Eraser,
	Pen,
	Finger,
	ButtonUp,
	ButtonDown,
	HoverButtonUp,
	HoverButtonDown,
	Hover
}
