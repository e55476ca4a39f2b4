// Stand-in for UnityEngine.Input: touches, keys and mouse that a run or test sets; the frame loop clears per-frame states.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> tapped = new HashSet<KeyCode>();
		static Touch[] current = new Touch[0];

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get; private set; }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }

		public static Touch GetTouch(int index) { return current[index]; }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		// Host side: the touches seen during the next frame only (just the first one while multiTouchEnabled is off).
		public static void SetTouches(params Touch[] touches)
		{
			current = multiTouchEnabled || touches.Length < 2 ? (Touch[])touches.Clone() : new[] { touches[0] };
		}

		// Host side: the key goes down for the next frame and comes up on the frame after.
		public static void PressKey(KeyCode key)
		{
			SetKey(key, true);
			tapped.Add(key);
		}

		// Host side: hold or release a key (mouse buttons are KeyCode.Mouse0..Mouse6) until told otherwise.
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && held.Add(key))
				down.Add(key);
			else if (!pressed && held.Remove(key))
				up.Add(key);
		}

		public static void SetMousePosition(Vector3 position)
		{
			mousePosition = position;
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			foreach (KeyCode key in tapped)
				if (held.Remove(key))
					up.Add(key);
			tapped.Clear();
			current = new Touch[0];
		}
	}
}
