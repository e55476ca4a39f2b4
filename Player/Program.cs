// The start: does the host's part of Unity. It sets the data folder and the server address (unless the environment
// already does), registers each level's scene roots, loads level 0 and runs frames, printing what the game logs. It
// hands the game the device's input: the commands typed on its standard input (Commands); at their end it runs the
// frames of its argument. The app then ends as on the device: the game is paused and told of the quit.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 900;
		Start();
		if (!Commands.Run(Console.In, !Console.IsInputRedirected))
		{
			for (int i = 0; i < frames && !Application.Quitting; i++)
			{
				EngineHost.Frame();
			}
			EngineHost.Quit();
		}
		Console.WriteLine("Player: ran " + Time.frameCount + " frames, level " + Application.loadedLevel + ", " + EngineHost.ExceptionCount + " exceptions logged");
		return 0;
	}

	// Settings, scenes and level 0: what Unity does before the first frame. Tests start the game through this too. A
	// development start (CRAZYTOWER_DEBUG=1) holds the debug menu, as a development build does; a release start has none.
	public static void Start()
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("CRAZYTOWER_DATA_PATH")))
		{
			Environment.SetEnvironmentVariable("CRAZYTOWER_DATA_PATH", Path.Combine(Directory.GetCurrentDirectory(), "Data"));
		}
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("CRAZYTOWER_SERVER_URL")))
		{
			Environment.SetEnvironmentVariable("CRAZYTOWER_SERVER_URL", "http://127.0.0.1:5080/");
		}
		Scenes.Register();
		if (Environment.GetEnvironmentVariable("CRAZYTOWER_DEBUG") == "1")
		{
			Scenes.DebugTools();
		}
		EngineHost.LoadLevelNow(0);
	}
}
