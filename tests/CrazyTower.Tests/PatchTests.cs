using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using Xunit;
using Loc = BriterenPatchManager.PatchLocation;
using Result = BriterenPatchManager.ResultCode;

namespace CrazyTower.Tests
{
	public class PatchTests
	{
		// Loads a bundle object as the game's callers do (LoadAssetBundleObject, then wait for IsDoneAssetBundleObject).
		static Result Load(BriterenPatchManager patch, GameObject holder, string path)
		{
			Assert.True(patch.LoadAssetBundleObject(holder, path));
			Assert.True(GameServer.RunUntilAnswered(() => patch.IsDoneAssetBundleObject(path)), path + " did not finish");
			return patch.CheckAssetBundleObject(path);
		}

		// The main scene past the battle tutorial, started once the server has answered a first request: that first answer
		// can take longer than the 20 s of game time the title's patch list waits, which frames run through in a moment.
		internal static void StartAtTheTower()
		{
			GameServer.EnsureStarted();
			using (HttpClient http = new HttpClient())
			{
				for (int i = 0; !Answers(http, Constants.URLs.ServerURL + "patch/android/version_info.txt"); i++)
				{
					Assert.True(i < 200, "the server does not answer");
					Thread.Sleep(50);
				}
			}
			SlotTests.StartAtTheTower("t_Battle01");
		}

		static bool Answers(HttpClient http, string url)
		{
			try
			{
				return http.GetAsync(url).Result.IsSuccessStatusCode;
			}
			catch (AggregateException)
			{
				return false;
			}
		}

		static string ServerList
		{
			get { return Path.Combine(GameServer.DataPath, "patch", "android", "version_info.txt"); }
		}

		// The patch server publishes another version_info.txt (or none: null) and bundles for the length of a test.
		static void WithServerList(string list, Action run, params string[] preinstalledBundles)
		{
			GameServer.EnsureStarted();
			string shipped = File.ReadAllText(ServerList);
			string android = Path.GetDirectoryName(ServerList);
			try
			{
				if (list == null)
				{
					File.Delete(ServerList);
				}
				else
				{
					File.WriteAllText(ServerList, list);
				}
				foreach (string name in preinstalledBundles)
				{
					string from = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "PreInstallAssetBundle", "android_output", name + ".csv");
					Directory.CreateDirectory(Path.Combine(android, name + ".csv"));
					foreach (string file in Directory.GetFiles(from))
					{
						File.Copy(file, Path.Combine(android, name + ".csv", Path.GetFileName(file)), true);
					}
				}
				run();
			}
			finally
			{
				File.WriteAllText(ServerList, shipped);
				foreach (string name in preinstalledBundles)
				{
					Directory.Delete(Path.Combine(android, name + ".csv"), true);
				}
			}
		}

		// J2: the title's first bundle request reads the patch server's version_info.txt and the pre-installed one: the
		// server's P_Enemy003 (N) is fetched from the server once and kept in the cache; P_Avatar (R) stays the pre-installed one.
		[Fact]
		public void ANetworkBundleIsDownloadedAndCached()
		{
			StartAtTheTower();
			BriterenPatchManager patch = BriterenPatchManager.Instance;
			int exceptions = EngineHost.ExceptionCount;

			Assert.Equal(BriterenPatchManager.PatchListResult.Success, patch.patchListResult);
			Assert.Equal(Loc.Network, patch.file2loc["P_Enemy003"]);
			Assert.Equal(Loc.Resource, patch.file2loc["P_Avatar"]);
			Assert.False(patch.ChashCheck("P_Enemy003"));

			GameObject holder = new GameObject("Holder");
			Assert.Equal(Result.Success, Load(patch, holder, "P_Enemy003"));
			GameObject enemy = patch.GetAssetBundleObject(holder, "P_Enemy003") as GameObject;
			Assert.NotNull(enemy.GetComponent<EnemyController>());
			Assert.True(patch.ChashCheck("P_Enemy003"));
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// A device that downloaded the server's bundle starts again while the patch server's list can't be read: the title falls
		// back to the pre-installed list plus the list it kept from its last start, and serves the cached bundle without the
		// server; a bundle that no list names is an error, not a wait.
		[Fact]
		public void WithoutTheServersListTheCachedDownloadIsServed()
		{
			StartAtTheTower();
			Assert.Equal(Result.Success, Load(BriterenPatchManager.Instance, null, "P_Enemy003"));
			string device = Application.persistentDataPath;

			WithServerList(null, () =>
			{
				GameData.NewFolder();
				Environment.SetEnvironmentVariable("CRAZYTOWER_DATA_PATH", device);
				ApplicationDataManager.AppData = new ApplicationData();
				GameData.Start(() => Application.loadedLevel == 2 && BriterenPatchManager.Instance.patchListResult == BriterenPatchManager.PatchListResult.Success);
				BriterenPatchManager patch = BriterenPatchManager.Instance;
				int exceptions = EngineHost.ExceptionCount;

				Assert.Equal(Loc.Network, patch.file2loc["P_Enemy003"]);
				Assert.Equal(Result.Success, Load(patch, null, "P_Enemy003"));
				Assert.NotNull(patch.GetAssetBundleObject(null, "P_Enemy003") as GameObject);
				Assert.Equal(Result.ErrorNoAssetBundle, Load(patch, null, "P_Enemy004"));
				Assert.Equal(exceptions, EngineHost.ExceptionCount);
			});
		}

		// The server's list decides per pre-installed bundle: a newer version (P_Enemy002 2 > 1) is fetched from the server and
		// cached under that version; the same version (P_Enemy001 1) keeps the pre-installed file and caches nothing.
		[Fact]
		public void OnlyANewerServerVersionReplacesAPreinstalledBundle()
		{
			WithServerList("UnityVersion:4.3.4:N,MajorVersion:1:N,MinorVersion:0:N,P_Enemy001.csv:1:N,P_Enemy002.csv:2:N", () =>
			{
				StartAtTheTower();
				BriterenPatchManager patch = BriterenPatchManager.Instance;

				Assert.Equal(Loc.Network, patch.file2loc["P_Enemy002"]);
				Assert.Equal(2, patch.file2version["P_Enemy002"]);
				Assert.Equal(Loc.Resource, patch.file2loc["P_Enemy001"]);
				Assert.Equal(Result.Success, Load(patch, null, "P_Enemy002"));
				Assert.Equal(Result.Success, Load(patch, null, "P_Enemy001"));
				Assert.True(Caching.IsVersionCached(patch.GetPlatformPath("P_Enemy002"), 2));
				Assert.False(Caching.IsVersionCached(patch.GetPlatformPath("P_Enemy001"), 1));
			}, "P_Enemy002");
		}

		// J2 and J6: on resume the main scene asks the patch server again; a new minor version shows "PatchMinorUpdate" once,
		// and its OK reloads the game (level 6: TitleMove empties it and goes back to the title), which reads the new list and
		// restores the saved tower; the next resume finds nothing new.
		[Fact]
		public void ANewMinorVersionOnResumeReloadsTheGame()
		{
			StartAtTheTower();
			Assert.True(FloorManager.Instance.BuildFloor("food01", false));
			EngineHost.RunFrames(2);
			WithServerList("UnityVersion:4.3.4:N,MajorVersion:1:N,MinorVersion:1:N,P_Enemy003.csv:1:N", () =>
			{
				int exceptions = EngineHost.ExceptionCount;
				EngineHost.Pause(true);
				EngineHost.Pause(false);
				UIPopUpMenu popup = UIController.Instance.popup;
				Assert.True(GameServer.RunUntilAnswered(() => !popup.IsHidden));
				Assert.Equal(LanguageLibrary.GetText("PatchMinorUpdate_Title"), popup.titleLabel.Text);

				popup.nextButton.button.Tap();
				Assert.True(EngineHost.RunUntil(() => Application.loadedLevel == 6, 10));
				Assert.True(GameServer.RunUntilAnswered(() => Application.loadedLevel == 2 && FloorManager.GetFloorController(11) != null));
				Assert.Equal("food01", FloorManager.GetFloorData(11).FloorId);
				Assert.Equal("1", PlayerPrefs.GetString("MinorVersion"));

				EngineHost.Pause(true);
				EngineHost.Pause(false);
				Assert.True(GameServer.RunUntilAnswered(() => !BriterenPatchManager.Instance.CheckPathList));
				EngineHost.RunFrames(5);
				Assert.True(UIController.Instance.popup.IsHidden);
				Assert.Equal(exceptions, EngineHost.ExceptionCount);
			});
		}
	}
}
