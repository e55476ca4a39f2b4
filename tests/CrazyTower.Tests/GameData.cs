// Test helper: a fresh data folder per test, and the game's statics that hold the open databases closed.
using System;
using System.IO;
using CrazyTowerDatabase;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CrazyTower.Tests
{
	public static class GameData
	{
		public static string NewFolder()
		{
			DatabaseFactory.CloseDatabase();
			DatabaseFactory.CloseFriendDatabase();
			string path = Path.Combine(Path.GetTempPath(), "crazytower-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			Environment.SetEnvironmentVariable("CRAZYTOWER_DATA_PATH", path);
			return path;
		}
	}
}
