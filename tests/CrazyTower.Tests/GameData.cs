// Test helpers: a fresh data folder per test, the game started the way Player starts it, and the server stand-in.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CrazyTowerDatabase;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CrazyTower.Tests
{
	public static class GameData
	{
		// A new, empty data folder (the device's storage), and the game's statics as a new process has them: the open
		// databases closed, the libraries' master tables emptied (as TitleMove does), the app data and counters anew.
		public static string NewFolder()
		{
			// The engine is reset first, before the databases and statics it may still use are
			// cleared.
			EngineHost.Reset();
			DatabaseFactory.CloseDatabase();
			DatabaseFactory.CloseFriendDatabase();
			ShopLibrary.Reset();
			AvatarLibrary.Reset();
			MonsterLibrary.Reset();
			MonsterSkillLibrary.Reset();
			EventLibrary.dataList.Clear();
			LanguageLibrary.dataList.Clear();
			GenerateFloorLibrary.dataList.Clear();
			EnemyLibrary.dataList.Clear();
			MissionLibrary.dataList.Clear();
			PopUpLibrary.dataList.Clear();
			SNSFeedLibrary.dataList.Clear();
			TutorialLibrary.dataList.Clear();
			VIPLibrary.dataList.Clear();
			HelpLibrary.ClearHelpList();
			PetTowerLibrary.dataList.Clear();
			PetEnemyLibrary.dataList.Clear();
			PetEnemyBossLibrary.dataList.Clear();
			ShiftUserSkillLibrary.dataList.Clear();
			MonsterEggLibrary.dataList.Clear();
			URLSchemeLibrary.dataList.Clear();
			URLSchemeFwdLibrary.dataList.Clear();
			// The ?. covers lists that are still null before the first start.
			FloorManager.FloorDataList?.Clear();
			FloorManager.FloorList?.Clear();
			AvatarManager.AvatarDataList?.Clear();
			AvatarManager.AvatarList?.Clear();
			ApplicationDataManager.AppData = new ApplicationData();
			SaveFileManager.exportZipFileName0WithPath = string.Empty;
			// eventCount is private and static, so it is set back to 0 through reflection;
			// otherwise it would carry over from the previous test.
			typeof(EventManager).GetField("eventCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
			// A Guid per call gives every test its own folder, so no test sees another test's
			// saves.
			string path = Path.Combine(Path.GetTempPath(), "crazytower-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			// The game gets its data path from this variable, so it has to be set before the game
			// starts.
			Environment.SetEnvironmentVariable("CRAZYTOWER_DATA_PATH", path);
			return path;
		}

		// Starts the game as Player does and runs frames until the condition holds.
		public static void Start(Func<bool> until, int maxFrames = 3000)
		{
			Program.Start();
			Assert.True(EngineHost.RunUntil(until, maxFrames), "the game did not get there in " + maxFrames + " frames");
		}
	}

	// The game server stand-in, one for the test run, on a free port of 127.0.0.1 with its own data folder.
	// Constants.URLs reads CRAZYTOWER_SERVER_URL once, so the address is set when the test assembly loads.
	public static class GameServer
	{
		static Process process;
		public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "crazytower-server", Guid.NewGuid().ToString("N"));

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void PickAddress()
		{
			// Port 0 lets the system choose a free port. The probe is stopped right away so the
			// server can bind that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Environment.SetEnvironmentVariable("CRAZYTOWER_SERVER_URL", "http://127.0.0.1:" + port + "/");
		}

		// Frames go by faster than the server answers: each frame waits a little for it.
		public static bool RunUntilAnswered(Func<bool> condition)
		{
			// A 5 ms sleep over up to 1000 frames gives the server at least about five seconds.
			return EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(5); return condition(); }, 1000);
		}

		public static void EnsureStarted()
		{
			// Only one server runs for the whole test run; later calls reuse it.
			if (process != null)
			{
				return;
			}
			// Built beside the tests: stubs/GameServer/bin/Debug/net10.0, or bin/GameServer/debug under an artifacts path.
			string dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/GameServer/bin/Debug/net10.0/GameServer.dll"));
			if (!File.Exists(dll))
			{
				dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../GameServer/debug/GameServer.dll"));
			}
			ProcessStartInfo info = new ProcessStartInfo("dotnet", dll);
			info.Environment["CRAZYTOWER_SERVER_DATA"] = DataPath;
			info.RedirectStandardOutput = true;
			process = Process.Start(info);
			// Reading the first line blocks until the server announces itself, so it is up before
			// any test uses it.
			Assert.StartsWith("GameServer on", process.StandardOutput.ReadLine());
			// The rest of the output is drained so the server never stalls on a full pipe.
			System.Threading.Tasks.Task.Run(() => process.StandardOutput.ReadToEnd());
			// The server is killed when the test process exits, so it does not outlive the run.
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => process.Kill();
		}
	}
}
