namespace CalraFen
{
	// Common base of the controller, keyboard and mouse handler interfaces; InputManager routes a
	// handler to every delegate manager whose interface it implements.
	public interface IInputHandler
	{
	}

	public enum DelegateManagerType
	{
		Controller,
		Keyboard,
		Mouse
	}
}
