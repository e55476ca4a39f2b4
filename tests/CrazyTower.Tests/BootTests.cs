using System;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class BootTests
	{
		// J1: a first start goes from the title to the first-run scene, builds the battle tutorial's tower there and starts its battle.
		[Fact]
		public void FirstStartShowsTheTutorialTower()
		{
			GameServer.EnsureStarted();
			NewProcess(GameData.NewFolder());
			// Waits for the first-run scene (level 1) with its tower's floor 16 in place.
			GameData.Start(() => Application.loadedLevel == 1 && FloorManager.GetFloorController(16) != null);

			Assert.Equal(7, FloorManager.FloorCount);
			Assert.Equal("residential001", FloorManager.GetFloorData(11).FloorId);
			Assert.Equal("retail01", FloorManager.GetFloorData(16).FloorId);
			Assert.True(EngineHost.RunUntil(() => ApplicationDataManager.AppData.IsBattleMode(), 600));
			// This start raises exactly one exception; any change in that count fails the test.
			Assert.Equal(1, EngineHost.ExceptionCount);
		}

		// J1: the battle tutorial played to its end (the player reads its popups) leads to the main scene; a floor built there
		// is restored by the next start, which goes straight to the main scene.
		[Fact]
		public void StartAfterTheBattleTutorialRestoresTheStoredTower()
		{
			GameServer.EnsureStarted();
			string device = GameData.NewFolder();
			NewProcess(device);
			GameData.Start(() => Application.loadedLevel == 1 && FloorManager.GetFloorController(16) != null);
			// ReadPopup always answers true: it only taps shown popups while the condition is
			// polled. The message lists the state when the wait runs out.
			Assert.True(EngineHost.RunUntil(() => ReadPopup() && Application.loadedLevel == 2 && FloorManager.GetFloorController(10) != null, 4000),
				"level " + Application.loadedLevel + " mode " + ApplicationDataManager.AppData.GameMode + " pause " + ApplicationDataManager.AppData.IsPause
				+ " enemy " + (BattleController.Instance != null && BattleController.Instance.Enemy != null ? BattleController.Instance.Enemy.Position.ToString() : "-")
				+ " timeScale " + Time.timeScale + " exceptions " + EngineHost.ExceptionCount);
			Assert.True(TutorialManager.IsFinishBattleTutorial());
			EngineHost.RunFrames(2);
			Assert.True(FloorManager.Instance.BuildFloor("food01", false));
			Assert.Equal(1, EngineHost.ExceptionCount);

			// Empties the engine again but keeps the device folder, so the stored tower stays.
			GameData.NewFolder();
			NewProcess(device);
			GameData.Start(() => Application.loadedLevel == 2 && FloorManager.GetFloorController(11) != null);
			EngineHost.RunFrames(30);

			Assert.Equal(2, FloorManager.FloorCount);
			Assert.Equal("food01", FloorManager.GetFloorData(11).FloorId);
			Assert.NotNull(FloorManager.GetFloorController(11));
			// The start that restores the stored tower must raise none.
			Assert.Equal(0, EngineHost.ExceptionCount);
		}

		// A new process on the device: GameData.NewFolder emptied the engine, databases and tables; the game's data is new too.
		static void NewProcess(string device)
		{
			// Points the game's data at the device folder.
			Environment.SetEnvironmentVariable("CRAZYTOWER_DATA_PATH", device);
			// A new ApplicationData, so nothing of the last process is carried in memory.
			ApplicationDataManager.AppData = new ApplicationData();
		}

		// The player taps the next button of a popup that is shown.
		static bool ReadPopup()
		{
			UIPopUpMenu popup = UIController.Instance != null ? UIController.Instance.popup : null;
			if (popup != null && !popup.IsHidden)
			{
				popup.nextButton.button.Tap();
			}
			// Always true, so it never ends a wait by itself.
			return true;
		}
	}
}
