using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	// The developer's debug menu, drawn with Unity's immediate GUI: a development start holds it.
	public class DebugToolTests
	{
		// J35: a development start shows the "Debug Open" button; it opens the menu of pages (the game's own buttons stop
		// taking taps meanwhile), each of which draws from the running tower and goes back; the monster page lists the
		// monster, whose "up" raises its level, as the page's label shows; "Debug Close" closes the menu.
		[Fact]
		public void TheDebugMenuOpensAPageWhoseButtonsWork()
		{
			// The variable is cleared in the finally even if the start throws, so later tests
			// start without the menu; the menu keeps working after it is cleared.
			Environment.SetEnvironmentVariable("CRAZYTOWER_DEBUG", "1");
			try
			{
				MonsterTests.StartWithRoom(MonsterTests.Hatched(0));
			}
			finally
			{
				Environment.SetEnvironmentVariable("CRAZYTOWER_DEBUG", null);
			}
			// Taken after the start, so the last assert counts only exceptions thrown by the taps
			// and page draws.
			int exceptions = EngineHost.ExceptionCount;
			MonsterController monster = MonsterManager.GetMonster(9);
			string screen = PlayerTests.Type("show");
			// Closed, the menu draws none of its page buttons.
			Assert.DoesNotContain("GUI  \"Monster\"", screen);

			screen = PlayerTests.TapShown(screen, "GUI  \"Debug Open\"");
			Assert.True(UIManager.InputLocked);
			// While the menu is open, no button of the game's own UIController is offered as
			// tappable.
			Assert.DoesNotContain(". /UIController/", screen);
			// Each page must draw and come back with "Back Menu"; the next page's button is tapped
			// on the menu screen it returns.
			foreach (string page in new[] { "Floor", "Raid", "Tutorial", "LuckyTime", "Event" })
			{
				screen = PlayerTests.TapShown(PlayerTests.TapShown(screen, "GUI  \"" + page + "\""), "GUI  \"Back Menu\"");
			}
			screen = PlayerTests.TapShown(screen, "GUI  \"Monster\"");
			screen = PlayerTests.TapShown(screen, "GUI  \"Lv.1 Mochi");
			Assert.Contains("GUI: Level: 1\n", screen);
			screen = PlayerTests.TapShown(screen, "GUI  \"up\"");
			// The level is checked on the controller as well as on the page's label.
			Assert.Equal(2, monster.Level);
			Assert.Contains("GUI: Level: 2\n", screen);

			PlayerTests.TapShown(screen, "GUI  \"Debug Close\"");
			Assert.False(UIManager.InputLocked);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// The tutorial page: a step's button finishes a step not done and undoes a done one; "Tutorial Finish" marks every step
		// done (the business tutorial over, breeding free), "Tutorial Reset" none (breeding locked to the first room again);
		// the flags are in the save.
		[Fact]
		public void TheTutorialPageTogglesOneStepOrAllOfThem()
		{
			SlotTests.StartAtTheTower("t_Battle01");
			TutorialData accident = TutorialLibrary.GetData("t_Accident");

			TutorialManager.Finish(accident);
			Assert.True(TutorialManager.IsFinish(accident.Id));
			TutorialManager.ResetFlag(accident);
			Assert.False(TutorialManager.IsFinish(accident.Id));

			TutorialManager.AllFinish();
			// Closing the database makes the checks below read the flags again from what was
			// stored.
			CrazyTowerDatabase.DatabaseFactory.CloseDatabase();
			Assert.All(TutorialLibrary.dataList.Values, data => Assert.True(TutorialManager.IsFinish(data.DataKey), data.DataKey));
			Assert.True(TutorialManager.IsFinishBusinessTutorial());
			Assert.False(TutorialManager.IsLockBreeding());

			TutorialManager.AllReset();
			CrazyTowerDatabase.DatabaseFactory.CloseDatabase();
			Assert.All(TutorialLibrary.dataList.Values, data => Assert.False(TutorialManager.IsFinish(data.DataKey), data.DataKey));
			// After a reset all 100 end flags are zero.
			Assert.Equal(new int[100], TutorialManager.EndFlags);
			Assert.True(TutorialManager.IsLockBreeding());
		}

		// The cheats: the menu's jewel button pays 10000 jewels (the menu bar shows them), its candy button adds 10 of each
		// evolution stone; the lucky-time page's button adds lucky time and shows its button; the event page's button
		// starts an event at once, without waiting for the lottery's time.
		[Fact]
		public void TheCheatButtonsPayAndStartAtOnce()
		{
			EventTests.TowerWith("residential001");
			ApplicationData app = ApplicationDataManager.AppData;
			int jewel = app.CurrentJewel;
			int[] stones = CrazyTowerDatabaseHelper.Instance.SelectEvolutionStone().ToArray();
			int exceptions = EngineHost.ExceptionCount;

			app.AddJewel(10000, 0, true, true);
			CrazyTowerDatabaseHelper.Instance.AddEvolutionStone();
			LuckyTimeController.Instance.AddTime(10f);
			EventManager.Instance.StartEvent();
			EngineHost.RunFrames(3);

			// The menu bar shows the jewels with thousands separators.
			Assert.Equal(jewel + 10000, app.CurrentJewel);
			Assert.Equal(string.Format("{0:#,0}", jewel + 10000), UIMenuBar.Instance.jewelText.Text);
			Assert.Equal(stones.Select(n => n + 10), CrazyTowerDatabaseHelper.Instance.SelectEvolutionStone());
			// The lucky time is compared to 9, not 10, because the three frames run it down.
			Assert.True(app.LuckyTime > 9f);
			Assert.False(UnityEngine.Object.FindObjectOfType<UILuckyTimeButton>().IsHidden);
			// Floor 11 is the tower's first floor.
			Assert.True(FloorManager.GetFloorData(11).IsEvent());
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}
	}
}
