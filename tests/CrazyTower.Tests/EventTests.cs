using System;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class EventTests
	{
		// The tower past the business tutorial (floor events run only then) with the given floors quick-built.
		internal static void TowerWith(params string[] floorIds)
		{
			// Passing these four steps ends the business tutorial.
			SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart", "t_Slothowto", "t_FinishBusiness");
			foreach (string id in floorIds)
			{
				Assert.True(FloorManager.Instance.BuildFloor(id, false, true));
			}
			// The top floor is BaseFloor plus the number built; even a quick build takes frames
			// before the floor is normal.
			int top = FloorManager.BaseFloor + floorIds.Length;
			Assert.True(EngineHost.RunUntil(() => FloorManager.GetFloorData(top) != null && FloorManager.GetFloorData(top).IsNormal(), 600));
			EngineHost.RunFrames(2);
		}

		// The next lottery's time (EventManager's, as the database keeps it) passed the given seconds ago; a frame runs.
		static void LotteryDue(int secondsAgo)
		{
			EventManager.Instance.StartTime = DateTime.Now.AddSeconds(-secondsAgo);
			EngineHost.RunFrames(2);
		}

		static Transform Criminal(int floor)
		{
			return FloorManager.GetFloorController(floor).transform.Find("CriminalEventAvatar");
		}

		// J15: the lottery's time passed (more than one lottery period ago, 180 s): an event starts on the tower's one floor
		// (its suspect stands there, the database keeps it); the player's tap settles it for the table's 2 jewels, and the
		// shutter comes down; when its animation closes, the suspect and the shutter are gone, the event count drops, and
		// the accident's tutorial step starts.
		[Fact]
		public void AnEventComesWhenDueAndATapSettlesIt()
		{
			TowerWith("residential001");
			FloorData floor = FloorManager.GetFloorData(11);
			FloorController controller = FloorManager.GetFloorController(11);
			int exceptions = EngineHost.ExceptionCount;

			// 200 s is more than the 180 s lottery period.
			LotteryDue(200);

			Assert.True(floor.IsEvent());
			Assert.NotNull(Criminal(11));
			int running = EventManager.EventCount;
			Assert.Equal("event01", Assert.Single(CrazyTowerDatabaseHelper.Instance.SelectEventData(0)).ID);
			// The next lottery is set about a period ahead; 170 allows for the time the frames
			// took.
			Assert.True(EventManager.Instance.StartTime > DateTime.Now.AddSeconds(170));
			int jewel = ApplicationDataManager.AppData.CurrentJewel;

			controller.TapFloorButton();
			EngineHost.RunFrames(2);

			Assert.Equal(jewel + 2, ApplicationDataManager.AppData.CurrentJewel);
			Assert.True(floor.IsNormal());
			Assert.Empty(CrazyTowerDatabaseHelper.Instance.SelectEventData(0));
			Assert.NotNull(controller.transform.Find("Shutter(Clone)"));
			// The accident's tutorial step waits for the shutter's animation to end.
			Assert.False(TutorialManager.Instance.IsCurrentHelp("t_Accident"));

			// 90 frames leave time for the shutter's animation to close.
			EngineHost.RunFrames(90);

			Assert.Null(Criminal(11));
			Assert.Null(controller.transform.Find("Shutter(Clone)"));
			Assert.Equal(running - 1, EventManager.EventCount);
			Assert.True(TutorialManager.Instance.IsCurrentHelp("t_Accident"));
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// A running event lasts: the next start restores it on its floor from the database, and a tap there still pays.
		[Fact]
		public void ARunningEventIsRestoredByTheNextStart()
		{
			TowerWith("residential001");
			LotteryDue(1);
			Assert.True(FloorManager.GetFloorData(11).IsEvent());

			Restart();

			Assert.True(EngineHost.RunUntil(() => Criminal(11) != null, 300));
			Assert.True(FloorManager.GetFloorData(11).IsEvent());
			int jewel = ApplicationDataManager.AppData.CurrentJewel;
			FloorManager.GetFloorController(11).TapFloorButton();
			EngineHost.RunFrames(2);
			Assert.Equal(jewel + 2, ApplicationDataManager.AppData.CurrentJewel);
			Assert.Equal(0, EngineHost.ExceptionCount);
		}

		// A start whose stored lottery time passed more than a period ago (the player was away 200 s) draws at once.
		[Fact]
		public void AnOverdueLotteryDrawsAtTheNextStart()
		{
			TowerWith("residential001");
			// The stored next lottery time is more than a period in the past.
			CrazyTowerDatabaseHelper.Instance.InsertNextEventTime(DateTime.Now.AddSeconds(-200));

			Restart();

			// Only 60 frames: the draw comes with the start, not after a fresh period.
			Assert.True(EngineHost.RunUntil(() => FloorManager.GetFloorData(11) != null && FloorManager.GetFloorData(11).IsEvent(), 60));
			Assert.NotNull(Criminal(11));
		}

		// The lottery's rules: no event before the business tutorial is over; and a shop's event, whose target is one of its
		// clerks, does not start on a shop without clerks: the lottery is drawn again a period later, a time the database keeps.
		[Fact]
		public void TheLotteryNeedsTheBusinessTutorialAndAClerkForAShopEvent()
		{
			SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart", "t_Slothowto");
			Assert.True(FloorManager.Instance.BuildFloor("residential001", false, true));
			Assert.True(EngineHost.RunUntil(() => FloorManager.GetFloorData(11) != null && FloorManager.GetFloorData(11).IsNormal(), 600));
			// Due one second ago, yet no event starts while the business tutorial runs.
			LotteryDue(1);
			Assert.True(FloorManager.GetFloorData(11).IsNormal());

			// A fresh tower past the business tutorial with one shop that has no clerks.
			TowerWith("food01");
			LotteryDue(1);

			Assert.True(FloorManager.GetFloorData(11).IsNormal());
			Assert.Null(Criminal(11));
			DateTime next = EventManager.Instance.StartTime;
			// Redrawn a period from now: between 170 and 180 s ahead.
			Assert.InRange((next - DateTime.Now).TotalSeconds, 170, 180);
			Assert.Equal(next, CrazyTowerDatabaseHelper.Instance.SelectNextEventTime());
		}

		// The roof's build button and the booth battles (the emergency missions, the floor-event kind of mission): before the
		// battle tutorial's last step it does nothing; then it opens the build menu while the tower is smaller than the first
		// booth battle's opening (5 floors), and from there on, while that battle is not won, it opens (after the alarm) that
		// battle in place of the build menu.
		[Fact]
		public void TheRoofOpensAnUnwonBoothBattleBeforeTheBuildMenu()
		{
			SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart", "t_Slothowto", "t_LuckyTime4", "t_FinishBusiness", "t_EmergencyA");
			int exceptions = EngineHost.ExceptionCount;
			RoofController.Instance.build.button.Tap();
			EngineHost.RunFrames(2);
			// Before "t_FinishBattle" the tap opens nothing.
			Assert.False(UIController.IsOpenMenu);

			TutorialManager.Finish("t_FinishBattle");
			RoofController.Instance.build.button.Tap();
			Assert.True(EngineHost.RunUntil(() => UIController.IsOpenMenu, 600));
			Assert.Equal("BuildMenuPanel", UIController.Instance.CurrentPanel);
			// The build menu is closed first, so the next tap has to open a menu of its own.
			GameObject.Find("/UIController/CloseButton").GetComponent<UIButton>().Tap();
			BuildFiveFloors();
			RoofController.Instance.build.button.Tap();

			// 300 frames leave time for the alarm before the battle's panel opens.
			Assert.True(EngineHost.RunUntil(() => UIController.IsOpenMenu, 300));
			Assert.Equal("BattleInfoPanel", UIController.Instance.CurrentPanel);
			MissionData booth = MissionLibrary.GetData(UIController.Instance.CurrentID);
			Assert.Equal(DataTable.EventData.TYPE_EVENT, booth.Type);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// Five floors built at once: the tower of the first booth battle (emergency mission 1 opens at FloorCount 6).
		internal static void BuildFiveFloors()
		{
			// Floors 11 to 15; each must be finished before the next is built on top of it.
			for (int floor = 11; floor <= 15; floor++)
			{
				Assert.True(FloorManager.Instance.BuildFloor("food01", false, true));
				Assert.True(EngineHost.RunUntil(() => FloorManager.GetFloorData(floor) != null && FloorManager.GetFloorData(floor).IsNormal(), 300));
			}
		}

		// The next start of the game in this process, as a new process would find it (TitleMove empties what a run filled).
		internal static void Restart()
		{
			// TitleMove is added before the reset; it empties what this run filled in the game's
			// state.
			new GameObject("TitleMove").AddComponent<TitleMove>();
			EngineHost.Reset();
			// The start is done once scene 2 is loaded, the tower has floors and the slot exists.
			GameData.Start(() => Application.loadedLevel == 2 && FloorManager.FloorList.Count > 1 && Slot.Instance != null, 600);
			EngineHost.RunFrames(2);
		}
	}
}
