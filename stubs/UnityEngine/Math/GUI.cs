// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout): nothing is drawn and no button is ever pressed.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}

	public static class GUI
	{
		public static bool Button(Rect position, string text) { return false; }
		public static void Box(Rect position, string text) { }
		public static void Label(Rect position, string text) { }
		public static string TextField(Rect position, string text) { return text; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend = true) { }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(string style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
