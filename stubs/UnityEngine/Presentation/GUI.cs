// Stand-in for the Unity engine's immediate-mode GUI, Gizmos and Cursor (UnityEngine): styles keep their values, nothing is drawn; drawn texts are listed in EngineHost.GuiTexts and a button reports the click EngineHost.ClickGuiButton asks for.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public FontStyle fontStyle;
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			alignment = other.alignment;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			normal.textColor = other.normal.textColor;
		}
	}

	public sealed class GUILayoutOption { }

	public class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;

		internal static string s_Click;

		public static void Box(Rect position, string text) { EngineHost.GuiTexts.Add(text); }
		public static void Label(Rect position, string text) { EngineHost.GuiTexts.Add(text); }
		public static void Label(Rect position, string text, GUIStyle style) { EngineHost.GuiTexts.Add(text); }
		public static bool Button(Rect position, string text) { return Pressed(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Pressed(text); }
		public static bool Toggle(Rect position, bool value, string text) { EngineHost.GuiTexts.Add(text); return value; }
		public static string TextField(Rect position, string text) { EngineHost.GuiTexts.Add(text); return text; }

		/// <summary>
		/// A button returns true only once, when its text equals the one the host put in s_Click,
		/// and then clears it; Unity reads mouse events instead. Toggle and TextField likewise
		/// return their input unchanged, since no user can edit them here.
		/// </summary>
		internal static bool Pressed(string text)
		{
			EngineHost.GuiTexts.Add(text);
			if (s_Click == null || s_Click != text) return false;
			s_Click = null;
			return true;
		}
	}

	public class GUILayout
	{
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
	}

	public sealed class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public class Cursor
	{
		public static bool visible = true;
	}
}
