// The device's input and display, as typed commands (one a line): what a touch reaches now (show), a tap on it, text
// typed into a field, a slider moved, a drag across the screen, a key, the home button, frames, quit. Frames run between
// commands; while a person types at a terminal, game time goes on at the game's pace.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public static class Commands
{
	// What the last `show` listed, by number: an EZ GUI control, an object with a collider, or a GUI button (its draw index).
	static readonly List<object> shown = new List<object>();

	// The app is in the background (`home`) until the next command.
	static bool away;

	// Runs the commands of input until its end (false) or the app's end (true: `quit` or Application.Quit, after the
	// app is told of it). typed: a person at a terminal, who types while the game runs; otherwise each line is taken at once.
	public static bool Run(TextReader input, bool typed)
	{
		while (!Application.Quitting)
		{
			string line;
			if (typed)
			{
				Task<string> read = Task.Run(input.ReadLine);
				while (!read.IsCompleted)
				{
					if (!away)
					{
						EngineHost.Frame();
					}
					Thread.Sleep((int)(Time.FrameStep * 1000f));
				}
				line = read.Result;
			}
			else
			{
				line = input.ReadLine();
			}
			if (away)
			{
				away = false;
				EngineHost.Pause(false);
			}
			if (line == null)
			{
				return false;
			}
			if (!Execute(line.Trim()))
			{
				break;
			}
			if (!away)
			{
				EngineHost.Frame();
			}
		}
		EngineHost.Quit();
		return true;
	}

	// One command; false for `quit`.
	static bool Execute(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return true;
		}
		string rest = line.Substring(words[0].Length).Trim();
		switch (words[0])
		{
			case "show":
				Show();
				break;
			case "tap":
				Tap(rest);
				break;
			case "type":
				UITextField field = Target(words.Length > 1 ? words[1] : "", go => go.GetComponent<UITextField>()) as UITextField;
				if (field == null)
				{
					Console.WriteLine("no text field at " + rest + " (show lists the fields)");
					break;
				}
				field.Commit(rest.Substring(words[1].Length).Trim());
				break;
			case "slide":
				UISlider slider = Target(words.Length > 1 ? words[1] : "", go => go.GetComponent<UISlider>()) as UISlider;
				if (slider == null || words.Length < 3)
				{
					Console.WriteLine("no slider at " + rest + " (show lists the sliders)");
					break;
				}
				slider.Slide(float.Parse(words[2], CultureInfo.InvariantCulture));
				break;
			case "drag":
				float[] p = words.Skip(1).Select(float.Parse).ToArray();
				Drag(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
				break;
			case "home":
				EngineHost.Pause(true);
				away = true;
				break;
			case "frames":
				EngineHost.RunFrames(int.Parse(rest));
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("commands: show | tap <number or scene path> | type <number or scene path> <text> | slide <number or scene path> <0..1> | drag <x1> <y1> <x2> <y2> | key <KeyCode> | home | frames <n> | quit");
				break;
		}
		return true;
	}

	// A numbered list of what a touch reaches now, then the texts of the visible labels.
	static void Show()
	{
		shown.Clear();
		UIWindow window = ShownWindow();
		shown.AddRange(UnityEngine.Object.FindObjectsOfType<UIButton>().Where(b => b.Responds && OnScreen(b) && OnTop(b, window)));
		shown.AddRange(UnityEngine.Object.FindObjectsOfType<UITextField>().Where(f => f.Responds && OnScreen(f) && OnTop(f, window)));
		shown.AddRange(UnityEngine.Object.FindObjectsOfType<UISlider>().Where(s => s.Responds && OnScreen(s) && OnTop(s, window)));
		Camera main = Camera.main;
		shown.AddRange(UnityEngine.Object.FindObjectsOfType<Collider>().Where(c => c.enabled && c.GetComponent<UIButton>() == null && main != null && InView(main, c.transform.position) && OnTop(c, window)));
		for (int i = 0; i < GUI.DrawnButtons.Count; i++)
		{
			shown.Add(i);
		}
		for (int i = 0; i < shown.Count; i++)
		{
			object o = shown[i];
			string what = o is UIButton b ? PathOf(b.transform) + "  \"" + b.Text + "\""
				: o is UITextField f ? PathOf(f.transform) + "  (text field) \"" + f.Text + "\""
				: o is UISlider s ? PathOf(s.transform) + "  (slider) " + s.Value.ToString("0.00", CultureInfo.InvariantCulture)
				: o is Collider c ? PathOf(c.transform) + "  (object)" : "GUI  \"" + GUI.DrawnButtons[(int)o] + "\"";
			Console.WriteLine((i + 1) + ". " + what);
		}
		foreach (SpriteText label in UnityEngine.Object.FindObjectsOfType<SpriteText>().Where(t => !t.IsHidden() && t.Text.Trim().Length > 0 && OnScreen(t)))
		{
			Console.WriteLine("   " + PathOf(label.transform) + ": " + label.Text.Replace("\n", " / "));
		}
		foreach (string text in GUI.DrawnLabels.Where(t => t.Trim().Length > 0))
		{
			Console.WriteLine("   GUI: " + text.Replace("\n", " / "));
		}
	}

	// Across the view of a camera that is on: the game shows and hides a window or panel by moving it sideways into and out
	// of view (UIWindow, UIPanelManager), while the tower's view scrolls up and down and a list may reach below it.
	static bool OnScreen(Component c)
	{
		return Camera.allCameras.Any(camera => Mathf.Abs(camera.WorldToViewportPoint(c.transform.position).x - 0.5f) <= 0.5f);
	}

	// What lies on top: while a popup window (UIWindow) is shown, its background takes every touch meant for what lies
	// under it, so only what the popup holds reaches a touch.
	static UIWindow ShownWindow()
	{
		return UnityEngine.Object.FindObjectsOfType<UIWindow>().FirstOrDefault(w => OnScreen(w));
	}

	static bool OnTop(Component c, UIWindow window)
	{
		return window == null || c.transform.IsChildOf(window.transform.parent ?? window.transform);
	}

	static bool InView(Camera camera, Vector3 position)
	{
		Vector3 v = camera.WorldToViewportPoint(position);
		return v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name;
	}

	// What a command names: the number the last `show` listed, or a scene path (what of the object atPath picks); null
	// where a popup lies over it.
	static object Target(string target, Func<GameObject, object> atPath)
	{
		object o;
		int number;
		if (int.TryParse(target, out number))
		{
			o = number >= 1 && number <= shown.Count ? shown[number - 1] : null;
		}
		else
		{
			GameObject go = GameObject.Find(target);
			o = go == null ? null : atPath(go);
		}
		return o is Component c && !OnTop(c, ShownWindow()) ? null : o;
	}

	// A tap on a control (the kit's own Tap), a touch on an object at its screen point, or a press of a GUI button.
	static void Tap(string target)
	{
		object o = Target(target, go => go.GetComponent<UIButton>() ?? (object)go.GetComponent<Collider>());
		if (o is UIButton button)
		{
			button.Tap();
		}
		else if (o is Collider c)
		{
			Vector2 at = Camera.main.WorldToScreenPoint(c.transform.position);
			Touch(TouchPhase.Began, at, Vector2.zero);
			Touch(TouchPhase.Stationary, at, Vector2.zero);
			Touch(TouchPhase.Ended, at, Vector2.zero);
		}
		else if (o is int index)
		{
			GUI.PressButton(index);
		}
		else
		{
			Console.WriteLine("nothing to tap at " + target + " (show lists what a touch reaches)");
		}
	}

	// One finger moved from a to b over ten frames.
	static void Drag(Vector2 a, Vector2 b)
	{
		const int steps = 10;
		Touch(TouchPhase.Began, a, Vector2.zero);
		for (int i = 1; i <= steps; i++)
		{
			Vector2 delta = (b - a) / steps;
			Touch(TouchPhase.Moved, a + delta * i, delta);
		}
		Touch(TouchPhase.Ended, b, Vector2.zero);
	}

	// A frame with one finger on the screen.
	static void Touch(TouchPhase phase, Vector2 at, Vector2 delta)
	{
		Input.SetTouches(new UnityEngine.Touch { fingerId = 0, phase = phase, position = at, deltaPosition = delta, deltaTime = Time.FrameStep, tapCount = 1 });
		EngineHost.Frame();
	}
}
