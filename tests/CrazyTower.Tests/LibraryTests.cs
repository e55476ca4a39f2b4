/*
 * Checks that the game's shipped data tables load and that each static library answers lookups
 * from them. Each test first calls GameData.NewFolder, which empties the libraries and resets the
 * engine, and then LoadTables, which starts the game and runs frames until loading is complete;
 * only after that do the assertions read the libraries directly. Reversing that order would start
 * the game on stale tables. The libraries are shared statics, which is why the assembly turns off
 * parallel test runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class LibraryTests
	{
		// The game starts as Player does and runs until LibraryManager has loaded every table (GameData.NewFolder emptied them).
		internal static void LoadTables()
		{
			// The null check matters because the condition is evaluated every frame, including
			// frames before LibraryManager exists. GameData.Start fails the test if the condition
			// is still false after 3000 frames.
			GameData.Start(() => LibraryManager.Instance != null && LibraryManager.Instance.IsComplete);
		}

		// J1: Title picks the language (the device is Japanese), LibraryManager loads the shipped tables and every library answers.
		[Fact]
		public void EveryLibraryAnswersFromTheShippedTables()
		{
			GameData.NewFolder();
			LoadTables();

			Assert.Equal(LibraryManager.LANGUAGE_TYPE.LT_JP, LibraryManager.Instance.LanguageType);
			Assert.Equal("おかえりなさい", LanguageLibrary.GetText("ResumeSale_Title"));
			Assert.Equal("ResumeSale_Text", PopUpLibrary.GetData("ResumeSale").Text);
			Assert.Equal("HelpBuild_Title", HelpLibrary.dataList[0].Title);

			ShopData food = ShopLibrary.GetData("food01");
			Assert.Equal(1, food.IndustryType);
			Assert.Equal(90, food.GetItemData(3).Cost);
			Assert.Equal("food01", ShopLibrary.GetCrazyMenu("cm_food01").ShopId);
			Assert.Equal(2500, GenerateFloorLibrary.GetData(5).coin);

			Assert.Equal("body01_body", AvatarLibrary.GetAvatarData("body01").BodyId);
			Assert.Equal(new Color32(255, 220, 180, 255), AvatarLibrary.GetAvatarHeadData("head01").RGBColor);
			Assert.Equal(1, AvatarLibrary.GetAvatarEquipmentData("equip01").Attach);
			Assert.Equal("Smith", AvatarLibrary.GetAvatarName("0000").NameENG);
			Assert.Equal("head01", VIPLibrary.GetData("Jeweler").HeadId);
			Assert.Equal(2, EventLibrary.GetData("event01").GetJewel);
			Assert.Equal("t_ApartmentA", TutorialLibrary.GetData(1).DataKey);
			// Both start as null, so the assertion on title shows that GetTextAndJewel filled it
			// through its ref parameter.
			string title = null, msg = null;
			Assert.Equal(1, SNSFeedLibrary.GetTextAndJewel("Default", ref title, ref msg));
			Assert.Equal("クレイジータワー", title);

			Assert.Equal(100, EnemyLibrary.GetData(1).HitPoint);
			Assert.Equal("Boss Battle 2", MissionLibrary.GetData(2).NameEn);
			Assert.Equal("Puchimon", MonsterLibrary.GetData(0).raceNameEn);
			Assert.Equal("Tackle", MonsterSkillLibrary.GetData(51).nameEn);
			Assert.Equal(500, MonsterEggLibrary.GetData("1").Cost);
			Assert.Equal(new[] { 1, 2, 51 }, ShiftUserSkillLibrary.GetData("1"));
			Assert.Equal(5, URLSchemeLibrary.GetDataWithHost("promo1").Jewel);
			Assert.Equal("crazytower", URLSchemeFwdLibrary.GetData(1).host);

			PetTowerData tower = PetTowerLibrary.GetData("Tower01");
			Assert.Equal(Constants.ERaidTowerGrade.eLow, tower.Grade);
			Assert.Equal(Constants.EAbilityType.eFood, tower.Attribute);
			// This is compared with the constant table's entry rather than a literal, so a change
			// to that constant does not break the test.
			Assert.Equal(Constants.Raid.TowerFloorNumMax[0], tower.FloorNumMax);
			Assert.Equal(10, PetEnemyLibrary.GetData(tower.BossId).AtkP);
			Assert.Equal("Boss01", PetEnemyBossLibrary.GetData("Boss01").PetEnemyId);
		}

		// Texts follow the chosen language, keys match in any case, a missing key says so; every popup and help item
		// names texts that the language table has.
		[Fact]
		public void TextsFollowTheLanguageAndEveryPopUpResolves()
		{
			GameData.NewFolder();
			LoadTables();

			// The language is set on the live instance with no reload, so GetText must read
			// LanguageType at each lookup.
			LibraryManager.Instance.LanguageType = LibraryManager.LANGUAGE_TYPE.LT_EN;
			Assert.Equal("Welcome back", LanguageLibrary.GetText("resumesale_TITLE"));
			LibraryManager.Instance.LanguageType = LibraryManager.LANGUAGE_TYPE.LT_KR;
			Assert.Equal("다시 오셨군요", LanguageLibrary.GetText("ResumeSale_Title"));
			// The message shows the key lowercased: "NoSuchText" becomes "nosuchtext". Lookup
			// lowercases keys, which is also why "resumesale_TITLE" matched.
			Assert.Equal("Missing Key: nosuchtext", LanguageLibrary.GetText("NoSuchText"));
			Assert.Null(PopUpLibrary.GetData("NoSuchPopUp"));

			// Failures are collected rather than asserted inside the loop, so a single run lists
			// every bad key as "entryKey:textKey".
			List<string> unresolved = new List<string>();
			foreach (KeyValuePair<string, PopUpData> pair in PopUpLibrary.dataList)
			{
				foreach (string key in new[] { pair.Value.Title, pair.Value.Text })
				{
					if (LanguageLibrary.GetText(key).StartsWith("Missing Key"))
					{
						unresolved.Add(pair.Key + ":" + key);
					}
				}
			}
			// Help entries are keyed by int, and only their titles are checked here.
			foreach (KeyValuePair<int, PopUpData> pair in HelpLibrary.dataList)
			{
				if (LanguageLibrary.GetText(pair.Value.Title).StartsWith("Missing Key"))
				{
					unresolved.Add(pair.Key + ":" + pair.Value.Title);
				}
			}
			Assert.Empty(unresolved);
		}

		// The mission list, crazy-menu list, emergency check and egg shop walk their rows by number up to the library's
		// count (UIMissionListController, UICmListMenuController, RoofController, UIMonsterMenuController): each walk
		// finds every row of its kind, and the eggs carry their prices.
		[Fact]
		public void NumberedWalksFindEveryMissionAndEgg()
		{
			GameData.NewFolder();
			LoadTables();

			List<int> normal = new List<int>();
			// Missions are numbered from 1 in this walk, and numbers with no row return null and
			// are skipped. The expected {0, 2} are mission Ids, not walk numbers.
			for (int i = 0; i < MissionLibrary.NormalMissionCount; i++)
			{
				MissionData data = MissionLibrary.GetData(1, i + 1);
				if (data != null)
				{
					normal.Add(data.Id);
				}
			}
			Assert.Equal(new[] { 0, 2 }, normal);
			List<int> emergency = new List<int>();
			// Unlike the normal walk, the emergency walk asks for numbers starting at 0.
			for (int i = 0; i < MissionLibrary.EmergencyMissionCount; i++)
			{
				MissionData data = MissionLibrary.GetData(DataTable.EventData.TYPE_EVENT, i);
				if (data != null)
				{
					emergency.Add(data.Id);
				}
			}
			Assert.Equal(new[] { 1 }, emergency);
			Assert.Equal(3, MissionLibrary.GetURLSchemeData(1).Id);
			// Starting at -1 lets the check that follows prove that the ref was written.
			int cmIndex = -1;
			Assert.Equal(2, MissionLibrary.GetDataForCrazyMenuName("CM_SERVICE03", ref cmIndex).Id);
			Assert.Equal(2, cmIndex);

			Assert.Equal(3, MonsterEggLibrary.EggCount);
			MonsterEggData tutorialEgg = MonsterEggLibrary.GetData("0");
			Assert.Equal((int)MonsterEggData.EPriceType.eFree, tutorialEgg.CostType);
			List<string> shop = new List<string>();
			// The walk starts at 1 because egg "0" is the free tutorial egg checked above. With
			// EggCount 3, the shop holds "1" and "2", and the cast prints the enum name, such as
			// eCoin.
			for (int i = 1; i < MonsterEggLibrary.EggCount; i++)
			{
				MonsterEggData egg = MonsterEggLibrary.GetData(i.ToString());
				shop.Add(egg.NameE + " " + (MonsterEggData.EPriceType)egg.CostType + " " + egg.Cost);
			}
			Assert.Equal(new[] { "Coin Egg eCoin 500", "Jewel Egg eJewel 5" }, shop);
		}
	}
}
