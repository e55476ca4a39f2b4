// Stand-in for the Unity player loop: the host (Player, tests) registers level loaders and runs frames; Update, coroutines, Invoke, LateUpdate, delayed Destroy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
		static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
		static readonly List<(GameObject target, string method, object arg, float time)> pendingMessages = new List<(GameObject, string, object, float)>();
		static int pendingLevel = -1;
		static AsyncOperation pendingLevelOperation;
		public static int ExceptionCount;

		public static void RegisterLevel(int index, Action createSceneObjects)
		{
			levels[index] = createSceneObjects;
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroy.Add((obj, Time.time + delay));
		}

		internal static void ScheduleMessage(GameObject target, string method, object arg, float delay)
		{
			pendingMessages.Add((target, method, arg, Time.time + delay));
		}

		internal static AsyncOperation RequestLevel(int index)
		{
			pendingLevel = index;
			pendingLevelOperation = new AsyncOperation();
			return pendingLevelOperation;
		}

		// Loads a level now: destroys what is not DontDestroyOnLoad, then runs the loader the host registered.
		public static void LoadLevelNow(int index)
		{
			foreach (GameObject go in GameObject.SceneObjects())
			{
				if (go.transform.parent == null && !go.dontDestroyOnLoad)
				{
					go.DestroyNow();
				}
			}
			Application.loadedLevelIndex = index;
			if (levels.TryGetValue(index, out Action loader))
			{
				loader();
			}
			else
			{
				Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
			}
			foreach (MonoBehaviour mb in Behaviours(false))
			{
				Messenger.Send(mb, "OnLevelWasLoaded", index);
			}
		}

		static List<MonoBehaviour> Behaviours(bool enabledOnly)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.SceneObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.components)
				{
					if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken && (!enabledOnly || mb.enabled))
					{
						list.Add(mb);
					}
				}
			}
			return list;
		}

		static bool Alive(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		public static void Frame()
		{
			Time.Advance();
			List<MonoBehaviour> list = Behaviours(true);
			foreach (MonoBehaviour mb in list)
			{
				if (!mb.started && Alive(mb))
				{
					mb.started = true;
					Messenger.Send(mb, "Start", null);
				}
			}
			Physics.UpdateTriggers();
			foreach (MonoBehaviour mb in list)
			{
				if (mb.started && Alive(mb))
				{
					// FixedUpdate is sent once a frame just before Update, while Unity runs it on
					// its own fixed timestep, zero or more times a frame.
					Messenger.Send(mb, "FixedUpdate", null);
					Messenger.Send(mb, "Update", null);
				}
			}
			foreach (MonoBehaviour mb in Behaviours(false))
			{
				mb.RunCoroutines(false);
			}
			MonoBehaviour.RunInvocations(Behaviours(false));
			foreach (var m in pendingMessages.Where(p => p.time <= Time.time).ToList())
			{
				pendingMessages.Remove(m);
				if (m.target != null && m.target.activeInHierarchy)
				{
					m.target.SendMessage(m.method, m.arg);
				}
			}
			foreach (MonoBehaviour mb in list)
			{
				if (mb.started && Alive(mb))
				{
					Messenger.Send(mb, "LateUpdate", null);
					// OnGUI is sent once a frame, while Unity calls it several times a frame, for
					// layout and for each event and repaint.
					Messenger.Send(mb, "OnGUI", null);
				}
			}
			Renderer.UpdateVisibility();
			foreach (MonoBehaviour mb in Behaviours(false))
			{
				mb.RunCoroutines(true);
			}
			foreach ((Object obj, float time) in pendingDestroy.Where(p => p.time <= Time.time).ToList())
			{
				pendingDestroy.Remove((obj, time));
				obj.DestroyNow();
			}
			if (pendingLevel >= 0)
			{
				int index = pendingLevel;
				AsyncOperation op = pendingLevelOperation;
				pendingLevel = -1;
				LoadLevelNow(index);
				op.SetDone();
			}
			Input.EndFrame();
			GUI.EndFrame();
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Frame();
			}
		}

		// Runs frames until the condition holds; false if it still doesn't after maxFrames.
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
				{
					return true;
				}
				Frame();
			}
			return condition();
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Behaviours(false))
			{
				Messenger.Send(mb, "OnApplicationPause", paused);
			}
		}

		// The app ends, as on Android: each behaviour is paused, then told of the quit.
		public static void Quit()
		{
			Pause(true);
			foreach (MonoBehaviour mb in Behaviours(false))
			{
				Messenger.Send(mb, "OnApplicationQuit", null);
			}
		}

		// Destroys every object, for a host or test that starts the game anew in one process.
		public static void Reset()
		{
			foreach (GameObject go in GameObject.SceneObjects())
			{
				if (go.transform.parent == null)
				{
					go.DestroyNow();
				}
			}
			pendingDestroy.Clear();
			pendingMessages.Clear();
			pendingLevel = -1;
			Application.loadedLevelIndex = -1;
			ExceptionCount = 0;
		}
	}
}
