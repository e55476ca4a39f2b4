using System.Linq;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	// The developer's debug menu draws with Unity's immediate GUI, whose buttons never report a tap on the stand-in:
	// the tests call what those buttons call.
	public class DebugToolTests
	{
		static T Debugger<T>(string label) where T : ZDDebugger
		{
			T debugger = DebugManager.Instance.gameObject.AddComponent<T>();
			debugger.LabelName = label;
			DebugManager.Instance.EntryDebugger(debugger);
			return debugger;
		}

		// J35: the debug menu, made on first use and kept across scene loads, holds its debuggers; each draws its page from
		// the running tower (its floors and monster room, the monster, the tutorial flags, the raid cheats, the next event)
		// without fault. The floor page's buttons drop a dropping in the monster room (kept in the save) and turn it to a
		// coin; the monster page's raise and lower the monster's level.
		[Fact]
		public void TheDebugMenuDrawsEachPageFromTheTowerAndItsButtonsWork()
		{
			MonsterRoomController room = MonsterTests.StartWithRoom(MonsterTests.Hatched(0));
			Assert.True(FloorManager.Instance.BuildFloor("residential001", false, true));
			EngineHost.RunFrames(60);
			int exceptions = EngineHost.ExceptionCount;
			DebugManager menu = DebugManager.Instance;
			ZDDebugger[] pages = { Debugger<FloorDebugger>("Floor"), Debugger<MonsterDebugger>("Monster"), Debugger<TutorialDebugger>("Tutorial"),
				Debugger<RaidDebugger>("Raid"), Debugger<EventDebugger>("Event"), Debugger<LuckyTimeDebugger>("LuckyTime") };
			EngineHost.RunFrames(2);
			foreach (ZDDebugger page in pages)
			{
				page.DebugDraw();
			}
			Application.LoadLevel(2);
			Assert.True(EngineHost.RunUntil(() => MonsterManager.GetMonster(9) != null && MonsterManager.GetMonster(9).IsModelLoad, 900));
			Assert.Same(menu, DebugManager.Instance);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);

			room = (MonsterRoomController)FloorManager.GetFloorController(9);
			int droppings = room.FecesPointObject.Count(f => f != null);
			room.PlacementFeces(0);
			Assert.Equal(droppings + 1, room.FecesPointObject.Count(f => f != null));
			Assert.Equal(droppings + 1, CrazyTowerDatabaseHelper.Instance.SelectMonsterFeces(9, false).Count);
			foreach (MonsterFeces feces in room.FecesPointObject.Where(f => f != null))
			{
				feces.DebugChangeCoin();
				tk2dSprite sprite = feces.GetComponentInChildren<tk2dSprite>();
				Assert.Equal("feces_coin", sprite.collection.spriteNames[sprite.spriteId]);
			}
			MonsterController monster = MonsterManager.GetMonster(9);
			int level = monster.Level;
			monster.LevelUp();
			Assert.Equal(level + 1, monster.Level);
			monster.LevelDown();
			monster.LevelDown();
			Assert.Equal(System.Math.Max(1, level - 1), monster.Level);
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
			CrazyTowerDatabase.DatabaseFactory.CloseDatabase();
			Assert.All(TutorialLibrary.dataList.Values, data => Assert.True(TutorialManager.IsFinish(data.DataKey), data.DataKey));
			Assert.True(TutorialManager.IsFinishBusinessTutorial());
			Assert.False(TutorialManager.IsLockBreeding());

			TutorialManager.AllReset();
			CrazyTowerDatabase.DatabaseFactory.CloseDatabase();
			Assert.All(TutorialLibrary.dataList.Values, data => Assert.False(TutorialManager.IsFinish(data.DataKey), data.DataKey));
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

			Assert.Equal(jewel + 10000, app.CurrentJewel);
			Assert.Equal(string.Format("{0:#,0}", jewel + 10000), UIMenuBar.Instance.jewelText.Text);
			Assert.Equal(stones.Select(n => n + 10), CrazyTowerDatabaseHelper.Instance.SelectEvolutionStone());
			Assert.True(app.LuckyTime > 9f);
			Assert.False(Object.FindObjectOfType<UILuckyTimeButton>().IsHidden);
			Assert.True(FloorManager.GetFloorData(11).IsEvent());
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}
	}
}
