using System;
using System.IO;
using System.Linq;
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
			// Load fails here on a bundle that never finishes, so a result is returned only once
			// the load is done.
			Assert.True(GameServer.RunUntilAnswered(() => patch.IsDoneAssetBundleObject(path)), path + " did not finish");
			return patch.CheckAssetBundleObject(path);
		}

		// The main scene past the battle tutorial (and the given steps), started once the server has answered a first request:
		// that first answer can take longer than the 20 s of game time the title's patch list waits, which frames run through
		// in a moment.
		internal static void StartAtTheTower(params string[] done)
		{
			GameServer.EnsureStarted();
			using (HttpClient http = new HttpClient())
			{
				// Waits up to 200 × 50 ms, about 10 s of real time, for the server's list before
				// any game frame runs.
				for (int i = 0; !Answers(http, Constants.URLs.ServerURL + "patch/android/version_info.txt"); i++)
				{
					Assert.True(i < 200, "the server does not answer");
					Thread.Sleep(50);
				}
			}
			// t_Battle01 is always done, whatever steps the caller passes.
			SlotTests.StartAtTheTower(done.Prepend("t_Battle01").ToArray());
		}

		static bool Answers(HttpClient http, string url)
		{
			try
			{
				// .Result wraps a request failure in AggregateException. A reply that is not a
				// success also counts as no answer.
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

		// The patch server publishes another version_info.txt (or none: null) for the length of a test.
		static void WithServerList(string list, Action run)
		{
			GameServer.EnsureStarted();
			// The shipped list is written back in finally, so a failing test still leaves it for
			// the next one.
			string shipped = File.ReadAllText(ServerList);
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
				run();
			}
			finally
			{
				File.WriteAllText(ServerList, shipped);
			}
		}

		// J2: the title's first bundle request reads the patch server's version_info.txt and the pre-installed one: the
		// server's newer P_Enemy002 (2 N, pre-installed 1) is to come from the server, P_Avatar (R) stays the pre-installed
		// one. On a tower of five floors the roof's build button opens the booth battle, whose boss is P_Enemy002: its attack
		// asks to download first, and yes fetches the bundle from the server, keeps it in the cache under that version and
		// sends the boss up.
		[Fact]
		public void ANetworkBundleIsDownloadedAndCached()
		{
			StartAtTheTower("t_Sellstart", "t_Slothowto", "t_LuckyTime4", "t_FinishBusiness", "t_EmergencyA", "t_FinishBattle");
			BriterenPatchManager patch = BriterenPatchManager.Instance;
			int exceptions = EngineHost.ExceptionCount;

			Assert.Equal(BriterenPatchManager.PatchListResult.Success, patch.patchListResult);
			Assert.Equal(Loc.Network, patch.file2loc["P_Enemy002"]);
			Assert.Equal(Loc.Resource, patch.file2loc["P_Avatar"]);
			// Not cached before the download, so the later check shows the download put it there.
			Assert.False(patch.ChashCheck("P_Enemy002"));

			EventTests.BuildFiveFloors();
			RoofController.Instance.build.button.Tap();
			Assert.True(EngineHost.RunUntil(() => UIController.IsOpenMenu, 300));
			EngineHost.RunFrames(2);
			((UIBattleInfoController)UnityEngine.Object.FindObjectOfType(typeof(UIBattleInfoController))).attackButton.button.Tap();
			EngineHost.RunFrames(2);
			UIPopUpMenu popup = UIController.Instance.popup;
			// The popup must be the download confirmation, not some other question.
			Assert.Equal((int)Constants.PatchPopupState.PPS_PATCH_CONFIRM, popup.No);
			popup.nextButton.button.Tap();
			Assert.True(GameServer.RunUntilAnswered(() => BattleController.Instance.Enemy != null));

			Assert.Equal("Enemy002", BattleController.Instance.Enemy.name);
			// Cached under 2, the version the server's list gives.
			Assert.True(Caching.IsVersionCached(patch.GetPlatformPath("P_Enemy002"), 2));
			Assert.True(patch.ChashCheck("P_Enemy002"));
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// A device that downloaded the server's bundle starts again while the patch server's list can't be read: the title falls
		// back to the pre-installed list plus the list it kept from its last start, and serves the cached bundle without the
		// server; a bundle that no list names is an error, not a wait.
		[Fact]
		public void WithoutTheServersListTheCachedDownloadIsServed()
		{
			StartAtTheTower();
			// The first start downloads P_Enemy002 so the restarted game finds it in the cache.
			Assert.Equal(Result.Success, Load(BriterenPatchManager.Instance, null, "P_Enemy002"));
			string device = Application.persistentDataPath;

			WithServerList(null, () =>
			{
				GameData.NewFolder();
				Environment.SetEnvironmentVariable("CRAZYTOWER_DATA_PATH", device);
				ApplicationDataManager.AppData = new ApplicationData();
				// The list still loads with no server file; the wait is on patchListResult, not on
				// the server.
				GameData.Start(() => Application.loadedLevel == 2 && BriterenPatchManager.Instance.patchListResult == BriterenPatchManager.PatchListResult.Success);
				BriterenPatchManager patch = BriterenPatchManager.Instance;
				int exceptions = EngineHost.ExceptionCount;

				Assert.Equal(Loc.Network, patch.file2loc["P_Enemy002"]);
				Assert.Equal(Result.Success, Load(patch, null, "P_Enemy002"));
				Assert.NotNull(patch.GetAssetBundleObject(null, "P_Enemy002") as GameObject);
				// P_Enemy004 is in no list. Load asserts completion, so an endless wait would fail
				// there instead of returning this error.
				Assert.Equal(Result.ErrorNoAssetBundle, Load(patch, null, "P_Enemy004"));
				Assert.Equal(exceptions, EngineHost.ExceptionCount);
			});
		}

		// The server's list decides per pre-installed bundle: the same version (P_Enemy001 1) keeps the pre-installed file and
		// caches nothing.
		[Fact]
		public void TheSameServerVersionKeepsThePreinstalledBundle()
		{
			// Entries are name:version:flag. P_Enemy001 at 1 matches the pre-installed version.
			WithServerList("UnityVersion:4.3.4:N,MajorVersion:1:N,MinorVersion:0:N,P_Enemy001.csv:1:N,P_Enemy002.csv:2:N", () =>
			{
				StartAtTheTower();
				BriterenPatchManager patch = BriterenPatchManager.Instance;

				Assert.Equal(Loc.Resource, patch.file2loc["P_Enemy001"]);
				Assert.Equal(Result.Success, Load(patch, null, "P_Enemy001"));
				// Nothing is cached at version 1, so the pre-installed file was used.
				Assert.False(Caching.IsVersionCached(patch.GetPlatformPath("P_Enemy001"), 1));
			});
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
			WithServerList("UnityVersion:4.3.4:N,MajorVersion:1:N,MinorVersion:1:N,P_Enemy002.csv:2:N", () =>
			{
				int exceptions = EngineHost.ExceptionCount;
				// Pausing and then unpausing counts as a resume, which sends the main scene's new
				// request to the patch server.
				EngineHost.Pause(true);
				EngineHost.Pause(false);
				UIPopUpMenu popup = UIController.Instance.popup;
				Assert.True(GameServer.RunUntilAnswered(() => !popup.IsHidden));
				Assert.Equal(LanguageLibrary.GetText("PatchMinorUpdate_Title"), popup.titleLabel.Text);

				popup.nextButton.button.Tap();
				Assert.True(EngineHost.RunUntil(() => Application.loadedLevel == 6, 10));
				// Floor 11 is the food01 built before the reload, read back from the save.
				Assert.True(GameServer.RunUntilAnswered(() => Application.loadedLevel == 2 && FloorManager.GetFloorController(11) != null));
				Assert.Equal("food01", FloorManager.GetFloorData(11).FloorId);
				Assert.Equal("1", PlayerPrefs.GetString("MinorVersion"));

				EngineHost.Pause(true);
				EngineHost.Pause(false);
				// Waits for the resume check to end, then 5 more frames so a popup would have had
				// time to show.
				Assert.True(GameServer.RunUntilAnswered(() => !BriterenPatchManager.Instance.CheckPathList));
				EngineHost.RunFrames(5);
				Assert.True(UIController.Instance.popup.IsHidden);
				Assert.Equal(exceptions, EngineHost.ExceptionCount);
			});
		}
	}
}
