using CrazyTowerDatabase;
using UnityEngine;
using Xunit;
using static CrazyTower.Tests.HudTests;
using static CrazyTower.Tests.LuckyTimeTests;

namespace CrazyTower.Tests
{
	public class TutorialTests
	{
		// J32: the first run's tutorial played to its end by the player's taps: the battle tutorial's bomb lesson (its tap unlocks
		// the items and the bomb wins the battle, paid from the starting wallet), the battle tutorial's end popups and the main
		// scene; there the roof's build menu starts the business tutorial, whose guide marks lead through the apartment, its
		// tenant, the restaurant, its clerk and stock, the first sale and the slot to lucky time and the end panel (5000 coins,
		// 10 jewels, stored); then the main menu and the jewel shop open.
		[Fact]
		public void TheFirstRunsTutorialIsPlayedToItsEndByTaps()
		{
			GameServer.EnsureStarted();
			GameData.NewFolder();
			// The run starts and waits until the bomb lesson is the current step.
			GameData.Start(() => TutorialManager.Instance.IsCurrentHelp("t_BattleItem"));
			ApplicationData app = ApplicationDataManager.AppData;
			// Only exceptions raised after this point fail the test; the start is counted out.
			int exceptions = EngineHost.ExceptionCount;
			Assert.Equal(1000 - 50, app.CurrentCoin);	// the starting wallet less the first mission's cost
			ReadPopup();
			Tap(UIController.Instance.BattleItem.BombObject.transform.Find("Button").GetComponent<UIButton>());
			Read("t_BattleC");
			Tap(Object.FindObjectOfType<UIBattleWinController>().next.button);
			Read("t_levelupticketA");
			UIFloorUpgradeListController list = Object.FindObjectOfType<UIFloorUpgradeListController>();
			// The list's button is tapped only once it reads "OK".
			Assert.True(EngineHost.RunUntil(() => list.next.button.Text == "OK", 300));
			Tap(list.next.button);
			Read("t_Battle01");
			Read("t_FinishBattle");
			// The roof is tapped only once scene 2 is loaded and its slot exists.
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevel == 2 && Slot.Instance != null, 600));

			Tap(RoofController.Instance.build.button);
			Read("t_ApartmentB");
			Tap(Button("BuildMenuPanel/Residential/Button"));
			Read("t_JewelA");
			ReadPopup();
			TapFloor(11);
			ReadPopup();
			Read("t_ResidentcallA");
			// The same floor again, now the apartment, opens its menu for the tenant.
			TapFloor(11);
			Read("t_ResidentcallB");
			Tap(Button("ApartmentMenuPanel/Item0"));
			Read("t_ResidentcallC");
			Tap(Button("AddAvatarPanel/NPCButton/Button"));
			Read("t_ResidentcallD");
			Tap(Button("/UIController/CloseButton"));
			Tap(RoofController.Instance.build.button);
			Read("t_SelectRestaurantA");
			Tap(Button("BuildMenuPanel/Food/Button"));
			Read("t_JewelB");
			ReadPopup();
			TapFloor(12);
			ReadPopup();
			Read("t_BuildRestaurantB");
			// The apartment's floor again, to set its tenant to work at the restaurant.
			TapFloor(11);
			Read("t_Neet");
			Tap(Button("ApartmentMenuPanel/Item0"));
			Read("t_Hope");
			Tap(Button("AvatarMenuPanel/Work"));
			Read("t_selectstore");
			Tap(Object.FindObjectOfType<UIWorkMenuController>().uiScrollList.GetItem(0));
			Read("t_StaffDirections");
			TapFloor(12);
			Read("t_Tension");
			Tap(Button("StoreMenuPanel/Item0/Goods"));
			// The restaurant's floor is tapped a second time for the quick-stock step.
			TapFloor(12);
			Read("t_Quickstock");
			Tap(Button("StoreMenuPanel/Item0/Goods"));
			ReadPopup();
			Read("t_StockfinishA");
			TapFloor(12);
			Read("t_Sellstart");
			Read("t_Slothowto");
			UIButton entrance = EntranceController.Instance.transform.Find("FloorButton").GetComponent<UIButton>();
			Tap(entrance);
			UIPopUpMenu popup = UIController.Instance.popup;
			// The slot's runs can show VIP popups before the resident step; each one is tapped on,
			// and while the slot is playable the entrance is tapped again, until the resident step
			// becomes current.
			Assert.True(EngineHost.RunUntil(() =>
			{
				if (TutorialManager.Instance.IsCurrentHelp("t_Slotresident"))
				{
					return true;
				}
				if (!popup.IsHidden)
				{
					popup.nextButton.button.Tap();	// the VIPs' steps
				}
				else if (app.IsPlaySlot)
				{
					entrance.Tap();
				}
				return false;
			}, 3000));
			Read("t_Slotresident");
			Read("t_LuckyTime1");
			UIButton lucky = LuckyTimeController.Instance.GetComponentInChildren<UILuckyTimeButton>().transform.Find("Button").GetComponent<UIButton>();
			Assert.True(EngineHost.RunUntil(() => lucky.controlIsEnabled, 600));	// once the slot is free again
			Tap(lucky);
			Read("t_LuckyTime2");
			Read("t_LuckyTime3");
			Assert.True(EngineHost.RunUntil(() => TutorialManager.Instance.IsCurrentHelp("t_LuckyTime4") && !popup.IsHidden, 3000));
			// These are read before the tap; the loop below keeps refreshing the coins until the
			// jewels change.
			double coin = app.CurrentCoin;
			int jewel = app.CurrentJewel;
			popup.nextButton.button.Tap();
			Assert.True(EngineHost.RunUntil(() =>	// the sales go on meanwhile: the coins are read against the frame before the reward
			{
				if (app.CurrentJewel != jewel)
				{
					return true;
				}
				coin = app.CurrentCoin;
				return false;
			}, 600));

			Assert.Equal("TutorialEndMenuPanel", UIController.Instance.CurrentPanel);
			Assert.Equal(coin + 5000, app.CurrentCoin);
			Assert.Equal(jewel + 10, app.CurrentJewel);
			Tap(Object.FindObjectOfType<UITutorialEndMenuController>().next.button);
			Tap(Button("/UIController/MenuBar/MenuButton"));
			Assert.Equal("MainMenuPanel", UIController.Instance.CurrentPanel);
			Tap(Button("/UIController/CloseButton"));
			Tap(UIMenuBar.Instance.jewelButton);
			Assert.Equal("JewelMenuPanel", UIController.Instance.CurrentPanel);
			// The stored state is checked only after the database is closed, so the end flag and
			// the jewels are read as the run stored them.
			DatabaseFactory.CloseDatabase();
			Assert.True(TutorialManager.IsFinishBusinessTutorial());
			Assert.Equal(app.CurrentJewel, MiscellEntityManager.GetEntity().jewel);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// The slot's tutorial as the entrance runs it: once the first sale's step is done, the main scene's entrance starts the
		// step on its slot (EntranceController.Start), its popup pausing the game; the player's tap on the entrance ends it as
		// done, the popup goes and the game runs again, and the step stays done.
		[Fact]
		public void TheSlotTutorialEndsWithTheEntranceTap()
		{
			EntranceController entrance = SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart");
			// Only exceptions raised after this point fail the test; the start is counted out.
			int exceptions = EngineHost.ExceptionCount;
			Assert.True(TutorialManager.Instance.IsCurrentHelp("t_Slothowto"));
			Assert.False(UIController.Instance.popup.IsHidden);
			Assert.True(ApplicationDataManager.AppData.IsPause);

			entrance.TapFloorButton();
			EngineHost.RunFrames(2);

			Assert.False(TutorialManager.Instance.IsTutorial);
			Assert.True(UIController.Instance.popup.IsHidden);
			Assert.False(ApplicationDataManager.AppData.IsPause);
			DatabaseFactory.CloseDatabase();
			Assert.True(TutorialManager.IsFinish("t_Slothowto"));
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// The step's popup is read once it shows.
		static void Read(string step)
		{
			// The step's name is the failure message, so a timeout shows which step never came.
			Assert.True(EngineHost.RunUntil(() => TutorialManager.Instance.IsCurrentHelp(step) && !UIController.Instance.popup.IsHidden, 3000), step);
			ReadPopup();
		}

		static void TapFloor(int key)
		{
			Tap(FloorManager.GetFloorController(key).transform.Find("FloorButton").GetComponent<UIButton>());
		}
	}
}
