using System;

namespace TordeRel.CheatGui
{
	// A field or property the cheat window lists with its value; showSetter lets the window change a bool.
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class CheatGuiDisplayableAttribute : Attribute
	{
		public bool showGetter;
		public bool showSetter;

		public CheatGuiDisplayableAttribute(bool showGetter = true, bool showSetter = false)
		{
			this.showGetter = showGetter;
			this.showSetter = showSetter;
		}
	}

	// A parameterless method the cheat window offers as a button.
	[AttributeUsage(AttributeTargets.Method)]
	public class CheatGuiInvokableAttribute : Attribute
	{
		public CheatGuiInvokableAttribute(bool showInGui = true, bool invokeOnClick = true)
		{
		}
	}

	// A method that draws its own part of the cheat window: Cursor M(Cursor) or Cursor M(Cursor, bool isRenderPass).
	[AttributeUsage(AttributeTargets.Method)]
	public class CheatGuiCustomContentAttribute : Attribute
	{
	}
}
