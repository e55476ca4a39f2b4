using System;
using System.Linq;
using System.Reflection;
using CrazyTowerDatabase;
using GameTables;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class RaidTests : IDisposable
	{
		// The raid debugger's settings (RaidDebugger's statics, as its panel sets them); a test's settings end with it.
		static void Debugger(string field, object value)
		{
			// The fields are private statics, so they are set by reflection. A misspelt name makes
			// GetField return null and SetValue throw.
			typeof(RaidDebugger).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
		}

		public void Dispose()
		{
			// xUnit calls Dispose after each test. These statics outlive the test instance, so
			// every test starts from these same values whatever the last one set.
			Debugger("startFloor", 0);
			Debugger("enemyCount", 0);
			Debugger("mushroomRatio", 101);
		}

		// A player past the breeding and raid tutorials whose first room (floor 9) holds a hatched monster; store() adds what
		// an earlier run left. Returns the room.
		static MonsterRoomController Start(Action store = null)
		{
			// store runs inside the room's setup, after the raid tutorial is skipped.
			return MonsterTests.StartWithRoom(MonsterTests.Hatched(0), () =>
			{
				RaidManager.SkipTutorial();
				// store may be null.
				store?.Invoke();
			});
		}

		static RaidManager Raid
		{
			get { return RaidManager.Instance; }
		}

		static string Panel
		{
			get { return UIController.Instance.CurrentPanel; }
		}

		static UIButton Button(string path)
		{
			return GameObject.Find("/UIController/MenuSystem/" + path).GetComponent<UIButton>();
		}

		// The monster room tapped opens its breeding menu, whose raid button is tapped.
		static void TapRaidButton(MonsterRoomController room)
		{
			room.TapFloorButton();
			EngineHost.RunFrames(2);
			MonsterTests.Tap(UIBreedingModeMenu.Instance.menuGroups.First(g => g.name == "RaidButton").button);
		}

		// From the room's raid button to the small food tower's detail, whose "go" starts the raid.
		static void GoToTheSmallFoodTower(MonsterRoomController room)
		{
			TapRaidButton(room);
			MonsterTests.Tap(Button("RaidListPanel/Grade0/TowerS1"));
			MonsterTests.Tap(MonsterTests.Panel<UIRaidDetailMenu>("RaidDetailPanel").goButton.button);
		}

		// Frames of the raid until the condition holds.
		static bool Fight(Func<bool> until, int maxFrames = 3000)
		{
			// The condition is checked each frame for up to 3000 frames. The result is false if it
			// never holds.
			return EngineHost.RunUntil(until, maxFrames);
		}

		// J24: the raid button of a monster's breeding menu leads to the tower list and the small food tower's detail; "go"
		// sends the monster up the tower (raid mode, the police warning rises by two hours). The floor's one enemy (the
		// debugger's enemy count) is beaten, the floor-clear menu shows floor 2 next, and the tower's record now continues
		// at floor 2 (the list would show its continue mark); "next floor" starts floor 2 with a new enemy.
		[Fact]
		public void AClearedFloorAdvancesTheTower()
		{
			MonsterRoomController room = Start();
			// Set after Start but before "go", since the raid reads it when the floor is built.
			Debugger("enemyCount", 1);
			int exceptions = EngineHost.ExceptionCount;

			TapRaidButton(room);
			Assert.Equal("RaidListPanel", Panel);
			MonsterTests.Tap(Button("RaidListPanel/Grade0/TowerS1"));
			Assert.Equal("RaidDetailPanel", Panel);
			UIRaidDetailMenu detail = MonsterTests.Panel<UIRaidDetailMenu>("RaidDetailPanel");
			Assert.Equal("1", detail.nextFloor.Text);
			Assert.StartsWith("/10", detail.floorMax.Text);
			MonsterTests.Tap(detail.goButton.button);
			Assert.True(ApplicationDataManager.AppData.IsRaidMode());
			// Hours between now and the stored full-up time. A raid adds 2, and the time spent
			// since then leaves it just under 2, hence the range 1.9 to 2.0.
			double warning = (CrazyTowerDatabaseHelper.Instance.SelectCopWaringLevelFullUpTime() - DateTime.Now).TotalHours;
			Assert.InRange(warning, 1.9, 2.0);

			Assert.True(Fight(() => Panel == "RaidFloorClearPanel"));
			EngineHost.RunFrames(2);
			RaidTowerGlobalRecord record = Raid.GetGlobalRecord(0);
			// Floor numbers are counted from 0: nextFloorNumber 1 is floor 2, shown as "2".
			Assert.Equal(1, record.nextFloorNumber);
			Assert.True(record.HasContinue());
			UIRaidFloorClearMenu clear = MonsterTests.Panel<UIRaidFloorClearMenu>("RaidFloorClearPanel");
			Assert.Equal("2", clear.nextFloor.Text);
			Assert.False(clear.yesButton.button.IsHidden());
			Assert.True(clear.okButton.button.IsHidden());
			MonsterTests.Tap(clear.yesButton.button);
			Assert.Equal("Raid Next Floor Text", UIController.Instance.popup.nowData.mes);
			MonsterTests.Read();

			// CurrentFloor 1 is the second floor, whose label reads "2".
			Assert.Equal(1, Raid.CurrentFloor);
			Assert.Equal(1, Raid.GetEnemyLeft());
			Assert.Equal("2", Raid.GetCurrentFloorController().transform.Find("ElvSpace/FloorNum").GetComponent<SpriteText>().Text);
			// The new floor's enemy has to appear, which shows that the floor was really started.
			Assert.True(Fight(() => RaidEnemyManager.Instance.EnemyCount == 1));
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// A run stored at floor 4 of the small food tower is continued (the list's continue mark says 4). Twenty enemies
		// (every one beaten drops a mushroom) are too many for the monster: at the game over the continue popup offers a new
		// life for 5 of the player's 10 jewels, taken once; at the second game over it is declined, which loses the raid:
		// the tower starts over at floor 1 and the mushrooms are not brought home. The lose menu's button ends the raid back
		// in the breeding menu, the monster in its room, the raid's floor and enemies gone.
		[Fact]
		public void ALostRaidEndsTheRun()
		{
			MonsterRoomController room = Start(() => RaidTowerGlobalEntityManager.SaveEntity(
				new RaidTowerGlobalEntity { index = 0, unlocked = true, next_floor = 3, random_seed = 7 }));
			Debugger("enemyCount", 20);
			// With a ratio of 100, every beaten enemy drops a mushroom, so some are earned before
			// the game over.
			Debugger("mushroomRatio", 100);
			MonsterController monster = MonsterManager.GetMonster(9);
			int exceptions = EngineHost.ExceptionCount;

			TapRaidButton(room);
			RaidTowerObject tower = MonsterTests.Panel<RaidTowerObject>("RaidListPanel/Grade0/TowerS1");
			Assert.True(tower.continueIcon.gameObject.activeSelf);
			Assert.Equal("4", tower.continueIcon.label.Text);
			MonsterTests.Tap(tower.button.button);
			MonsterTests.Tap(MonsterTests.Panel<UIRaidDetailMenu>("RaidDetailPanel").goButton.button);
			Assert.Equal(3, Raid.CurrentFloor);
			// Set to exactly 10 after "go", so the 5-jewel continue leaves 5 and the declined
			// second offer keeps 5.
			ApplicationDataManager.AppData.AddJewel(10 - ApplicationDataManager.AppData.CurrentJewel);

			Assert.True(Fight(() => !MonsterTests.Popup.IsHidden));
			Assert.True(Raid.IsGameOver());
			Assert.Equal("Raid Continue Title", MonsterTests.Read());
			Assert.Equal(5, ApplicationDataManager.AppData.CurrentJewel);
			Assert.False(Raid.IsGameOver());
			// The continued life is checked only within 90% to 100% of its maximum, since nearby
			// enemies hit again at once.
			Assert.InRange(RaidManager.monsterWork.life, RaidManager.monsterWork.lifeMax * 0.9f, RaidManager.monsterWork.lifeMax);	// the enemies beside it strike again at once

			Assert.True(Fight(() => !MonsterTests.Popup.IsHidden));
			// Mushrooms were earned before the loss. Declining the continue must empty this list,
			// which the check after the lose panel confirms.
			Assert.NotEmpty(RaidManager.totalResultSeed.earnedMushroomRewards);
			MonsterTests.Decline();
			Assert.True(EngineHost.RunUntil(() => Panel == "RaidLosePanel", 300));
			// Losing resets the record to floor 0 rather than keeping the stored floor 3.
			Assert.Equal(0, Raid.GetGlobalRecord(0).nextFloorNumber);
			Assert.Empty(RaidManager.totalResultSeed.earnedMushroomRewards);
			Assert.Equal(5, ApplicationDataManager.AppData.CurrentJewel);

			EngineHost.RunFrames(2);
			MonsterTests.Tap(MonsterTests.Panel<UIRaidLoseController>("RaidLosePanel").next.button);
			Assert.True(ApplicationDataManager.AppData.IsFeedingMode());
			Assert.NotNull(UIBreedingModeMenu.Instance);
			// The monster must be back under its room's floor transform.
			Assert.Same(room.FloorTransform, monster.transform.parent);
			Assert.Null(Raid.GetCurrentFloorController());
			Assert.Equal(0, RaidEnemyManager.Instance.EnemyCount);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// The pause button stops the fight (the enemies stand still) and asks whether to give up: "no" goes on with the
		// fight, "yes" loses the raid (the lose menu).
		[Fact]
		public void GivingUpAtThePauseLosesTheRaid()
		{
			MonsterRoomController room = Start();
			Debugger("enemyCount", 3);
			int exceptions = EngineHost.ExceptionCount;
			GoToTheSmallFoodTower(room);
			UIButton pause = UIController.Instance.PauseButton.GetComponent<UIButton>();
			Assert.True(Fight(() => !pause.IsHidden()
				&& RaidEnemyManager.Instance.EnemyList.Any(e => e.enemyWork.state == RaidEnemyState.Move)));

			MonsterTests.Tap(pause);
			Assert.Equal("Battle Pause Title", MonsterTests.Popup.nowData.title);
			Vector3 position = RaidEnemyManager.Instance.GetFrontEnemy().Position;
			// An always-false condition runs exactly 30 frames; the result is ignored.
			Fight(() => false, 30);
			// While paused, the front enemy must not move at all over those 30 frames.
			Assert.Equal(position, RaidEnemyManager.Instance.GetFrontEnemy().Position);
			MonsterTests.Decline();
			Assert.False(ApplicationDataManager.AppData.IsPause);
			Fight(() => false, 30);
			Assert.NotEqual(position, RaidEnemyManager.Instance.GetFrontEnemy().Position);

			MonsterTests.Tap(pause);
			MonsterTests.Read();
			Assert.True(EngineHost.RunUntil(() => Panel == "RaidLosePanel", 300));
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// The small food tower raided from its top floor (the debugger's start floor -1): its one enemy and its boss are
		// beaten, each drops a mushroom of the floor's kind, which flies into the mushroom counter. The floor-clear menu offers
		// only OK; the tower-clear menu then shows the reward, a small green sweet now in the stone inventory, and the record
		// says cleared, next run from floor 1. Back home, the tenant (5 in each industry) gets the mushrooms in the upgrade
		// list (each +1, the small tower's grade, to the matching industry) and keeps them; the monster's exp from the two
		// enemies makes it level 2. The next opening of the tower list opens the middle towers, with the new-tower popup.
		[Fact]
		public void TheTowerClearRecordsTheResult()
		{
			MonsterRoomController room = Start();
			Assert.True(FloorManager.Instance.BuildFloor("residential001", false, true));
			// The new floor is addressed as FloorCount + 9, the numbers counting from the first
			// room's floor 9.
			Assert.True(EngineHost.RunUntil(() => FloorManager.GetFloorData(FloorManager.FloorCount + 9).IsNormal(), 300));
			Assert.True(AvatarManager.Instance.AddAvatar(FloorManager.FloorCount + 9));
			EngineHost.RunFrames(2);
			AvatarData tenant = Assert.Single(AvatarManager.AvatarDataList.Values);
			// Each industry at 5, so two mushrooms of one kind, each +1, must give 7 in that
			// industry.
			tenant.Food = tenant.Entertainment = tenant.Service = tenant.Retail = 5;
			// Start floor -1 is the top floor. With the "/10" maximum, that is CurrentFloor 9.
			Debugger("startFloor", -1);
			Debugger("enemyCount", 1);
			Debugger("mushroomRatio", 100);
			int exceptions = EngineHost.ExceptionCount;

			GoToTheSmallFoodTower(room);
			Assert.Equal(9, Raid.CurrentFloor);
			// Two enemies: the debugger's one plus the boss.
			Assert.Equal(2, Raid.GetEnemyLeft());
			Constants.EIndustryType industry = (Constants.EIndustryType)Raid.GetCurrentFloorData().IndustryType;

			Assert.True(Fight(() => Panel == "RaidFloorClearPanel"));
			EngineHost.RunFrames(2);
			UIRaidFloorClearMenu clear = MonsterTests.Panel<UIRaidFloorClearMenu>("RaidFloorClearPanel");
			Assert.True(clear.yesButton.button.IsHidden());
			Assert.Equal(2, RaidManager.totalResultSeed.earnedMushroomRewards.Count);
			// The counters are indexed from 0, while the industry type is used as 1-based, hence
			// the -1.
			Assert.Equal("2", UIMushroomCounter.Instance.numbers[(int)industry - 1].Text);
			MonsterTests.Tap(clear.okButton.button);

			Assert.Equal("RaidTowerClearPanel", Panel);
			// Index 0 of the stone inventory holds the sweet that the tower clear gives.
			Assert.Equal(1, CrazyTowerDatabaseHelper.Instance.SelectEvolutionStone()[0]);
			RaidTowerGlobalRecord record = Raid.GetGlobalRecord(0);
			Assert.True(record.cleared);
			// A cleared tower's record starts again at floor 0.
			Assert.Equal(0, record.nextFloorNumber);
			UIRaidTowerClearMenu towerClear = MonsterTests.Panel<UIRaidTowerClearMenu>("RaidTowerClearPanel");
			Assert.Contains("Sweets1", towerClear.stoneGet.Text.Replace(" ", string.Empty));
			MonsterTests.Tap(towerClear.okButton.button);

			Assert.Equal("AvatarUpgradeListPanel", Panel);
			UIAvatarUpgradeListController upgrades = MonsterTests.Panel<UIAvatarUpgradeListController>("AvatarUpgradeListPanel");
			Assert.True(EngineHost.RunUntil(() => upgrades.next.button.Text == "OK", 300));
			Assert.Equal(1, upgrades.uiScrollList.Count);
			MonsterTests.Tap(upgrades.next.button);
			Assert.True(ApplicationDataManager.AppData.IsFeedingMode());
			Assert.Equal(7, tenant.GetIndustryStatus(industry));
			Assert.True(EngineHost.RunUntil(() => !MonsterTests.Popup.IsHidden, 600));
			Assert.Equal("Monster Level Up Title", MonsterTests.Read());
			Assert.Equal(2, MonsterManager.GetMonster(9).Level);

			TapRaidButton(room);
			Assert.Equal("Raid New Tower Title", MonsterTests.Read());
			RaidTowerObject[] towers = MonsterTests.Panel<UIRaidListMenu>("RaidListPanel").towers;
			Assert.True(towers[0].clearIcon.activeSelf);
			// Towers 4 and on are the middle grade, now shown; index 8 and on stay hidden.
			Assert.True(towers[4].gameObject.activeInHierarchy);
			Assert.False(towers[8].gameObject.activeInHierarchy);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// The first raid is the raid tutorial: the list shows only the small food tower, with the tutorial's popups; its detail
		// (one more popup) leads to a tower of one floor with three enemies. Its clear is a tower clear and gives the sweet;
		// back home the raid tutorial is done, and the tutorial kept no tower record and raised no police warning.
		[Fact]
		public void TheFirstRaidIsTheTutorial()
		{
			MonsterRoomController room = MonsterTests.StartWithRoom(MonsterTests.Hatched(0));
			int exceptions = EngineHost.ExceptionCount;

			TapRaidButton(room);
			Assert.Equal("t Raid01 Title", MonsterTests.Read());
			Assert.Equal("t Raid02 Title", MonsterTests.Read());
			UIRaidListMenu list = MonsterTests.Panel<UIRaidListMenu>("RaidListPanel");
			// During the tutorial only the first grade of towers is active.
			Assert.Equal(new[] { true, false, false, false }, list.gradeRoot.Select(g => g.activeSelf));
			MonsterTests.Tap(list.towers[0].button.button);
			Assert.Equal("t Raid03 Title", MonsterTests.Read());
			MonsterTests.Tap(MonsterTests.Panel<UIRaidDetailMenu>("RaidDetailPanel").goButton.button);
			Assert.Equal(1, Raid.FloorMax);
			Assert.Equal(3, Raid.GetEnemyLeft());

			Assert.True(Fight(() => Panel == "RaidFloorClearPanel"));
			EngineHost.RunFrames(2);
			MonsterTests.Tap(MonsterTests.Panel<UIRaidFloorClearMenu>("RaidFloorClearPanel").okButton.button);
			MonsterTests.Tap(MonsterTests.Panel<UIRaidTowerClearMenu>("RaidTowerClearPanel").okButton.button);
			UIAvatarUpgradeListController upgrades = MonsterTests.Panel<UIAvatarUpgradeListController>("AvatarUpgradeListPanel");
			Assert.True(EngineHost.RunUntil(() => upgrades.next.button.Text == "OK", 300));
			MonsterTests.Tap(upgrades.next.button);

			Assert.True(ApplicationDataManager.AppData.IsFeedingMode());
			Assert.True(TutorialManager.IsFinish("t_Raid03"));
			Assert.Equal(1, CrazyTowerDatabaseHelper.Instance.SelectEvolutionStone()[0]);
			// No tower record entity exists, and the warning time is not in the future: the
			// tutorial raid left neither.
			Assert.Null(RaidTowerGlobalEntityManager.GetEntity(0));
			Assert.True(CrazyTowerDatabaseHelper.Instance.SelectCopWaringLevelFullUpTime() <= DateTime.Now);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// Skills: the skill points fill up during the fight (100 in 30 s); the monster's first skill, Tackle (10 points, 5 s
		// cool time), tapped on the skill panel while three enemies stand on the floor, is cast at the monster's next turn:
		// it costs its points and hits every enemy at once, also those behind the front one; its button stays off while it
		// cools down.
		[Fact]
		public void ASkillHitsEveryEnemyForItsPoints()
		{
			MonsterRoomController room = Start();
			Debugger("enemyCount", 3);
			int exceptions = EngineHost.ExceptionCount;
			GoToTheSmallFoodTower(room);
			MonsterWork monster = RaidManager.monsterWork;
			UIButton skillButton = UIController.Instance.SkillPanel.GetSkillButton(0).button;

			// Wait until all three enemies are alive and the skill button is enabled, so that one
			// cast can be seen to hit all three.
			Assert.True(Fight(() => RaidEnemyManager.Instance.EnemyList.Count(e => !e.IsDeath) == 3 && skillButton.controlIsEnabled));
			RaidEnemyController[] enemies = RaidEnemyManager.Instance.EnemyList.ToArray();
			float[] lives = enemies.Select(e => e.Life).ToArray();
			float points = monster.skillPoint;
			skillButton.Tap();
			// The skill is cast at the monster's next turn, not on the tap. Its cool time starting
			// marks the cast, and up to 120 frames are allowed.
			Assert.True(Fight(() => monster.GetSkill(0).coolTimeLeft > 0f, 120));

			// 10 points spent. Points keep filling at 100 per 30 s during the wait, so up to one
			// more may come back, hence the range -10 to -9.
			Assert.InRange(monster.skillPoint, points - 10f, points - 9f);
			for (int i = 0; i < enemies.Length; i++)
			{
				Assert.True(enemies[i].Life < lives[i], "enemy " + i + " was not hit");
			}
			EngineHost.RunFrames(2);
			// The button stays off for the 5 s cool time, which two frames do not end.
			Assert.False(skillButton.controlIsEnabled);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// The police warning rises two hours a raid; with one monster a raid needs the level below 2. A warning stored at 4
		// hours (level 2) is bribed away from the spacer under the entrance for 5 jewels; tapped again at level 0 it only
		// says there is nothing to bribe. After two more raids (level 2 again) the breeding menu's raid button asks for the
		// same 5-jewel bribe, which clears the warning and opens the tower list.
		[Fact]
		public void ThePoliceWarningIsBribedAway()
		{
			MonsterRoomController room = Start(() =>
				CrazyTowerDatabaseHelper.Instance.UpdateCopWarning(DateTime.Now.AddHours(4), false));
			ApplicationDataManager.AppData.AddJewel(10 - ApplicationDataManager.AppData.CurrentJewel);
			CopWarningLevel police = CopWarningLevel.Instance;
			int exceptions = EngineHost.ExceptionCount;
			Assert.False(police.IsRaidable());

			MonsterTests.Tap(UnderSpacer.Instance.button);
			Assert.Equal("Bribe Title", MonsterTests.Read());
			Assert.Equal(5, ApplicationDataManager.AppData.CurrentJewel);
			Assert.True(CrazyTowerDatabaseHelper.Instance.SelectCopWaringLevelFullUpTime() <= DateTime.Now);
			Assert.True(police.IsRaidable());
			MonsterTests.Tap(UnderSpacer.Instance.button);
			// With nothing to bribe, the popup's read text is empty and no jewel is taken.
			Assert.Equal(string.Empty, MonsterTests.Read());
			Assert.Equal(5, ApplicationDataManager.AppData.CurrentJewel);

			// Each GoRaid adds 2 hours. After the first, the level is 1 and raids are still
			// allowed; after the second, the level is 2 and they are not.
			police.GoRaid();
			Assert.True(police.IsRaidable());
			police.GoRaid();
			Assert.False(police.IsRaidable());
			TapRaidButton(room);
			// The bribe offer names its price of 5.
			Assert.Contains("5", MonsterTests.Popup.nowData.mes);
			MonsterTests.Read();
			// 5 - 5 leaves 0.
			Assert.Equal(0, ApplicationDataManager.AppData.CurrentJewel);
			Assert.Equal("RaidListPanel", Panel);
			Assert.True(police.IsRaidable());
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}
	}
}
