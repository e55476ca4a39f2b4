using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class HudTests
	{
		static UIController UI
		{
			get { return UIController.Instance; }
		}

		static float CameraY
		{
			get { return Camera.main.transform.position.y; }
		}

		internal static void Tap(UIButton button)
		{
			button.Tap();
			EngineHost.RunFrames(2);
		}

		internal static UIButton Button(string path)
		{
			return GameObject.Find(path).GetComponent<UIButton>();
		}

		// J18: two shops without clerks need the player: the to-do button shows 2; each tap takes the camera to the next of
		// them in turn. The upper button takes it to the roof, the entrance button (its indicator: the elevator waits, OK)
		// back down to the elevator on the ground.
		[Fact]
		public void TheHudButtonsTakeTheCameraWhereItIsNeeded()
		{
			EventTests.TowerWith("food01", "food02");
			// Wait up to 60 frames for the to-do count to reach the two shops without clerks.
			Assert.True(EngineHost.RunUntil(() => FloorManager.Instance.ToDoCount == 2, 60));
			EngineHost.RunFrames(2);
			UISpriteGroupButton todo = UnityEngine.Object.FindObjectOfType<UITodoButton>().GetComponent<UISpriteGroupButton>();
			int first = (int)FloorManager.Instance.ToDoList[0];
			int exceptions = EngineHost.ExceptionCount;
			Assert.False(todo.IsHidden());
			Assert.Equal("2", todo.button.Text);

			Tap(todo.button);
			EngineHost.RunFrames(60);
			// The camera stops 0.08 below the position computed for the entry plus 2.
			Assert.Equal(FloorManager.CalcFloorPosition(first + 2) - 0.08f, CameraY, 2);
			Tap(todo.button);
			EngineHost.RunFrames(60);
			// 3 - first is the other entry, as the two entries here add up to 3.
			Assert.Equal(FloorManager.CalcFloorPosition(3 - first + 2) - 0.08f, CameraY, 2);

			Tap(UI.upperButon.GetComponent<UIButton>());
			EngineHost.RunFrames(60);
			Assert.Equal(InputManipulation.MoveCameraHigherY, CameraY, 2);

			Tap(Button("/UIController/MenuBar/EntranceButton"));
			// The entrance button snaps the camera exactly to 0, with no glide, so the comparison
			// is exact.
			Assert.Equal(0f, CameraY);
			Assert.Equal("OK", GameObject.Find("/UIController/MenuBar/EntranceButton/Indicator").GetComponent<SpriteText>().Text);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J18: a tower past the tutorial and before its first rank-up starts with the mission button: its tap opens the help
		// entry on building, what a new player does next. The build that raises the rank (the 5th floor, from the roof's build
		// menu) brings the rank-up screen, which takes the button away, also from the next start.
		[Fact]
		public void TheMissionButtonOpensTheBuildHelpUntilTheFirstRankUp()
		{
			EventTests.TowerWith("residential001", "residential002", "food01", "food02");
			TutorialManager.Finish("t_FinishBattle");
			TutorialManager.Finish("t_ApartmentB");
			TutorialManager.Finish("t_SelectRestaurantA");
			int exceptions = EngineHost.ExceptionCount;

			string screen = PlayerTests.TapShown(PlayerTests.Type("show"), "/UIController/MissionButton(Clone)");

			Assert.Equal("HelpMenuPanel", UI.CurrentPanel);
			Assert.Contains("/HelpMenuPanel/Title: Help Build Title", screen);
			Assert.Contains("/HelpMenuPanel/Text: Help Build Text", screen);
			Tap(Button("/UIController/CloseButton"));
			Tap(RoofController.Instance.build.button);
			// The build menu may take a few frames to open, so this waits up to 300 frames.
			Assert.True(EngineHost.RunUntil(() => UIController.IsOpenMenu, 300));
			Tap(Button("BuildMenuPanel/Residential/Button"));
			Assert.Equal("RankUpMenuPanel", UI.CurrentPanel);
			Tap(UnityEngine.Object.FindObjectOfType<UIRankUpMenuController>().next.button);

			Assert.DoesNotContain("MissionButton", PlayerTests.Type("show"));
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
			// After a restart the button must still be gone, so its removal was saved.
			EventTests.Restart();
			Assert.DoesNotContain("MissionButton", PlayerTests.Type("show"));
		}

		// The menu button opens the main menu only once the business tutorial is over (before, a popup says it is locked), as
		// the menu bar's jewel button the jewel shop; the main menu's buttons show their labels; an open menu swaps the menu
		// and upper buttons for the close button, which closes it and swaps them back.
		[Fact]
		public void TheMenuButtonOpensTheMainMenuAfterTheBusinessTutorialAndTheCloseButtonClosesIt()
		{
			SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart", "t_Slothowto");
			UISpriteGroupButton menu = GameObject.Find("/UIController/MenuBar/MenuButton").GetComponent<UISpriteGroupButton>();
			Tap(menu.button);
			Assert.False(UIController.IsOpenMenu);
			Assert.Equal("Lock Menu Button Title", UI.popup.titleLabel.Text);
			Tap(UI.popup.nextButton.button);
			Tap(UIMenuBar.Instance.jewelButton);
			// Before the business tutorial the jewel button opens nothing either.
			Assert.False(UIController.IsOpenMenu);

			TutorialManager.Finish("t_FinishBusiness");
			Tap(menu.button);
			Assert.Equal("MainMenuPanel", UI.CurrentPanel);
			foreach (UIMenuButton button in UnityEngine.Object.FindObjectOfType<UIMainMenuController>().buttons)
			{
				string label = button.transform.Find("Label").GetComponent<SpriteText>().Text;
				// A label starting with "Missing Key" or still holding a "{" placeholder means its
				// text key or format arguments failed.
				Assert.False(label.StartsWith("Missing Key") || label.Contains("{"), button.name + " shows " + label);
			}
			Assert.True(menu.IsHidden());
			Assert.True(UI.upperButon.GetComponent<UIButton>().IsHidden());
			Assert.False(UI.IsHiddenCloseButton());

			Tap(Button("/UIController/CloseButton"));

			Assert.False(UIController.IsOpenMenu);
			Assert.False(menu.IsHidden());
			Assert.False(UI.upperButon.GetComponent<UIButton>().IsHidden());
			Assert.True(UI.IsHiddenCloseButton());
			Tap(UIMenuBar.Instance.jewelButton);
			Assert.Equal("JewelMenuPanel", UI.CurrentPanel);
		}

		// The main menu's rows: the help row asks first and then opens the help page; the clerk row waits while a dimension's
		// tower loads (a popup says so) and opens the clerk menu once it is loaded.
		[Fact]
		public void TheMainMenuRowsOpenTheHelpPageOrWaitForTheTower()
		{
			SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart", "t_Slothowto", "t_FinishBusiness");
			List<string> urls = new List<string>();
			// Substring(9) drops the 9 characters of "OpenURL: ", leaving only the URL.
			Action<LogType, string> logged = (type, message) => { if (message.StartsWith("OpenURL: ")) urls.Add(message.Substring(9)); };
			Tap(Button("/UIController/MenuBar/MenuButton"));
			Tap(Button("MainMenuPanel/HelpButton/Button"));
			Assert.Equal("Open URL Title", UI.popup.titleLabel.Text);
			// The handler is attached only around the tap and removed in finally, so a failing tap
			// does not leave it on the static event for later tests.
			Debug.Logged += logged;
			try
			{
				Tap(UI.popup.nextButton.button);
			}
			finally
			{
				Debug.Logged -= logged;
			}
			Assert.Equal(new[] { "http://203.0.113.10/tower/help.html" }, urls);
			Assert.True(UI.popup.IsHidden);

			MoveTowerDimension.Instance.IsDimMovable = false;	// as while a dimension's tower loads
			Tap(Button("MainMenuPanel/ClerkButton/Button"));
			Assert.Equal("MainMenuPanel", UI.CurrentPanel);
			Assert.Equal("Wait Tower Load Text2", UI.popup.messageLabel.Text);
			Tap(UI.popup.nextButton.button);

			MoveTowerDimension.Instance.IsDimMovable = true;
			Tap(Button("MainMenuPanel/ClerkButton/Button"));
			Assert.Equal("ClerkMenuPanel", UI.CurrentPanel);
		}

		// J18: in a battle the speed button doubles the boss's climb and shows the fast icon; a second tap turns it back; a
		// jewel won meanwhile waits off the menu bar; with the battle's result the button goes, on its normal icon, and the
		// jewels show.
		[Fact]
		public void TheSpeedButtonDoublesTheBattleAndTheResultResetsIt()
		{
			SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart", "t_Slothowto", "t_FinishBusiness", "t_EmergencyA", "t_BattleA", "t_BattleB",
				"t_BattleC", "t_levelupticketA", "t_Crane");
			Assert.True(FloorManager.Instance.BuildFloor("residential001", false, true));
			EngineHost.RunFrames(60);
			int exceptions = EngineHost.ExceptionCount;
			UI.CallMenu("BattleInfoPanel", 0);
			EngineHost.RunFrames(2);
			Tap(UnityEngine.Object.FindObjectOfType<UIBattleInfoController>().attackButton.button);
			Assert.True(EngineHost.RunUntil(() => BattleController.Instance.IsBattle, 600));
			UISpriteGroupButton speed = UnityEngine.Object.FindObjectOfType<UIGameSpeedButton>().GetComponent<UISpriteGroupButton>();
			tk2dSprite icon = speed.transform.Find("Icon").GetComponent<tk2dSprite>();
			Func<string> iconName = () => icon.collection.spriteNames[icon.spriteId];
			EnemyController enemy = BattleController.Instance.Enemy;
			// The climb is the enemy's rise over 20 frames, measured while those frames run.
			Func<float> climb = () => { float y = enemy.Position.y; EngineHost.RunFrames(20); return enemy.Position.y - y; };
			Assert.False(speed.IsHidden());
			Assert.Equal("gameSpeedButton1", iconName());
			float normal = climb();

			Tap(speed.button);
			Assert.Equal("gameSpeedButton2", iconName());
			// Fast speed doubles the climb over the same 20 frames, to 3 decimal places.
			Assert.Equal(2 * normal, climb(), 3);
			Tap(speed.button);
			Assert.Equal(normal, climb(), 3);
			// The third tap turns fast speed on again, so the check after the result shows that
			// the result resets it.
			Tap(speed.button);

			string shown = UIMenuBar.Instance.jewelText.Text;
			ApplicationDataManager.AppData.AddJewel(3, 0, true, true);
			EngineHost.RunFrames(3);
			// A jewel won mid-battle leaves the menu bar's label as it was until the battle ends.
			Assert.Equal(shown, UIMenuBar.Instance.jewelText.Text);
			// Up to 3000 frames for the battle to end; the button hides with its result.
			Assert.True(EngineHost.RunUntil(() => speed.IsHidden(), 3000));
			EngineHost.RunFrames(3);

			Assert.Equal("gameSpeedButton1", iconName());
			Assert.Equal(ApplicationDataManager.AppData.CurrentJewel.ToString(), UIMenuBar.Instance.jewelText.Text);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J18/J32: the mission list's tutorial step: its popup pauses the game; once read, the guide mark stands on the first
		// mission (at the step's offset, its arrow turned by the step's angle and moving) and the board shows the step's text;
		// the tap on that mission ends the step: mark and board go, and the step is done.
		[Fact]
		public void AStepsMarkAndBoardStayOnItsTargetUntilItsTapEndsIt()
		{
			SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart", "t_Slothowto", "t_FinishBusiness", "t_EmergencyA", "t_BattleA");
			// Battle 1 is stored as attacked and won, and the restart loads the tower with that
			// record.
			BattleScoreData crisis = CrazyTowerDatabaseHelper.Instance.SelectBattleInfo(1);
			crisis.Attack = crisis.Win = 1;
			CrazyTowerDatabaseHelper.Instance.InsertBattleInfo(crisis);
			EventTests.Restart();
			Tap(Button("/UIController/HunttingButton"));
			Assert.True(ApplicationDataManager.AppData.IsPause);
			Assert.Null(UnityEngine.Object.FindObjectOfType<UIHelpMark>());
			int exceptions = EngineHost.ExceptionCount;

			Tap(UI.popup.nextButton.button);

			Transform first = UnityEngine.Object.FindObjectOfType<UIMissionListController>().uiScrollList.GetObject(0).transform;
			UIHelpMark mark = UnityEngine.Object.FindObjectOfType<UIHelpMark>();
			Transform arrow = mark.transform.Find("HelpArrow");
			Assert.False(ApplicationDataManager.AppData.IsPause);
			Assert.False(mark.IsHidden);
			Assert.Same(first, mark.transform.parent);
			Assert.Equal(new Vector3(0.3f, 0.1f, -1f), mark.transform.localPosition);
			Assert.Equal(270f, arrow.localRotation.eulerAngles.z, 3);
			Assert.False(arrow.GetComponent<tk2dSprite>().IsHidden());
			Assert.Equal("Tap a mission to fight its boss", UI.tutorialBoard.label.Text);
			Assert.False(UI.tutorialBoard.label.IsHidden());
			EngineHost.RunFrames(10);
			// After 10 frames the arrow has moved off x = 0, which shows it is animating.
			Assert.NotEqual(0f, arrow.localPosition.x);

			first.GetComponent<UIListButton>().Tap();
			EngineHost.RunFrames(2);

			Assert.True(mark.IsHidden);
			Assert.True(arrow.GetComponent<tk2dSprite>().IsHidden());
			Assert.Null(mark.transform.parent);
			Assert.True(UI.tutorialBoard.label.IsHidden());
			Assert.True(TutorialManager.IsFinish("t_BattleB"));
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J32: the business tutorial's end panel (TutorialManager opens it for the step's start): its labels give the step's
		// reward, the step is done, the save goes up to the server; its next button closes it and checks the partner links.
		[Fact]
		public void TheBusinessTutorialsEndPanelSavesToTheServerAndCloses()
		{
			SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart", "t_Slothowto");
			// The server keeps each upload as saves/<GUID>.zip in its data folder; the file must
			// not exist before the step.
			string save = System.IO.Path.Combine(GameServer.DataPath, "saves", CrazyTowerDatabaseHelper.Instance.SelectGUID() + ".zip");
			Assert.False(System.IO.File.Exists(save));
			int exceptions = EngineHost.ExceptionCount;

			TutorialManager.Instance.StartTutorial("t_FinishBusiness");
			EngineHost.RunFrames(2);

			Assert.Equal("TutorialEndMenuPanel", UI.CurrentPanel);
			UITutorialEndMenuController end = UnityEngine.Object.FindObjectOfType<UITutorialEndMenuController>();
			Assert.Equal("Tutorial Bonus Coin 5000", end.coinLabel.Text);
			Assert.Equal("Tutorial Bonus Jewel 10", end.jewelLabel.Text);
			Assert.True(TutorialManager.IsFinishBusinessTutorial());
			// The upload is asynchronous, so this waits up to 600 frames for the file to appear.
			Assert.True(EngineHost.RunUntil(() => System.IO.File.Exists(save), 600));

			Tap(end.next.button);

			Assert.False(UIController.IsOpenMenu);
			Assert.NotNull(ApplicationDataManager.Instance.GetComponent<BRITERENUrlScheme>());
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}
	}
}
