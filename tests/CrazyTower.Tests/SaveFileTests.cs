using System;
using System.IO;
using System.Linq;
using CrazyTowerDatabase;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class SaveFileTests
	{
		// The title scene's roots that last across levels: the patch manager, and ApplicationDataManager, which adds
		// SaveFileManager and the database helper and reads the data.
		static CrazyTowerDatabaseHelper Run()
		{
			// The engine is reset and the database closed, so the helper created next reads the
			// files as they now lie on disk, including a restored backup.
			EngineHost.Reset();
			DatabaseFactory.CloseDatabase();
			new GameObject("BriterenPatchManager").AddComponent<BriterenPatchManager>();
			new GameObject(Constants.PrefabName.PrefabNameForApplicationData).AddComponent<ApplicationDataManager>();
			EngineHost.RunFrames(1);
			return CrazyTowerDatabaseHelper.Instance;
		}

		static void StoreCoins(CrazyTowerDatabaseHelper helper, double coin)
		{
			ApplicationDataManager.AppData.CurrentCoin = coin;
			// A change of zero coins and zero jewels, made so that the coin just set on AppData is
			// written to the database.
			helper.UpdateCoinJewel(0, 0);
		}

		// As UITutorialEndMenuController and AnalyticManager do; done when the game notes the upload time.
		static void Upload()
		{
			// The key is deleted first, so the wait ends only when this upload notes its time.
			PlayerPrefs.DeleteKey("LastUploadTime");
			SaveFileManager.Instance.StartCoroutine(SaveFileManager.Instance.UploadSaveFile());
			Assert.True(GameServer.RunUntilAnswered(() => PlayerPrefs.HasKey("LastUploadTime")), "the upload did not finish");
		}

		// J5: each upload zips the database into outputFiles_0.zip (the older ones move to _1, _2) and posts it to the
		// server; GetSavedFileInfo dates the zips that exist; RetryGameInstance brings back the chosen one and reloads;
		// the title's automatic retry brings back the newest, then at each retry the next older one.
		[Fact]
		public void UploadedBackupsAreRotatedAndOneIsRestored()
		{
			GameServer.EnsureStarted();
			string data = GameData.NewFolder();
			CrazyTowerDatabaseHelper helper = Run();
			int exceptions = EngineHost.ExceptionCount;
			helper.SendTowerInfo();
			// The server names the saved zip after this GUID, which stays empty until the server
			// answers.
			Assert.True(GameServer.RunUntilAnswered(() => CrazyTowerDatabaseHelper.UserGUID != string.Empty), "no ctid from the server");
			StoreCoins(helper, 100);
			Upload();
			StoreCoins(helper, 200);
			Upload();
			StoreCoins(helper, 300);

			string zip0 = Path.Combine(data, "Database", "outputFiles_0.zip");
			// The posted copy must equal the newest local zip byte for byte.
			Assert.Equal(File.ReadAllBytes(zip0), File.ReadAllBytes(Path.Combine(GameServer.DataPath, "saves", CrazyTowerDatabaseHelper.UserGUID + ".zip")));
			using (ZipFile zip = new ZipFile(zip0))
			{
				Assert.Contains("GameTables.MiscellEntity.GameTables.esqo", zip.Cast<ZipEntry>().Select(e => e.Name));
			}
			DateTime[] dates = SaveFileManager.Instance.GetSavedFileInfo();
			// Two uploads fill slots 0 and 1. An empty slot is dated DateTime.MinValue.
			Assert.NotEqual(DateTime.MinValue, dates[0]);
			Assert.NotEqual(DateTime.MinValue, dates[1]);
			Assert.Equal(DateTime.MinValue, dates[2]);

			// Slot 1 is the older upload, taken at 100 coins. The 300 coins held since then are
			// lost.
			SaveFileManager.Instance.RetryGameInstance(1, false);
			// The restore reloads a level within 2 frames, and the check relies on that.
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevel == 6, 2), "no reload after the restore");
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
			Run();
			Assert.Equal(100d, ApplicationDataManager.AppData.CurrentCoin);

			// the automatic retries are counted in a static of SaveFileManager, which any run before may have moved
			typeof(SaveFileManager).GetField("CurrentRecoveryDataSeq",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
			// With the counter at 0, the first automatic retry brings back the newest zip, taken
			// at 200 coins.
			SaveFileManager.Instance.RetryGameInstance(0, true);
			Run();
			Assert.Equal(200d, ApplicationDataManager.AppData.CurrentCoin);
			// The second retry moves to the next older zip, taken at 100 coins.
			SaveFileManager.Instance.RetryGameInstance(0, true);
			Run();
			Assert.Equal(100d, ApplicationDataManager.AppData.CurrentCoin);
		}
	}
}
