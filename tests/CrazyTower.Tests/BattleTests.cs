using System.Linq;
using CrazyTowerDatabase;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class BattleTests
	{
		const int Mission = 0;	// MissionTable row 0: costs 50 coins, pays 100 and the crazy menu "cm_food01", enemy 1 (100 HP, food weakness 50 %)

		// The main tower past the tutorials that the battle screens start, with the given floors built (11 and up).
		static void StartAtTheTower(params string[] floors)
		{
			// These tutorials are marked finished, so none interrupts the battle screens.
			SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart", "t_Slothowto", "t_FinishBusiness", "t_EmergencyA", "t_BattleA", "t_BattleB",
				"t_BattleC", "t_levelupticketA", "t_Crane");
			foreach (string floor in floors)
			{
				Assert.True(FloorManager.Instance.BuildFloor(floor, false, true));
				// A floor is finished before the next is built. The newest floor is FloorCount +
				// 9: with 2 floors, floor 11.
				Assert.True(EngineHost.RunUntil(() => FloorManager.GetFloorData(FloorManager.FloorCount + 9).IsNormal(), 300));
			}
		}

		// A tenant of the residential floor 11 hired as the clerk of the restaurant on floor 12.
		static void HireAClerk()
		{
			Assert.True(AvatarManager.Instance.AddAvatar(11));
			// Waits until a tenant moves in, so stayList[0] exists.
			Assert.True(EngineHost.RunUntil(() => ((ResidentialFloorData)FloorManager.GetFloorData(11)).stayList.Count() > 0, 600));
			FloorManager.Instance.EmployAvatar(12, ((ResidentialFloorData)FloorManager.GetFloorData(11)).stayList[0]);
		}

		// The battle screen of the mission, as the mission list opens it.
		static UIBattleInfoController OpenBattleInfo()
		{
			UIController.Instance.CallMenu("BattleInfoPanel", Mission);
			EngineHost.RunFrames(2);
			return Panel<UIBattleInfoController>();
		}

		static T Panel<T>() where T : UISubController
		{
			return (T)Object.FindObjectOfType(typeof(T));
		}

		static void Tap(UIButton button)
		{
			button.Tap();
			EngineHost.RunFrames(2);
		}

		static bool Shows(string panel)
		{
			return UIController.IsOpenMenu && UIController.Instance.CurrentPanel == panel;
		}

		// J19: the attack starts the battle for the mission's cost; the boss climbs the tower, the restaurant's clerk throws at it as
		// it passes (15 a hit: 10, plus its food weakness of 50 %) until it falls; the win pays the reward, opens the restaurant's
		// crazy menu, names the restaurant as the floor that beat it and is stored; its tickets level the restaurant up, and the
		// list's button ends the battle.
		[Fact]
		public void TheClerksBeatTheBossAndTheWinPays()
		{
			StartAtTheTower("residential001", "food01");
			HireAClerk();
			ApplicationData app = ApplicationDataManager.AppData;
			double coin = app.CurrentCoin;
			int exceptions = EngineHost.ExceptionCount;
			UIBattleInfoController info = OpenBattleInfo();
			// The enemy's name, its HP (100) and its weakness (50).
			Assert.Equal(new[] { EnemyLibrary.GetData(1).GetName(), "100", "50" }, info.lbList.Select(l => l.Text));

			Tap(info.attackButton.button);
			Assert.True(EngineHost.RunUntil(() => BattleController.Instance.IsBattle, 600));
			Assert.True(app.IsBattleMode());
			// The mission's cost of 50 is taken as the battle starts.
			Assert.Equal(coin - 50, app.CurrentCoin);
			EnemyController enemy = BattleController.Instance.Enemy;
			Assert.True(EngineHost.RunUntil(() => enemy.IsDead, 1500));
			Assert.False(enemy.IsItemKill);
			// Floor 12 is the restaurant whose clerk threw the last hit.
			Assert.Equal(12, enemy.KillFloor);
			Assert.True(EngineHost.RunUntil(() => Shows("BattleWinPanel"), 150));
			// Two more frames, so the win panel has filled its labels.
			EngineHost.RunFrames(2);

			UIBattleWinController win = Panel<UIBattleWinController>();
			// Coins are 50 up: the 50 paid at the start, then the reward of 100.
			Assert.Equal(coin + 50, app.CurrentCoin);
			Assert.Equal("100", win.coinValue.Text);
			ShopData restaurant = ShopLibrary.GetData("food01");
			Assert.Equal(restaurant.GetName(0), win.floorLabel.Text);
			Assert.Equal(LanguageLibrary.GetText("GetCrazyMenu"), win.fixedLabel.Text);
			Assert.Equal(restaurant.GetItemName(Constants.CharacterID.ID4), win.itemName.Text);
			Assert.True(FloorManager.GetFloorController(12).IsOpenCrazyMenu);
			BattleScoreData score = CrazyTowerDatabaseHelper.Instance.SelectBattleInfo(Mission);
			// In order: wins, losses and attacks of the mission.
			Assert.Equal(new[] { 1, 0, 1 }, new[] { score.Win, score.Lose, score.Attack });
			Assert.Equal(1, score.CrazyMenuList[0]);

			EngineHost.RunFrames(90);
			int tickets = BattleController.Instance.TotalTicket;
			// The ticket count varies between runs, so only its range is pinned.
			Assert.InRange(tickets, 1, 3);
			Tap(win.next.button);
			Assert.True(Shows("FloorUpgradeListPanel"));
			UIFloorUpgradeListController list = Panel<UIFloorUpgradeListController>();
			Assert.True(EngineHost.RunUntil(() => list.next.button.Text == "OK", 120));
			string[] levels = Enumerable.Range(0, list.uiScrollList.ObjectCount)
				.Select(i => list.uiScrollList.GetObject(i).transform.Find("Level").GetComponent<SpriteText>().Text).Where(t => t != "").ToArray();
			int level = FloorManager.GetFloorData(12).Level;
			// The list shows the newest level first: at level 3, "Lv2⇒Lv3" then "Lv1⇒Lv2".
			Assert.Equal(Enumerable.Range(1, level - 1).Reverse().Select(l => "Lv" + l + "⇒Lv" + (l + 1)), levels);
			// Each ticket raises the restaurant at most one level from 1.
			Assert.InRange(level, 2, 1 + tickets);

			Tap(list.next.button);
			Assert.False(UIController.IsOpenMenu);
			Assert.False(app.IsBattleMode());
			// The == of UnityEngine.Object counts a destroyed object as null; Assert.Null would
			// see the live reference.
			Assert.True(enemy == null);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// Attacks with the tower as it is and runs until the boss stands at the top, where the battle offers a continue.
		static UIPopUpMenu BattleUntilTheBossIsAtTheTop(out float entrance)
		{
			Tap(OpenBattleInfo().attackButton.button);
			Assert.True(EngineHost.RunUntil(() => BattleController.Instance.Enemy != null, 300));
			// Noted as the boss appears, to compare with where the continue puts it back.
			entrance = BattleController.Instance.Enemy.Position.y;
			UIPopUpMenu popup = UIController.Instance.popup;
			Assert.True(EngineHost.RunUntil(() => BattleController.Instance.IsBattle && !popup.IsHidden, 1500));
			// The boss stands still at the top while the continue is offered.
			Assert.False(BattleController.Instance.Enemy.IsMove);
			return popup;
		}

		// J19: a boss that reaches the top of a tower without clerks stops there and offers a continue; declined, it escapes: the
		// lose screen shows, the cost stays paid, the defeat is stored, and its button ends the battle.
		[Fact]
		public void TheBossAtTheTopWinsWhenNoContinueIsBought()
		{
			StartAtTheTower();
			ApplicationData app = ApplicationDataManager.AppData;
			double coin = app.CurrentCoin;
			int jewel = app.CurrentJewel;
			int exceptions = EngineHost.ExceptionCount;
			UIPopUpMenu popup = BattleUntilTheBossIsAtTheTop(out _);

			Tap(popup.backButton.button);
			Assert.True(EngineHost.RunUntil(() => Shows("BattleLosePanel"), 150));
			EngineHost.RunFrames(2);
			Assert.False(BattleController.Instance.IsVictory);
			// The cost stays paid after a loss.
			Assert.Equal(coin - 50, app.CurrentCoin);
			Assert.Equal(jewel, app.CurrentJewel);
			BattleScoreData score = CrazyTowerDatabaseHelper.Instance.SelectBattleInfo(Mission);
			Assert.Equal(new[] { 0, 1, 1 }, new[] { score.Win, score.Lose, score.Attack });

			Tap(Panel<UIBattleLoseController>().next.button);
			Assert.False(UIController.IsOpenMenu);
			Assert.False(app.IsBattleMode());
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J19: the continue costs 10 jewels: the crane knocks the boss back down to the entrance and the battle goes on. Without
		// 10 jewels, the jewel shop is offered instead; declined, the continue is offered again.
		[Fact]
		public void AContinueKnocksTheBossBackDownForTenJewels()
		{
			StartAtTheTower();
			ApplicationData app = ApplicationDataManager.AppData;
			int exceptions = EngineHost.ExceptionCount;
			UIPopUpMenu popup = BattleUntilTheBossIsAtTheTop(out float entrance);
			EnemyController enemy = BattleController.Instance.Enemy;
			Assert.True(enemy.Position.y > entrance);
			// Adds whatever brings the wallet to exactly 10: 3 jewels held adds 7, more than 10
			// adds a negative amount.
			app.AddJewel(10 - app.CurrentJewel, 0, true, true);

			Tap(popup.nextButton.button);
			Assert.Equal(0, app.CurrentJewel);
			Assert.True(EngineHost.RunUntil(() => enemy.IsMove, 300));
			// Compared to 3 decimal places.
			Assert.Equal(entrance, enemy.Position.y, 3);
			Assert.True(BattleController.Instance.IsBattle);
			Assert.True(popup.IsHidden);

			Assert.True(EngineHost.RunUntil(() => !popup.IsHidden, 1500));
			Tap(popup.nextButton.button);
			Assert.Equal(0, app.CurrentJewel);
			Assert.False(popup.IsHidden);
			// Popup 1 offers the jewel shop, popup 0 the continue.
			Assert.Equal(1, popup.No);
			Tap(popup.backButton.button);
			Assert.False(popup.IsHidden);
			Assert.Equal(0, popup.No);
			Tap(popup.nextButton.button);
			Assert.Equal(1, popup.No);
			Tap(popup.nextButton.button);
			Assert.True(Shows("JewelMenuPanel"));
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J19: the bomb of the item bar: its button stays off until the bar has charged its cost (10 at level 1, 1 a second), then a
		// tap spends the cost and drops a bomb onto the boss; its 100 damage beat the boss (100 HP), so no floor is the winner.
		[Fact]
		public void TheBombOfTheItemBarBeatsTheBoss()
		{
			StartAtTheTower("residential001");
			int exceptions = EngineHost.ExceptionCount;
			Tap(OpenBattleInfo().attackButton.button);
			Assert.True(EngineHost.RunUntil(() => BattleController.Instance.IsBattle, 600));
			EnemyController enemy = BattleController.Instance.Enemy;
			UIButton bomb = UIController.Instance.BattleItem.BombObject.transform.Find("Button").GetComponent<UIButton>();
			Assert.Equal("10", UIController.Instance.BattleItem.BombObject.transform.Find("Frame/Cost").GetComponent<SpriteText>().Text);

			Tap(bomb);
			// The first tap, before the bar has charged, drops nothing and leaves the button off.
			Assert.False(bomb.controlIsEnabled);
			Assert.Null(Object.FindObjectOfType(typeof(BattleItemController)));
			Assert.True(EngineHost.RunUntil(() => bomb.controlIsEnabled, 400));
			Assert.Equal(10, BattleController.ItemCost);
			Tap(bomb);
			Assert.Equal(0, BattleController.ItemCost);
			Assert.False(bomb.controlIsEnabled);
			Assert.NotNull(Object.FindObjectOfType(typeof(BattleItemController)));
			// The boss's HP is unchanged right after the tap: the bomb is still falling.
			Assert.Equal(100, enemy.HitPoint);

			Assert.True(EngineHost.RunUntil(() => enemy.IsDead, 90));
			Assert.True(enemy.IsItemKill);
			Assert.True(EngineHost.RunUntil(() => Shows("BattleWinPanel"), 150));
			EngineHost.RunFrames(2);
			// No floor beat the boss, so the win screen names none.
			Assert.Equal(LanguageLibrary.GetText("NoneMVPFloor"), Panel<UIBattleWinController>().floorLabel.Text);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J20: from the lose screen (a battle given up with the pause button), the upgrade button opens the upgrade menu; buying
		// the bomb's next level (25 jewels) raises and stores it, so the next battle's bomb costs 9. Without the jewels for the
		// next level (100), the jewel shop is offered and the level stays.
		[Fact]
		public void AnUpgradeBoughtAfterALostBattleMakesTheBombCheaper()
		{
			StartAtTheTower();
			ApplicationData app = ApplicationDataManager.AppData;
			// 120 jewels: the first level (25) leaves 95, short of the next level's 100.
			app.AddJewel(120 - app.CurrentJewel, 0, true, true);
			int exceptions = EngineHost.ExceptionCount;
			Tap(OpenBattleInfo().attackButton.button);
			Assert.True(EngineHost.RunUntil(() => BattleController.Instance.IsBattle, 600));
			EngineHost.RunFrames(2);
			Tap(UIController.Instance.PauseButton.GetComponent<UIButton>());
			// The pause popup's next button gives up the battle.
			Tap(UIController.Instance.popup.nextButton.button);
			Assert.True(Shows("BattleLosePanel"));
			EngineHost.RunFrames(2);

			Tap(Panel<UIBattleLoseController>().upgrade.button);
			Assert.True(Shows("BattleUpgradeMenuPanel"));
			EngineHost.RunFrames(2);
			Assert.False(app.IsBattleMode());
			// The menu of type 5 is the bomb's, as its label below shows.
			UIUpgradeMenu menu = Panel<UIBattleUpgradeMenuController>().menus.Single(m => m.type == 5);
			SpriteText label = menu.transform.Find("ItemLabel").GetComponent<SpriteText>();
			SpriteText price = menu.transform.Find("Price").GetComponent<SpriteText>();
			Assert.Equal(LanguageLibrary.GetText("UpgradeBomb") + " Lv1", label.Text);
			Assert.Equal("25", price.Text);

			Tap(menu.transform.Find("BuyButton").GetComponent<UIButton>());
			Tap(UIController.Instance.popup.nextButton.button);
			Assert.Equal(95, app.CurrentJewel);
			// Index 3 of BattleItemLevel holds the bomb's level.
			Assert.Equal(2, app.BattleItemLevel[3]);
			Assert.Equal(LanguageLibrary.GetText("UpgradeBomb") + " Lv2", label.Text);
			Assert.Equal("100", price.Text);
			// A fresh ApplicationData read from the database, so the check covers the stored
			// level.
			ApplicationData stored = new ApplicationData();
			CrazyTowerDatabaseHelper.Instance.InitAppData(ref stored);
			Assert.Equal(new[] { 1, 1, 1, 2 }, stored.BattleItemLevel);

			Tap(menu.transform.Find("BuyButton").GetComponent<UIButton>());
			Tap(UIController.Instance.popup.nextButton.button);
			Assert.Equal(95, app.CurrentJewel);
			Assert.Equal(2, app.BattleItemLevel[3]);
			// The second popup offers the jewel shop.
			Tap(UIController.Instance.popup.nextButton.button);
			Assert.True(Shows("JewelMenuPanel"));

			UIController.Instance.EndMenu();
			EngineHost.RunFrames(2);
			Tap(OpenBattleInfo().attackButton.button);
			Assert.True(EngineHost.RunUntil(() => BattleController.Instance.IsBattle, 600));
			// The bomb's cost at level 2.
			Assert.Equal("9", UIController.Instance.BattleItem.BombObject.transform.Find("Frame/Cost").GetComponent<SpriteText>().Text);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}
	}
}
