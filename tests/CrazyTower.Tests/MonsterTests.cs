using System;
using System.Linq;
using CrazyTowerDatabase;
using GameTables;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class MonsterTests
	{
		// Tutorial steps of a player past the breeding tutorial (the slot's and the stock's popups too).
		internal static readonly string[] BreedingDone = { "t_Battle01", "t_Sellstart", "t_Slothowto", "t_StockfinishA", "t_StockfinishB",
			"t_BreedingStart", "t_BreedingBuyEgg", "t_BreedingHatching", "t_BreedingHelp1", "t_BreedingHelp2", "t_BreedingCleaning1",
			"t_BreedingCleaning2", "t_BreedingEnd" };

		internal static UIPopUpMenu Popup
		{
			get { return UIController.Instance.popup; }
		}

		// The player reads the popup shown and taps its first button (YES, or OK where it is the only one); returns its title.
		internal static string Read()
		{
			Assert.False(Popup.IsHidden, "no popup is shown");
			string title = Popup.nowData.title;
			Popup.nextButton.button.Tap();
			// Three frames let the popup close and whatever it leads to begin.
			EngineHost.RunFrames(3);
			return title;
		}

		// The player declines the popup shown (NO).
		internal static string Decline()
		{
			Assert.False(Popup.IsHidden, "no popup is shown");
			string title = Popup.nowData.title;
			Popup.backButton.button.Tap();
			EngineHost.RunFrames(3);
			return title;
		}

		internal static void Tap(UIButton button)
		{
			button.Tap();
			EngineHost.RunFrames(3);
		}

		internal static T Panel<T>(string name) where T : Component
		{
			// GameObject.Find sees only active objects, so the panel must be open when this is
			// called.
			return GameObject.Find("/UIController/MenuSystem/" + name).GetComponent<T>();
		}

		// The game started on a fresh device past the breeding tutorial, with the first monster room (floor 9) open and holding
		// what an earlier run stored: the given monster (none: an empty room); store() adds what else that run left.
		internal static MonsterRoomController StartWithRoom(MonsterStatus? monster, Action store = null)
		{
			// The save is written before the game reaches the tower scene, so the tower loads it
			// as an earlier run's state.
			GameServer.EnsureStarted();
			GameData.NewFolder();
			LibraryTests.LoadTables();
			foreach (string key in BreedingDone)
			{
				TutorialManager.Finish(key);
			}
			// Room 1 is the room on floor 9.
			CrazyTowerDatabaseHelper.Instance.UnlockMonsterRoom(1);
			if (monster.HasValue)
			{
				CrazyTowerDatabaseHelper.Instance.UpdateMonsterStatus(monster.Value, 9);
			}
			store?.Invoke();
			// Scene 2 is the tower. With a monster, the wait also covers its model loading,
			// bounded at 900 frames.
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevel == 2 && FloorManager.GetFloorController(9) != null
				&& (!monster.HasValue || (MonsterManager.GetMonster(9) != null && MonsterManager.GetMonster(9).IsModelLoad)), 900));
			EngineHost.RunFrames(2);
			return (MonsterRoomController)FloorManager.GetFloorController(9);
		}

		// A monster of the table as a hatched one is stored: named, at the given level, rested, tension high, with no support
		// skill (0: only an evolution gives one).
		internal static MonsterStatus Hatched(int id, int level = 1)
		{
			MonsterStatus status = new MonsterStatus(id);
			// Level defaults to 1. Tension 299 is one point below the 300 that doping fills to.
			// restTime a minute in the past means rested.
			status.name = "Mochi";
			status.level = level;
			status.tensionPoint = 299;
			status.restTime = DateTime.Now.AddMinutes(-1);
			return status;
		}


		// J21: a first breeding, as the tutorial leads it: the first room opens for free, the free tutorial egg is taken
		// from the egg shop, hatched with a tap and named; the monster then helps at the food floor and earns its exp.
		// A tap on a room is what its floor button delivers (the button stays disabled here: the rooms lie out of view).
		[Fact]
		public void TheFirstEggHatchesAndItsMonsterHelps()
		{
			SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart", "t_Slothowto", "t_BreedingStart");
			int exceptions = EngineHost.ExceptionCount;
			int jewels = ApplicationDataManager.AppData.CurrentJewel;
			MonsterRoomController room = (MonsterRoomController)FloorManager.GetFloorController(9);
			// IsBuilding marks the room as not yet open.
			Assert.True(FloorManager.GetFloorData(9).IsBuilding());

			room.TapFloorButton();
			EngineHost.RunFrames(2);
			Assert.Equal("Open Monster Room Title", Read());
			Assert.False(FloorManager.GetFloorData(9).IsBuilding());
			Assert.Contains(1, CrazyTowerDatabaseHelper.Instance.SelectOpenMonsterRoom(false));

			room.TapFloorButton();
			EngineHost.RunFrames(2);
			UIMonsterMenuController menu = Panel<UIMonsterMenuController>("MonsterMenuPanel");
			// The buy-egg step's popup opens with the menu and must be read before the list is
			// used.
			Assert.Equal("t Breeding Buy Egg Title", Read());
			UIBuyMonsterMenu egg = menu.uiScrollList.GetObject(0).GetComponent<UIBuyMonsterMenu>();
			// Egg data reach the list items some frames after the list appears.
			Assert.True(EngineHost.RunUntil(() => egg.MonsterEggDataInstance != null, 300));
			// During this step only the free egg (id 0) is offered.
			Assert.Equal(1, menu.uiScrollList.Count);
			Assert.Equal(0, egg.MonsterEggDataInstance.ID);
			Tap(egg.GetComponent<UIListButton>());
			Assert.True(EngineHost.RunUntil(() => MonsterManager.GetMonster(9) != null, 300));
			EngineHost.RunFrames(2);
			Assert.True(MonsterManager.GetMonster(9).IsEgg);
			Assert.False(UIController.IsOpenMenu);

			room.TapFloorButton();
			UIEditWindow naming = null;
			// The naming window appears only after the hatch, so it is waited for. The lambda
			// keeps the window it found.
			Assert.True(EngineHost.RunUntil(() => (naming = UnityEngine.Object.FindObjectOfType<UIEditWindow>()) != null, 600));
			EngineHost.RunFrames(2);
			naming.transform.Find("Base/TextField").GetComponent<UITextField>().Commit("Mochi");
			Tap(naming.transform.Find("Base/Button").GetComponent<UIButton>());
			MonsterController monster = MonsterManager.GetMonster(9);
			Assert.False(monster.IsEgg);
			Assert.Equal("Lv.1 Mochi", room.transform.Find("FloorName").GetComponent<SpriteText>().Text);
			Assert.True(ApplicationDataManager.AppData.IsFeedingMode());
			Assert.Equal("t Breeding Help1 Title", Read());

			Tap(UIBreedingModeMenu.Instance.helpGroups[0].button);
			Assert.True(EngineHost.RunUntil(() => !Popup.IsHidden, 300));
			Assert.Equal("Monster Help Result Label Tutorial Mochi", Popup.nowData.mes);
			Read();

			MonsterEntity stored = MonsterEntityManager.GetEntity(9);
			Assert.Equal(0, stored.monster_id);
			Assert.False(stored.is_egg);
			Assert.Equal("Mochi", stored.name);
			// One help at food gives 10 exp and one evolution point in slot 0.
			Assert.Equal(10, stored.exp);
			Assert.Equal(1, stored.evol_point0);
			Assert.False(monster.IsFeeding());
			Assert.True(MonsterLibrary.GetData(0).IsEvolvedFlag());
			// The free egg and the first room cost no jewels.
			Assert.Equal(jewels, ApplicationDataManager.AppData.CurrentJewel);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}
	
		// Eggs cost what the egg table says: after the tutorial the shop sells the coin egg and the jewel egg (not the free one);
		// an egg the player cannot pay for is not made (the shortfall popup instead), one paid for lies in the room as an egg.
		[Fact]
		public void EggsCostTheirPrice()
		{
			MonsterRoomController room = StartWithRoom(null);
			ApplicationData app = ApplicationDataManager.AppData;
			// These set exactly 4 jewels, one short of the jewel egg's 5, and 600 coins.
			app.AddJewel(4 - app.CurrentJewel);
			app.AddCoin(600 - app.CurrentCoin);

			room.TapFloorButton();
			EngineHost.RunFrames(2);
			UICustomScrollList list = Panel<UIMonsterMenuController>("MonsterMenuPanel").uiScrollList;
			UIBuyMonsterMenu[] eggs = { list.GetObject(0).GetComponent<UIBuyMonsterMenu>(), list.GetObject(1).GetComponent<UIBuyMonsterMenu>() };
			Assert.True(EngineHost.RunUntil(() => eggs.All(e => e.MonsterEggDataInstance != null), 300));
			Assert.Equal(new[] { 1, 2 }, eggs.Select(e => e.MonsterEggDataInstance.ID));
			Assert.Equal("500", eggs[0].transform.Find("Price/PriceValue").GetComponent<SpriteText>().Text);

			Tap(eggs[1].GetComponent<UIListButton>());
			Assert.Equal("Insufficient Jewel Title", Decline());
			// Thirty frames more show that no egg appears late.
			EngineHost.RunFrames(30);
			Assert.Null(MonsterManager.GetMonster(9));
			Assert.Equal(4, app.CurrentJewel);

			Tap(eggs[0].GetComponent<UIListButton>());
			Assert.True(EngineHost.RunUntil(() => MonsterManager.GetMonster(9) != null, 300));
			EngineHost.RunFrames(2);
			// 600 - 500 = 100 coins left.
			Assert.Equal(100, app.CurrentCoin);
			MonsterEntity stored = MonsterEntityManager.GetEntity(9);
			Assert.True(stored.is_egg);
			// Egg 1 holds monster 1.
			Assert.Equal(1, stored.egg_id);
			Assert.Equal(1, stored.monster_id);
			Assert.False(UIController.IsOpenMenu);
		}

		// The second room (floor 8) stays locked during the breeding tutorial; after it, it opens for 300 jewels, not for fewer.
		[Fact]
		public void TheSecondRoomOpensFor300Jewels()
		{
			SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart", "t_Slothowto", "t_BreedingStart");
			MonsterRoomController room = (MonsterRoomController)FloorManager.GetFloorController(8);
			ApplicationData app = ApplicationDataManager.AppData;
			// Exactly 299 jewels, one short of the room's 300.
			app.AddJewel(299 - app.CurrentJewel);

			room.TapFloorButton();
			EngineHost.RunFrames(2);
			Assert.Equal("Lock Breeding2 Title", Read());

			// Only the end of the breeding tutorial lifts the lock.
			TutorialManager.Finish("t_BreedingEnd");
			room.TapFloorButton();
			EngineHost.RunFrames(2);
			Assert.Equal("Insufficient Jewel Title", Decline());
			Assert.True(FloorManager.GetFloorData(8).IsBuilding());

			// Exactly 300 now, so 0 remain after paying.
			app.AddJewel(1);
			room.TapFloorButton();
			EngineHost.RunFrames(2);
			Assert.Equal("Open Monster Room Text 300", Popup.nowData.mes);
			Read();
			Assert.False(FloorManager.GetFloorData(8).IsBuilding());
			Assert.Equal(0, app.CurrentJewel);
			Assert.Contains(2, CrazyTowerDatabaseHelper.Instance.SelectOpenMonsterRoom(false));
		}

		// Back after 8 hours (two 4-hour tension steps of a monster that drops feces every 30 minutes: 8 a step): the cleaner
		// robot's 10 cleanings take the first 8 and 2 of the next; the 6 left lower the tension by 6 and lie in the room
		// (as far as its 4 places go); the robot has no cleaning left.
		[Fact]
		public void ARoomLeftAloneGetsDirtyAsTheRobotRunsOut()
		{
			MonsterStatus status = Hatched(0);
			// Eight hours and a minute back, so both 4-hour steps are complete. 16 feces fall due;
			// the robot's 10 cleanings leave 6, tension falls from 299 to 293, and the room shows
			// 4 of them.
			status.lastTensionTime = status.lastSpawnTime = DateTime.Now.AddHours(-8).AddMinutes(-1);
			MonsterRoomController room = StartWithRoom(status, () => CrazyTowerDatabaseHelper.Instance.UpdateAutoCleanerCount(9, 10));
			int exceptions = EngineHost.ExceptionCount;
			EngineHost.RunFrames(5);

			Assert.Equal(293, MonsterManager.GetMonster(9).TensionPoint);
			Assert.Equal(0, room.AutoCleaningCount);
			Assert.Equal(0, CrazyTowerDatabaseHelper.Instance.SelectAutoCleanerCount(9));
			Assert.Equal(4, room.CountFeces());
			Assert.Equal(4, CrazyTowerDatabaseHelper.Instance.SelectMonsterFeces(9, false).Count);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// Feces left for 48 hours turn into a coin: a touch wipes it away and pays 100 coins; plain feces pay nothing and are
		// left to the cleaner robot bought for jewels; each cleaning raises the tension by 5. Closing the breeding menu stores
		// which feces are gone.
		[Fact]
		public void CleaningRaisesTensionAndCoinFecesPay()
		{
			MonsterStatus status = Hatched(0);
			status.tensionPoint = 200;
			MonsterRoomController room = StartWithRoom(status, () =>
			{
				// Place 0 gets a feces of type 3 and place 2 one of type 0; the checks on Type
				// below depend on this.
				CrazyTowerDatabaseHelper.Instance.InsertMonsterFeces(9, 0, 3, 1);
				CrazyTowerDatabaseHelper.Instance.InsertMonsterFeces(9, 2, 2, 0);
				MonsterFecesEntity old = MonsterFecesEntityManager.GetEntity(9, 2);
				// 49 hours is past the 48 after which feces turn into a coin.
				old.birth_date = DateTime.Now.AddHours(-49);
				MonsterFecesEntityManager.SaveEntity(old);
			});
			int exceptions = EngineHost.ExceptionCount;
			MonsterController monster = MonsterManager.GetMonster(9);
			double coins = ApplicationDataManager.AppData.CurrentCoin;
			MonsterFeces plain = room.FecesPointObject[0];
			MonsterFeces coin = room.FecesPointObject[2];
			Assert.Equal(3, plain.Type);
			Assert.Equal(0, coin.Type);

			room.TapFloorButton();
			EngineHost.RunFrames(3);
			// The coin is touched through the input path, as a player's tap arrives.
			PlayerTests.Type("tap /FloorManager/MonsterRoom1/Feces2/Sprite");
			// A destroyed object compares equal to null, so this waits for the coin to be wiped
			// away.
			Assert.True(EngineHost.RunUntil(() => coin == null, 60));
			Assert.Equal(coins + 100, ApplicationDataManager.AppData.CurrentCoin);
			// 200 + 5 for the one cleaning.
			Assert.Equal(205, monster.TensionPoint);

			ApplicationDataManager.AppData.AddJewel(10);
			// Ten jewels buy the robot. Its first cleaning takes the plain feces: 9 cleanings
			// left, tension 205 + 5 = 210, and no coins.
			Tap(UIBreedingModeMenu.Instance.menuGroups[2].button);
			Assert.Equal("Auto Cleaning Title", Read());
			Assert.True(EngineHost.RunUntil(() => plain == null, 300));
			Assert.Equal(coins + 100, ApplicationDataManager.AppData.CurrentCoin);
			Assert.Equal(210, monster.TensionPoint);
			Assert.Equal(9, room.AutoCleaningCount);
			Assert.Equal(0, room.CountFeces());

			Tap(UIController.Instance.CloseButtonObject.GetComponent<UIButton>());
			Assert.False(ApplicationDataManager.AppData.IsFeedingMode());
			// The feces are gone from the save only after the menu closes.
			Assert.Empty(CrazyTowerDatabaseHelper.Instance.SelectMonsterFeces(9, false));
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// The breeding menu's jewel services: doping (10 jewels) fills the tension, but not twice (the error popup, no charge);
		// the cleaner robot (10 jewels) gets 10 cleanings; with no jewels left the shortfall popup comes instead. A monster
		// walks as its tension level goes (150 points: normal, walk_1).
		[Fact]
		public void DopingAndTheCleanerCostJewels()
		{
			MonsterStatus status = Hatched(0);
			status.tensionPoint = 150;
			MonsterRoomController room = StartWithRoom(status);
			// The walk animation starts once the model is loaded.
			Assert.True(EngineHost.RunUntil(() => MonsterManager.GetMonster(9).GetAnimation().isPlaying, 30));
			Assert.True(MonsterManager.GetMonster(9).GetAnimation().IsPlaying("walk_1"));
			ApplicationData app = ApplicationDataManager.AppData;
			// Exactly 20 jewels: enough for one doping and one robot, nothing after that.
			app.AddJewel(20 - app.CurrentJewel);
			room.TapFloorButton();
			EngineHost.RunFrames(3);
			UIBreedingModeMenu menu = UIBreedingModeMenu.Instance;

			Tap(menu.menuGroups[1].button);
			Assert.Equal("Monster Doping Title", Read());
			Assert.Equal(300, MonsterManager.GetMonster(9).TensionPoint);
			Assert.Equal(10, app.CurrentJewel);
			Tap(menu.menuGroups[1].button);
			Read();
			Assert.Equal("Error Monster Doping Title", Read());
			Assert.Equal(10, app.CurrentJewel);

			Tap(menu.menuGroups[2].button);
			Assert.Equal("Auto Cleaning Title", Read());
			Assert.Equal(10, room.AutoCleaningCount);
			Assert.Equal(10, CrazyTowerDatabaseHelper.Instance.SelectAutoCleanerCount(9));
			Assert.Equal(0, app.CurrentJewel);
			Tap(menu.menuGroups[2].button);
			Read();
			Assert.Equal("Insufficient Jewel Title", Decline());
			Assert.Equal(10, room.AutoCleaningCount);
		}
	
		// J22: a level-5 Puchimon that helped most at food may evolve into Grandmon with 2 green and 1 yellow small sweets:
		// its status shows no support skill yet; the breeding menu shows the evolution button; its popup lists the sweets needed and held; without them the player
		// is told so and nothing changes; with them Yes uses them up and the monster becomes Grandmon at level 1, opened in
		// the picture book, stored, and the evolution popup names both races.
		[Fact]
		public void APuchimonEvolvesWithItsSweets()
		{
			MonsterStatus status = Hatched(0, 5);
			// Food (slot 0) holds the most evolution points, as this evolution requires.
			status.evolPoint = new[] { 3, 1, 0, 0 };
			MonsterRoomController room = StartWithRoom(status);
			int exceptions = EngineHost.ExceptionCount;
			MonsterController monster = MonsterManager.GetMonster(9);
			room.TapFloorButton();
			EngineHost.RunFrames(3);
			Tap(UIBreedingModeMenu.Instance.menuGroups[0].button);
			Assert.Equal("なし", Panel<UIMonsterStatus>("MonsterMenuPanel/Base/Status").transform.Find("Skill/SupportName").GetComponent<SpriteText>().Text);
			Assert.Equal("Mochi", Panel<UIMonsterMenuController>("MonsterMenuPanel").textField.Text);
			Tap(UIController.Instance.CloseButtonObject.GetComponent<UIButton>());
			UIBreedingModeMenu menu = UIBreedingModeMenu.Instance;
			Assert.False(menu.evolButton.button.IsHidden());

			Tap(menu.evolButton.button);
			// Each line gives a sweet's needed count, then the held count: "2 0" means 2 needed
			// and 0 held.
			Assert.Equal("Sweets Required Title\nSweets Required Detail [#9AD76D]Color Green[#FFFFFF]Sweets1 2 0"
				+ "\nSweets Required Detail [#FEF779]Color Yellow[#FFFFFF]Sweets1 1 0", Popup.nowData.mes);
			Read();
			Assert.Equal("Not Enough Sweets Title", Read());
			Assert.Equal(0, monster.MonsterId);

			// Stone 1 is counted as the green sweet and stone 4 as the yellow one, as the popup's
			// held counts show next.
			CrazyTowerDatabaseHelper.Instance.AddEvolutionStone(1, 2);
			CrazyTowerDatabaseHelper.Instance.AddEvolutionStone(4, 1);
			Tap(menu.evolButton.button);
			Assert.EndsWith("Sweets1 2 2\nSweets Required Detail [#FEF779]Color Yellow[#FFFFFF]Sweets1 1 1", Popup.nowData.mes);
			Read();
			Assert.True(EngineHost.RunUntil(() => !Popup.IsHidden, 300));
			Assert.Equal("After Evolution Text プチモン グランモン", Popup.nowData.mes);
			Read();

			Assert.Equal(3, monster.MonsterId);
			Assert.Equal(1, monster.Level);
			// The 2 and 1 sweets given are exactly the need, so none are left.
			Assert.Equal(0, CrazyTowerDatabaseHelper.Instance.SelectEvolutionStone().Sum());
			MonsterEntity stored = MonsterEntityManager.GetEntity(9);
			Assert.Equal(3, stored.monster_id);
			Assert.Equal(1, stored.level);
			// Evolution clears the evolution points.
			Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { stored.evol_point0, stored.evol_point1, stored.evol_point2, stored.evol_point3 });
			Assert.True(OpenMonsterEntityManager.GetEntity(3).is_open);
			Assert.Equal("Lv.1 Mochi", room.transform.Find("FloorName").GetComponent<SpriteText>().Text);
			// The evolution button hides only a few frames later.
			EngineHost.RunFrames(3);
			Assert.True(menu.evolButton.button.IsHidden());
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// A level-up that reaches a skill level of the monster (Fluffy learns skill 1 at level 3) opens the skill menu after
		// the level-up popup: the player puts the new skill in place of the first one; it is stored, opened in the picture
		// book, and the breeding menu comes back.
		[Fact]
		public void ANewSkillReplacesAChosenOne()
		{
			MonsterStatus status = Hatched(1, 2);
			// Level 2 with 39 exp, so the help's exp brings level 3, where Fluffy learns skill 1.
			status.exp = 39;
			MonsterRoomController room = StartWithRoom(status);
			// A food floor (floor 11) with a delivery running gives the monster a floor to help
			// at. The coins pay for that delivery.
			Assert.True(FloorManager.Instance.BuildFloor("food01", false, true));
			EngineHost.RunFrames(60);
			ApplicationDataManager.AppData.AddCoin(10000);
			Assert.Equal(0, FloorManager.GetFloorController(11).StartDeliverItem(11, 0, string.Empty));
			int exceptions = EngineHost.ExceptionCount;
			room.TapFloorButton();
			EngineHost.RunFrames(3);

			Tap(UIBreedingModeMenu.Instance.helpGroups[0].button);
			Assert.True(EngineHost.RunUntil(() => !Popup.IsHidden, 300));
			Assert.Equal("Monster Help Result Title", Read());
			Assert.True(EngineHost.RunUntil(() => !Popup.IsHidden, 300));
			Assert.Equal("Monster Level Up Title", Read());
			Assert.Equal("SkillSelectMenuPanel", UIController.Instance.CurrentPanel);
			UISkillSelectMenu menu = Panel<UISkillSelectMenu>("SkillSelectMenuPanel");
			// The three current skills (51) plus the new one in the last place.
			Assert.Equal(new[] { "たいあたり", "たいあたり", "たいあたり", "フードパワー" }, menu.skillNames.Select(t => t.Text));

			// Group 0 puts the new skill in place of the first one.
			Tap(menu.groups[0].button);
			Assert.Equal("Forget Skill Text たいあたり", Popup.nowData.mes);
			Read();
			Assert.Equal("Forget Skill2 Title", Read());
			Assert.False(UIController.IsOpenMenu);
			Assert.True(EngineHost.RunUntil(() => ApplicationDataManager.AppData.IsFeedingMode(), 60));

			MonsterEntity stored = MonsterEntityManager.GetEntity(9);
			Assert.Equal(3, stored.level);
			// Skill 1 now sits in slot 0; the two others keep skill 51.
			Assert.Equal(new[] { 1, 51, 51 }, new[] { stored.skill_id0, stored.skill_id1, stored.skill_id2 });
			Assert.True(OpenMonsterEntityManager.GetEntity(1).skill1);
			Assert.False(MonsterManager.GetMonster(9).IsReservedSkill());
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// The management menu shows the monster's status (level, HP, race, industry values, rank, support skill) with the
		// monster moved into it; the sweets inventory lists the sweets held; closing puts the monster back in its room.
		[Fact]
		public void TheStatusMenuShowsTheMonsterAndTheSweetsHeld()
		{
			MonsterStatus status = Hatched(3, 4);
			// Stored values 3, 0, 1, 0 show as 7, 4, 5, 4 below, each 4 higher for this monster.
			status.industry = new[] { 3, 0, 1, 0 };
			status.supportSkillId = 4;
			// Three of stone 5 show as the fifth count, "3".
			MonsterRoomController room = StartWithRoom(status, () => CrazyTowerDatabaseHelper.Instance.AddEvolutionStone(5, 3));
			int exceptions = EngineHost.ExceptionCount;
			MonsterController monster = MonsterManager.GetMonster(9);
			Transform home = monster.transform.parent;
			room.TapFloorButton();
			EngineHost.RunFrames(3);

			Tap(UIBreedingModeMenu.Instance.menuGroups[0].button);
			Assert.Equal("MonsterMenuPanel", UIController.Instance.CurrentPanel);
			UIMonsterStatus shown = Panel<UIMonsterStatus>("MonsterMenuPanel/Base/Status");
			Assert.Equal("Lv4", shown.levelLabel.Text);
			Assert.Equal("200", shown.hpLabel.Text);
			Assert.Equal("Monster Race Label グランモン", shown.raceLabel.Text);
			Assert.Equal(new[] { "7", "4", "5", "4" }, shown.industryLabels.Select(t => t.Text));
			// Only the first two of the six rank icons are shown.
			Assert.Equal(new[] { false, false, true, true, true, true },
				Enumerable.Range(1, 6).Select(i => shown.transform.Find("Frame/Rank/Icon" + i).GetComponent<tk2dSprite>().IsHidden()));
			Assert.Equal("ガード", shown.transform.Find("Skill/SupportName").GetComponent<SpriteText>().Text);
			// While the status is shown, the monster hangs under the panel's monsterPoint.
			Assert.Equal(shown.monsterPoint, monster.transform.parent);
			Assert.Equal("Mochi", Panel<UIMonsterMenuController>("MonsterMenuPanel").textField.Text);

			Tap(Panel<UIMonsterMenuController>("MonsterMenuPanel").groups[2].button);
			Assert.Equal("StoneInventoryPanel", UIController.Instance.CurrentPanel);
			UIStoneInventoryController stones = Panel<UIStoneInventoryController>("StoneInventoryPanel");
			Assert.Equal(new[] { "0", "0", "0", "0", "3", "0", "0", "0", "0", "0", "0", "0" }, stones.count.Select(t => t.Text));

			// Two closes are needed: the first closes the inventory, the second the management
			// menu. Only then does the monster return home.
			UIController.Instance.CloseMenu();
			EngineHost.RunFrames(3);
			UIController.Instance.CloseMenu();
			EngineHost.RunFrames(3);
			Assert.Equal(home, monster.transform.parent);
			Assert.True(ApplicationDataManager.AppData.IsFeedingMode());
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}
	}
}
