using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class MissionTests
	{
		// The battle record of a mission as BattleController stores it after its fights.
		static void Fought(int missionId, int win, params int[] crazyMenus)
		{
			// The stored record is read first, so fields not set here keep their values when it is
			// written back.
			BattleScoreData score = CrazyTowerDatabaseHelper.Instance.SelectBattleInfo(missionId);
			// One more attack than wins: Fought(0, 2) stores 3 attacks and 2 wins.
			score.Attack = win + 1;
			score.Win = win;
			for (int i = 0; i < crazyMenus.Length; i++)
			{
				// crazyMenus[i] goes to menu slot i. A 1 shows as a won menu (cm_on) in the
				// hunting list.
				score.setCrazyMenu(i, crazyMenus[i]);
			}
			CrazyTowerDatabaseHelper.Instance.InsertBattleInfo(score);
		}

		static void Tap(UIButton button)
		{
			button.Tap();
			EngineHost.RunFrames(2);
		}

		static T Panel<T>() where T : UISubController
		{
			return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
		}

		static void TapHunting()
		{
			Tap(UIController.Instance.transform.Find("HunttingButton").GetComponent<UIButton>());
		}

		static string Text(Transform item, string path)
		{
			SpriteText text = item.Find(path).GetComponent<SpriteText>();
			// A hidden label reads as null, so the checks can tell a hidden text from a shown one.
			return text.IsHidden() ? null : text.Text;
		}

		static string SpriteName(tk2dSprite sprite)
		{
			return sprite.IsHidden() ? null : sprite.collection.spriteNames[sprite.spriteId];
		}

		static List<Transform> Items(UICustomScrollList list)
		{
			// The items are copied in display order when this is called. Later changes to the list
			// do not show in the copy.
			return Enumerable.Range(0, list.Count).Select(i => list.GetObject(i).transform).ToList();
		}

		// J17: past the first crisis (the emergency mission), the tower's hunting button lists the open missions: Boss Battle 1,
		// fought and won twice, with the crazy menus it gave; Boss Battle 2, opened by that win, new; the partner's special
		// tower (the device is Japanese), new. The list's first look ends the step that points at the button and starts the
		// next; a tap on a mission closes the list and opens that mission's battle screen.
		[Fact]
		public void TheHuntingListShowsTheOpenMissionsAndOpensTheChosenOne()
		{
			SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart", "t_Slothowto", "t_FinishBusiness");
			// Mission 1 is the emergency mission, so this win is the first crisis won and unlocks
			// hunting.
			Fought(1, 1);
			// Boss Battle 1 won twice, with menus 0 and 2 gained.
			Fought(0, 2, 1, 0, 1, 0);
			// A restart makes the game read the records written straight into the database.
			EventTests.Restart();
			int exceptions = EngineHost.ExceptionCount;

			TapHunting();

			Assert.Equal("MissionListPanel", UIController.Instance.CurrentPanel);
			UICustomScrollList list = Panel<UIMissionListController>().uiScrollList;
			List<Transform> items = Items(list);
			Assert.Equal(new[] { "Boss Battle 1", "Boss Battle 2", "Special Tower" }, items.Select(i => Text(i, "Name")));
			// "New" marks only the missions not yet fought.
			Assert.Equal(new[] { null, "New", "New" }, items.Select(i => Text(i, "New") == null ? null : "New"));
			Assert.Equal(new[] { "2", null, null }, items.Select(i => Text(i, "Win/WinValue")));
			// These mirror the menus 1, 0, 1, 0 stored for mission 0 above.
			Assert.Equal(new[] { "cm_on", "cm_off", "cm_on", "cm_off" }, items[0].GetComponent<UIMissionItem>().cmList.Select(SpriteName));
			Assert.True(TutorialManager.IsFinish("t_BattleA"));
			Assert.True(TutorialManager.Instance.IsCurrentHelp("t_BattleB"));

			// Item 1 is Boss Battle 2, hence CurrentID 2 below.
			list.GetItem(1).Tap();
			EngineHost.RunFrames(2);

			Assert.Equal("BattleInfoPanel", UIController.Instance.CurrentPanel);
			Assert.Equal(2, UIController.Instance.CurrentID);
			// Closing the list empties it.
			Assert.Equal(0, list.Count);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// Hunting stays locked until the first crisis is won (a popup says so, no list opens); then the list holds only the
		// missions whose opening condition holds: Boss Battle 2 waits for a win of Boss Battle 1.
		[Fact]
		public void HuntingOpensWithTheFirstCrisisWonAndAMissionWithTheWinBeforeIt()
		{
			SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart", "t_Slothowto", "t_FinishBusiness");
			TapHunting();
			// A locked tap opens no menu, only the popup.
			Assert.False(UIController.IsOpenMenu);
			Assert.Equal("Lock Battle Label Title", UIController.Instance.popup.titleLabel.Text);

			Fought(1, 1);
			// Boss Battle 1 is fought but not won, so Boss Battle 2 must stay out of the list.
			Fought(0, 0);
			EventTests.Restart();
			TapHunting();

			Assert.Equal(new[] { "Boss Battle 1", "Special Tower" }, Items(Panel<UIMissionListController>().uiScrollList).Select(i => Text(i, "Name")));
		}

		// J17: a floor built from the build menu that raises the tower's rank (the 5th floor: rank 1 to 2) brings the rank-up
		// screen: the floor count, two stars, the floor's bonus jewel and the review offer. The review button pays its jewels
		// once, keeps that in the save and opens the store page; the next button closes the screen.
		[Fact]
		public void ARankRaisingBuildShowsTheRankUpScreenAndTheReviewPaysOnce()
		{
			EventTests.TowerWith("residential001", "residential002", "food01", "food02");
			TutorialManager.Finish("t_ApartmentB");
			TutorialManager.Finish("t_SelectRestaurantA");
			ApplicationData app = ApplicationDataManager.AppData;
			List<string> urls = new List<string>();
			// An opened store page shows only in the log. The URL is what follows the 9 characters
			// of "OpenURL: ".
			Action<LogType, string> logged = (type, message) => { if (message.StartsWith("OpenURL: ")) urls.Add(message.Substring(9)); };
			int exceptions = EngineHost.ExceptionCount;
			UIController.Instance.CallMenu("BuildMenuPanel", 0);
			EngineHost.RunFrames(2);

			Tap(Panel<UIBuildMenuController>().transform.Find("Residential/Button").GetComponent<UIButton>());

			Assert.Equal("RankUpMenuPanel", UIController.Instance.CurrentPanel);
			Assert.Equal(6, FloorManager.FloorCount);
			UIRankUpMenuController rankUp = Panel<UIRankUpMenuController>();
			Assert.Equal("Rank Up Label 6", rankUp.rankupLabel.Text);
			Assert.Equal("★★", rankUp.stars.Text);
			Assert.Equal("Build Floor Bonus Text 1", rankUp.jewelLabel.Text);
			Assert.Equal("Before Review Label 5", rankUp.reviewLabel.Text);
			int jewel = app.CurrentJewel;

			// The handler is removed in finally, so a failing tap cannot leave it attached for
			// later tests.
			Debug.Logged += logged;
			try
			{
				Tap(rankUp.review.button);
				// The second tap still opens the store page (two URLs below), but the jewels rise
				// by 5 only once.
				Tap(rankUp.review.button);
			}
			finally
			{
				Debug.Logged -= logged;
			}

			Assert.Equal(jewel + 5, app.CurrentJewel);
			Assert.True(app.IsReview);
			Assert.True(CrazyTowerDatabase.MiscellEntityManager.GetEntity().is_reviewed);
			Assert.Equal("Later Review Label", rankUp.reviewLabel.Text);
			Assert.Equal(new[] { "market://details?id=com.example.tower", "market://details?id=com.example.tower" }, urls);

			Tap(rankUp.next.button);
			Assert.False(UIController.IsOpenMenu);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J17: the crazy-menu collection, opened from a floor (as the store menu does): a row per normal mission, named once
		// won ("??????" before); the collected count over all four menus of each row; the cursor starts on the menu that this
		// floor sells, named with its shop. A tap on a menu not yet won nor sold in the tower shows it unknown.
		[Fact]
		public void TheCrazyMenuCollectionShowsWhatWasWonAndWhereItIsSold()
		{
			EventTests.TowerWith("food01");
			Fought(0, 1, 1, 0, 0, 0);
			int exceptions = EngineHost.ExceptionCount;

			// 11 is the floor the collection is opened from. Its shop decides where the cursor
			// starts.
			UIController.Instance.CallMenu("CmListMenuPanel", 11);
			EngineHost.RunFrames(2);

			UICmListMenuController collection = Panel<UICmListMenuController>();
			List<UICrazyMenuItem> rows = Items(collection.uiScrollList).Select(i => i.GetComponent<UICrazyMenuItem>()).ToList();
			Assert.Equal(new[] { "Boss Battle 1", "??????" }, rows.Select(r => r.missionName.Text));
			// White marks the menu won in slot 0 by Fought(0, 1, 1, 0, 0, 0); black marks the
			// rest.
			Assert.Equal(new[] { Color.white, Color.black, Color.black, Color.black }, rows[0].cmList.Select(s => s.color));
			// "1/8": two normal missions of four menus each, with one collected.
			Assert.Equal("1/8", collection.totalNumLabel.Text);
			Assert.Equal(ShopLibrary.GetCrazyMenu("cm_food01").GetName(), collection.cmNameLabel.Text);
			Assert.Equal(ShopLibrary.GetData("food01").GetName(0), collection.shopNameLabel.Text);
			// The cursor is moved under the menu sprite it points at.
			Assert.Same(rows[0].cmList[0].transform, collection.cursor.transform.parent);

			// Menu 1 was neither won nor sold by the tower's only shop, food01.
			rows[0].btnList[1].Tap();
			EngineHost.RunFrames(2);

			Assert.Equal("?????", collection.cmNameLabel.Text);
			Assert.Equal("?????", collection.shopNameLabel.Text);
			Assert.Same(rows[0].cmList[1].transform, collection.cursor.transform.parent);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}
	}
}
