// Stand-in for UnityEngine's Time, Debug, Application and PlayerPrefs: game time on a fixed frame step, logs to the console,
// the data folder from the CRAZYTOWER_DATA_PATH setting, level loading through EngineHost, preferences in a file of the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public const float FrameStep = 1f / 30f;
		public static float time;
		public static float deltaTime;
		public static float timeScale = 1f;
		public static float realtimeSinceStartup;
		public static float timeSinceLevelLoad;
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount;

		internal static void Advance()
		{
			frameCount++;
			// Game time moves by a fixed 1/30 s per Advance, scaled by timeScale, whatever the
			// frame really took, so at timeScale 0.5 deltaTime is about 0.0167.
			// realtimeSinceStartup also counts steps here, where Unity reads real time.
			deltaTime = FrameStep * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
			realtimeSinceStartup += FrameStep;
		}
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		public static bool isDebugBuild = true;
		public static event Action<LogType, string> Logged;

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Logged?.Invoke(type, text);
			Console.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + text);
		}

		public static void Log(object message)
		{
			Write(LogType.Log, message);
		}

		public static void Log(object message, Object context)
		{
			Write(LogType.Log, message);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message);
		}

		public static void LogWarning(object message, Object context)
		{
			Write(LogType.Warning, message);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message);
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogException(Exception exception)
		{
			EngineHost.ExceptionCount++;
			Write(LogType.Exception, exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f)
		{
		}

		public static void Break()
		{
		}
	}

	public static class Application
	{
		internal static int loadedLevelIndex = -1;
		public static int targetFrameRate = 30;
		public static bool runInBackground;
		/// <summary>
		/// Fixed to Japanese here, where Unity reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage = SystemLanguage.Japanese;

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("CRAZYTOWER_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Directory.GetCurrentDirectory(), "Data");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string temporaryCachePath
		{
			get { return Path.Combine(persistentDataPath, "Temp"); }
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(dataPath, "StreamingAssets"); }
		}

		public static RuntimePlatform platform
		{
			// Always Android here, on any machine.
			get { return RuntimePlatform.Android; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static int loadedLevel
		{
			get { return loadedLevelIndex; }
		}

		public static void LoadLevel(int index)
		{
			EngineHost.RequestLevel(index);
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			return EngineHost.RequestLevel(index);
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			// Only logs and sets Quitting, where Unity closes the player.
			Debug.Log("Application.Quit");
			Quitting = true;
		}

		public static bool Quitting;
	}

	public static class PlayerPrefs
	{
		static string loadedFrom;
		static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				string path = FilePath;
				if (loadedFrom != path)
				{
					loadedFrom = path;
					values = File.Exists(path)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			// Every change rewrites the whole file at once, where Unity writes on Save or quit.
			Save();
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			// Any JSON number counts, so a key set with SetFloat(2.7f) gives 2 here, where Unity
			// returns defaultValue for a key of the other type.
			return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}
}
