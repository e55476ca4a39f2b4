// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout): nothing is drawn. The buttons drawn in a frame are kept
// (label, in draw order) for the host to list, and the one that the host pressed answers true in the next frame; so are the
// texts of the labels and boxes, for the host to print.
using System.Collections.Generic;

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
		static List<string> drawing = new List<string>();
		static List<string> drawingLabels = new List<string>();
		static int pressed = -1;
		static string pressedLabel;

		// Host side: the labels of the buttons drawn in the last frame, in draw order.
		public static IReadOnlyList<string> DrawnButtons { get; private set; } = new List<string>();

		// Host side: the texts of the labels and boxes drawn in the last frame, in draw order.
		public static IReadOnlyList<string> DrawnLabels { get; private set; } = new List<string>();

		// Host side: a touch on the button drawn index-th in the last frame; the next frame's button there answers true.
		public static void PressButton(int index)
		{
			pressed = index;
			pressedLabel = DrawnButtons[index];
		}

		internal static bool DrawButton(string text)
		{
			drawing.Add(text);
			return drawing.Count - 1 == pressed && text == pressedLabel;
		}

		internal static void DrawLabel(string text)
		{
			drawingLabels.Add(text);
		}

		internal static void EndFrame()
		{
			DrawnButtons = drawing;
			drawing = new List<string>();
			DrawnLabels = drawingLabels;
			drawingLabels = new List<string>();
			pressed = -1;
		}

		// A button drawn outside the screen can't be touched.
		public static bool Button(Rect position, string text)
		{
			return position.xMin < Screen.width && position.yMin < Screen.height && position.xMax > 0f && position.yMax > 0f && DrawButton(text);
		}

		public static void Box(Rect position, string text) { DrawLabel(text); }
		public static void Label(Rect position, string text) { DrawLabel(text); }
		public static string TextField(Rect position, string text) { return text; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend = true) { }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.DrawButton(text); }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.DrawLabel(text); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.DrawLabel(text); }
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
