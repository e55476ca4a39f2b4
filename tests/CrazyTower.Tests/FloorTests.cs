using CrazyTowerDatabase;
using GameTables;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class FloorTests
	{
		static ApplicationData App
		{
			get { return ApplicationDataManager.AppData; }
		}

		static UIPopUpMenu Popup
		{
			get { return UIController.Instance.popup; }
		}

		// The main tower of a player past every tutorial step, whose booth battles (the emergency missions that the roof's
		// build button starts first) are won, and whose next floor event is an hour away (none comes during a test).
		static void StartPastTheTutorials()
		{
			GameServer.EnsureStarted();
			GameData.NewFolder();
			LibraryTests.LoadTables();
			// The loop walks a copy of the values, so Finish can change dataList without breaking
			// the enumeration.
			foreach (TutorialData step in new System.Collections.Generic.List<TutorialData>(TutorialLibrary.dataList.Values))
			{
				TutorialManager.Finish(step);
			}
			// Every event-type mission gets a stored win, so no emergency mission is pending and
			// the roof's build button goes straight to building.
			foreach (MissionData mission in MissionLibrary.dataList.Values)
			{
				if (mission.Type == DataTable.EventData.TYPE_EVENT)
				{
					BattleScoreData won = CrazyTowerDatabaseHelper.Instance.SelectBattleInfo(mission.Id);
					won.Win = 1;
					CrazyTowerDatabaseHelper.Instance.InsertBattleInfo(won);
				}
			}
			CrazyTowerDatabaseHelper.Instance.InsertNextEventTime(System.DateTime.Now.AddHours(1));
			// Up to 600 frames for level 2 to load with its floors and the slot; the two extra
			// frames let their first updates run before any tap.
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevel == 2 && FloorManager.FloorList.Count > 0 && Slot.Instance != null, 600));
			EngineHost.RunFrames(2);
		}

		static void Tap(AutoSpriteControlBase control)
		{
			control.Tap();
			// Two frames after each tap let its handlers and the panel they open run before the
			// caller asserts.
			EngineHost.RunFrames(2);
		}

		static void TapFloor(int key)
		{
			Tap(FloorManager.GetFloorController(key).transform.Find("FloorButton").GetComponent<UIButton>());
		}

		/// <summary>
		/// FindObjectOfType gives null when no such object is live, so a closed panel shows up as a
		/// null reference on first use.
		/// </summary>
		static T Panel<T>() where T : Object
		{
			return (T)Object.FindObjectOfType(typeof(T));
		}

		static string PopupText(string key, params object[] args)
		{
			// The expected message is built from the same popup key and language table as the
			// game's, so only the key and the arguments are tested.
			return string.Format(LanguageLibrary.GetText(PopUpLibrary.GetData(key).Text), args);
		}

		static FloorEntity Stored(FloorData floor)
		{
			return FloorEntityManager.GetEntityByFloorSeq(floor.Floor, 0);
		}

		// The tower past the tutorials with an apartment (key 11) and a restaurant (key 12), both built, and the apartment's
		// one tenant working as the restaurant's first clerk; returns the restaurant.
		static CommercialFloorData RestaurantWithAClerk()
		{
			StartPastTheTutorials();
			Assert.True(FloorManager.Instance.BuildFloor("residential001", false, true));
			EngineHost.RunFrames(60);
			Assert.True(FloorManager.Instance.BuildFloor("food01", false, true));
			EngineHost.RunFrames(60);
			Assert.True(AvatarManager.Instance.AddAvatar(11));
			EngineHost.RunFrames(10);
			// EmployAvatar returns 0 when the hire succeeds; the clerk is the apartment's first
			// and only tenant.
			Assert.Equal(0, FloorManager.Instance.EmployAvatar(12, ((ResidentialFloorData)FloorManager.GetFloorData(11)).stayList[0]));
			EngineHost.RunFrames(2);
			return (CommercialFloorData)FloorManager.GetFloorData(12);
		}

		static UIStoreItemMenu StoreItem(int index)
		{
			// This fails clearly when another panel is open, before the index goes into the wrong
			// menu.
			Assert.Equal("StoreMenuPanel", UIController.Instance.CurrentPanel);
			return Panel<UIStoreMenuController>().uiStoreItemMenus[index];
		}

		// J8: the roof's build button opens the build menu; choosing food builds a food shop on top for the GenerateFloorTable
		// coins of the tower's size, with the next floor's bonus jewel and its popup; a tap on the new floor offers to finish
		// it for a jewel per 10 minutes left, and yes finishes it at once (in the save too).
		[Fact]
		public void TheRoofBuildsTheChosenShopAndJewelsFinishIt()
		{
			StartPastTheTutorials();
			double coins = App.CurrentCoin;
			int jewels = App.CurrentJewel;
			int exceptions = EngineHost.ExceptionCount;

			Tap(RoofController.Instance.build.button);
			Assert.Equal("BuildMenuPanel", UIController.Instance.CurrentPanel);
			UIBuildButton food = Panel<UIBuildMenuController>().buttonList[1];
			// The food button's count is "0" because no food shop stands yet.
			Assert.Equal("0", food.transform.Find("Frame/NumLabel").GetComponent<SpriteText>().Text);
			Tap(food.transform.Find("Button").GetComponent<UIButton>());

			// The first floor built on this tower takes key 11, as the apartment does in
			// RestaurantWithAClerk.
			FloorData floor = FloorManager.GetFloorData(11);
			Assert.True(floor.IsCommercial() && floor.IsBuilding());
			Assert.Equal(1, ShopLibrary.GetData(floor.FloorId).IndustryType);
			Assert.False(UIController.IsOpenMenu);
			// The tower counts one floor before this build (two after, as the next test shows), so
			// the price is row 1 and the bonus is that of floor 2.
			Assert.Equal(coins - GenerateFloorLibrary.GetData(1).coin, App.CurrentCoin);
			int bonus = GenerateFloorLibrary.GetBonusJewel(2);
			Assert.Equal(jewels + bonus, App.CurrentJewel);
			Assert.Equal(PopupText("BuildFloorBonus", bonus), Popup.nowData.mes);
			Tap(Popup.nextButton.button);
			EngineHost.RunFrames(60);

			TapFloor(11);
			Assert.False(Popup.IsHidden);
			// The quick-build price for the time left on a build that has just started is 1 jewel.
			Assert.Equal(PopupText("QucikBuild", 1), Popup.nowData.mes);
			Tap(Popup.nextButton.button);

			Assert.True(floor.IsNormal());
			Assert.Equal(jewels + bonus - 1, App.CurrentJewel);
			Assert.True(FloorManager.GetFloorController(11).transform.Find("ElapsedTime/Label").GetComponent<SpriteText>().IsHidden());
			// 0 is the stored state of a finished floor, as 4 is that of an empty one in the
			// delete test.
			Assert.Equal(0, Stored(floor).floor_state);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J8: without the coins for the next floor the roof's button only says so (no menu, no floor); without the jewels to
		// finish a building floor the yes of its quick-build popup only says so, and the floor goes on building.
		[Fact]
		public void WithoutCoinsOrJewelsNothingIsBuiltOrFinished()
		{
			StartPastTheTutorials();
			Assert.True(FloorManager.Instance.BuildFloor("food01"));
			EngineHost.RunFrames(60);
			// Adding minus the balance zeroes both currencies without touching the stored purchase
			// counters.
			App.AddCoin(-App.CurrentCoin);
			App.AddJewel(-App.CurrentJewel);

			Tap(RoofController.Instance.build.button);
			Assert.False(UIController.IsOpenMenu);
			Assert.Equal(PopupText("InsufficientCoin"), Popup.nowData.mes);
			// Two floors still: the tower's first one and the food shop, so the roof built
			// nothing.
			Assert.Equal(2, FloorManager.FloorCount);
			Tap(Popup.backButton.button);

			TapFloor(11);
			Tap(Popup.nextButton.button);
			Assert.Equal(PopupText("InsufficientJewel"), Popup.nowData.mes);
			Assert.False(Popup.IsHidden);
			Assert.True(FloorManager.GetFloorData(11).IsBuilding());
			Assert.Equal(0, App.CurrentJewel);
		}

		// J9: a tap on a restaurant opens its store menu; its clerk's goods show their price, and a tap stocks them: the
		// coins go, the goods come in the item's stocking time, stored. The store menu offers to finish stocking for a jewel
		// per 10 minutes left; a tap on the floor then puts the stocked goods on sale, and the first visitor buys one at
		// once for the goods' unit price; the menu sells the rest at once for a jewel per 10 goods, crediting all, and the
		// next visitor, on its way then, buys nothing.
		[Fact]
		public void TheStoreMenuStocksAndSellsAndJewelsFinishBoth()
		{
			CommercialFloorData shop = RestaurantWithAClerk();
			FloorController floor = FloorManager.GetFloorController(12);
			int exceptions = EngineHost.ExceptionCount;
			double coins = App.CurrentCoin;
			int jewels = App.CurrentJewel;

			TapFloor(12);
			UIStoreItemMenu item = StoreItem(0);
			Assert.Equal("00:04", item.stockTime.Text);
			int price = int.Parse(item.itemValue.Text);
			Tap(item.goodsGroup.button);
			Assert.False(UIController.IsOpenMenu);
			Assert.True(shop.IsDelivering(0));
			Assert.Equal(coins - price, App.CurrentCoin);
			// The goods on their way are counted in Sales at once, as many as the floor's stock
			// for item 0 at amount 1.
			Assert.Equal(floor.GetItemStock(0, 1), shop.Sales[0]);
			Assert.Equal(FloorData.FLOORITEM_DELIVERING, Stored(shop).item_status[0]);
			// The label may already have ticked under four minutes during the frames run, so 03
			// and 04 both pass.
			Assert.Matches("^00:0[34]:", floor.transform.Find("ElapsedTime/Label").GetComponent<SpriteText>().Text);

			TapFloor(12);
			Tap(StoreItem(0).goodsGroup.button);
			Assert.Equal(PopupText("QuickDeliveringJewel", 1), Popup.nowData.mes);
			Tap(Popup.nextButton.button);
			Assert.True(shop.IsFinishDelivering(0));
			Assert.Equal(jewels - 1, App.CurrentJewel);

			int stock = shop.Sales[0];
			coins = App.CurrentCoin;
			TapFloor(12);
			Assert.False(UIController.IsOpenMenu);
			Assert.True(shop.IsOnSale(0));
			// The tap puts the goods on sale, and the first visitor buys one within the same
			// frames.
			Assert.Equal(stock - 1, shop.Sales[0]);
			int unitPrice = GameParameter.Instance.GoodsUnitPrice(0);
			Assert.Equal(coins + unitPrice, App.CurrentCoin);

			TapFloor(12);
			Tap(StoreItem(0).goodsGroup.button);
			// The stock less the one sold is rounded up to whole tens: a stock of 21 leaves 20
			// goods for 2 jewels, 22 leaves 21 for 3.
			int quick = (stock + 8) / 10;
			Assert.Equal(PopupText("QuickSaleJewel", quick), Popup.nowData.mes);
			// the floor's flag for the item is free when the first visitor is done and taken when the next sets off; the
			// quick sale stops that visitor and frees it again, for the goods stocked next
			bool[] visitorFree = (bool[])typeof(FloorController).GetField("isNextVisitor",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(floor);
			// First wait until the first visitor is done, then until the next one sets off, so the
			// quick sale meets a visitor on its way.
			Assert.True(EngineHost.RunUntil(() => visitorFree[0], 300));
			Assert.True(EngineHost.RunUntil(() => !visitorFree[0], 30));
			Tap(Popup.nextButton.button);
			Assert.Equal(FloorData.FLOORITEM_NONE, shop.ItemStatus[0]);
			Assert.True(visitorFree[0], "the visitor flag stays taken after the quick sale");
			// coins was read before the first sale: its one unit plus the quick sale's stock - 1
			// units give stock * unitPrice.
			Assert.Equal(coins + stock * unitPrice, App.CurrentCoin);
			Assert.Equal(jewels - 1 - quick, App.CurrentJewel);
			Assert.Equal(FloorData.FLOORITEM_NONE, Stored(shop).item_status[0]);
			// One visitor interval in frames; unchanged coins afterwards show that the stopped
			// visitor bought nothing.
			EngineHost.RunFrames((int)(FloorManager.Instance.VisitorFrequency / Time.deltaTime));
			Assert.Equal(coins + stock * unitPrice, App.CurrentCoin);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J9: without the coins for the goods the store menu says so and stays open, nothing stocked; without the jewels the
		// quick finish says so and the goods go on coming.
		[Fact]
		public void WithoutCoinsOrJewelsTheStoreMenuOnlySaysSo()
		{
			CommercialFloorData shop = RestaurantWithAClerk();
			double coins = App.CurrentCoin;
			App.AddCoin(-coins);

			TapFloor(12);
			Tap(StoreItem(0).goodsGroup.button);
			Assert.Equal(PopupText("InsufficientCoin"), Popup.nowData.mes);
			Assert.Equal("StoreMenuPanel", UIController.Instance.CurrentPanel);
			Assert.Equal(FloorData.FLOORITEM_NONE, shop.ItemStatus[0]);
			Tap(Popup.backButton.button);

			App.AddCoin(coins);
			App.AddJewel(-App.CurrentJewel);
			// With the coins back this tap stocks item 0; stocking closes the menu, so the floor
			// is tapped again to reopen it.
			Tap(StoreItem(0).goodsGroup.button);
			TapFloor(12);
			Tap(StoreItem(0).goodsGroup.button);
			Tap(Popup.nextButton.button);
			Assert.Equal(PopupText("InsufficientJewel"), Popup.nowData.mes);
			Assert.True(shop.IsDelivering(0));
		}

		// J9: the auto-delivery button (shown while a shop has something to do) stocks every clerk's idle goods of every shop
		// for 5 jewels and the goods' coins, stored, reports what it did and goes; without the coins for any goods it only
		// says that there is nothing to deliver, for nothing.
		[Fact]
		public void AutoDeliveryStocksEveryIdleItemForFiveJewels()
		{
			CommercialFloorData shop = RestaurantWithAClerk();
			// The discount comes as a percentage and GetPrice takes a fraction: 20 becomes 0.2.
			int price = ShopLibrary.GetData("food01").GetPrice(0, 1, FloorManager.CalcTotalDiscountRate(12) / 100f);
			double coins = App.CurrentCoin;
			int jewels = App.CurrentJewel;
			int exceptions = EngineHost.ExceptionCount;
			UIButton button = UIAutoDeliveryButton.Instance.GetComponent<UIButton>();
			Assert.False(button.IsHidden());

			App.AddCoin(-coins);
			Tap(button);
			Assert.Equal(PopupText("AutoDeliveryNoTargetFloor"), Popup.nowData.mes);
			Tap(Popup.nextButton.button);
			// Jewels are unchanged: the five are only charged once something is delivered.
			Assert.Equal(jewels, App.CurrentJewel);
			App.AddCoin(coins);

			Tap(button);
			Assert.Equal(PopupText("AutoDeliveryExcuteConfirm", 5), Popup.nowData.mes);
			Tap(Popup.nextButton.button);
			EngineHost.RunFrames(10);
			Assert.True(shop.IsDelivering(0));
			Assert.Equal(coins - price, App.CurrentCoin);
			Assert.Equal(jewels - 5, App.CurrentJewel);
			Assert.Equal("Auto Delivery Finish Text " + price + " 1 0 0", Popup.nowData.mes);
			Assert.Equal(FloorData.FLOORITEM_DELIVERING, Stored(shop).item_status[0]);
			// With every idle item stocked the shop has nothing left to do, so the button hides.
			Assert.True(button.IsHidden());
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J10: the store menu's upgrade button asks for the shop's upgrade jewels (GameParameter.floorUpgradeJewel at its
		// level) and yes raises the shop a level, stored and shown in the menu; without the jewels it only says so.
		[Fact]
		public void UpgradeRaisesTheShopLevelForItsJewels()
		{
			CommercialFloorData shop = RestaurantWithAClerk();
			int jewels = App.CurrentJewel;
			int exceptions = EngineHost.ExceptionCount;
			ShopData data = ShopLibrary.GetData("food01");

			TapFloor(12);
			UIButton upgrade = Panel<UIStoreMenuController>().upgradeButton.GetComponent<UIButton>();
			Tap(upgrade);
			// 3 jewels is the upgrade price at level 1, and the same amount leaves the balance
			// below.
			Assert.Equal(PopupText("UpgradeFloor", data.IndustryColor.ToString(), data.GetName(0), 3), Popup.nowData.mes);
			Tap(Popup.nextButton.button);
			Assert.Equal(2, shop.Level);
			Assert.Equal(jewels - 3, App.CurrentJewel);
			Assert.Equal(2, Stored(shop).level);
			Assert.Equal("Lv 2", Panel<UIStoreMenuController>().storeLevel.Text);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);

			App.AddJewel(-App.CurrentJewel);
			Tap(upgrade);
			Tap(Popup.nextButton.button);
			Assert.Equal(PopupText("InsufficientJewel"), Popup.nowData.mes);
			Assert.Equal(2, shop.Level);
		}

		// J10 and J8: the store menu's delete button (after its popup) closes the shop, moved under the apartment before: its
		// clerk loses the job and the floor stands empty, stored; a tap on the empty floor opens the build menu for that
		// floor, where a choice rebuilds it in place, building, for no coins, under the floor number it had.
		[Fact]
		public void ADeletedShopLeavesAnEmptyFloorToRebuild()
		{
			CommercialFloorData shop = RestaurantWithAClerk();
			string clerk = shop.WorkList[0];
			TapFloor(12);
			// Setup: the shop is moved under the apartment first, so the rebuilt floor's display
			// number can be checked after a swap.
			Tap(Panel<UIStoreMenuController>().moveFloor.button);
			Tap(Panel<UIMoveFloor>().transform.Find("DownButton").GetComponent<UIButton>());
			Tap(Panel<UIMoveFloor>().transform.Find("DecideButton").GetComponent<UIButton>());
			Tap(Popup.nextButton.button);
			double coins = App.CurrentCoin;
			int exceptions = EngineHost.ExceptionCount;

			TapFloor(12);
			Tap(Panel<UIStoreMenuController>().delFloor.button);
			Assert.Equal(PopupText("DeleteStore"), Popup.nowData.mes);
			Tap(Popup.nextButton.button);
			Assert.False(UIController.IsOpenMenu);
			Assert.True(shop.IsEmpty());
			Assert.Equal(string.Empty, shop.FloorId);
			Assert.True(AvatarManager.GetAvatarData(clerk).IsJobless());
			// 4 is the stored state of an empty floor.
			Assert.Equal(4, Stored(shop).floor_state);

			TapFloor(12);
			Assert.Equal("BuildMenuPanel", UIController.Instance.CurrentPanel);
			UIBuildMenuController menu = Panel<UIBuildMenuController>();
			Assert.Equal(LanguageLibrary.GetText("BuildMenuTitle_REBUILD"), menu.title.Text);
			// The fifth button builds industry type 4, as the assertion below shows.
			Tap(menu.buttonList[4].transform.Find("Button").GetComponent<UIButton>());
			FloorData rebuilt = FloorManager.GetFloorData(12);
			Assert.Equal(4, rebuilt.IndustryType);
			Assert.True(rebuilt.IsBuilding());
			// The count stays at 3 because the rebuild reuses the empty floor rather than adding
			// one.
			Assert.Equal(3, FloorManager.FloorCount);
			Assert.Equal(coins, App.CurrentCoin);
			Assert.Equal(rebuilt.FloorId, Stored(rebuilt).floor_id);
			// The rebuilt floor keeps display floor 2 from the earlier move, in its data and on
			// screen, and the apartment stays at 3.
			Assert.Equal(new[] { 2, 2, 3 }, new[] { rebuilt.DispFloor, FloorManager.GetFloorController(12).DispFloor, FloorManager.GetFloorData(11).DispFloor });
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J10: an apartment whose tenant works somewhere cannot be deleted (its popup says why); once the tenant is jobless,
		// delete evicts the tenant and empties the floor.
		[Fact]
		public void AnApartmentIsDeletedOnlyWithJoblessTenants()
		{
			CommercialFloorData shop = RestaurantWithAClerk();
			string tenant = shop.WorkList[0];
			FloorData apartment = FloorManager.GetFloorData(11);

			TapFloor(11);
			Assert.Equal("ApartmentMenuPanel", UIController.Instance.CurrentPanel);
			Tap(Panel<UIApartmentMenuController>().deleteGroup.button);
			Assert.Equal(PopupText("DeleteApartmentError"), Popup.nowData.mes);
			Tap(Popup.nextButton.button);
			Assert.True(apartment.IsResidential() && apartment.IsNormal());

			Assert.True(FloorManager.Instance.DismissalAvatar(tenant));
			Tap(Panel<UIApartmentMenuController>().deleteGroup.button);
			Assert.Equal(PopupText("DeleteApartment"), Popup.nowData.mes);
			Tap(Popup.nextButton.button);
			Assert.True(apartment.IsEmpty());
			// Deleting the apartment removes its tenant's avatar data completely.
			Assert.Null(AvatarManager.GetAvatarData(tenant));
			Assert.False(UIController.IsOpenMenu);
		}

		// J10: the apartment's and the store's move buttons (a jewel needed) show the floor mover: up shifts the apartment over
		// the shop, close puts it back for nothing; down and decide (after its popup) swap the shop under the apartment for a
		// jewel, and the next start builds the tower in the new order, the clerk still working in the shop.
		[Fact]
		public void AMovedFloorTakesItsNewPlaceForAJewel()
		{
			CommercialFloorData shop = RestaurantWithAClerk();
			FloorController shopFloor = FloorManager.GetFloorController(12);
			FloorController apartmentFloor = FloorManager.GetFloorController(11);
			float shopY = shopFloor.Position.y;
			float apartmentY = apartmentFloor.Position.y;
			int jewels = App.CurrentJewel;
			int exceptions = EngineHost.ExceptionCount;

			TapFloor(11);
			Tap(Panel<UIApartmentMenuController>().moveGroup.button);
			UIMoveFloor mover = Panel<UIMoveFloor>();
			Tap(mover.transform.Find("UpButton").GetComponent<UIButton>());
			// Positions are compared to 3 decimal places, which absorbs float error in the layout.
			Assert.Equal(shopY, apartmentFloor.Position.y, 3);
			Assert.Equal(apartmentY, shopFloor.Position.y, 3);
			Tap(mover.transform.Find("CloseButton").GetComponent<UIButton>());
			Assert.Equal(apartmentY, apartmentFloor.Position.y, 3);
			Assert.Equal(jewels, App.CurrentJewel);

			TapFloor(12);
			Tap(Panel<UIStoreMenuController>().moveFloor.button);
			mover = Panel<UIMoveFloor>();
			Tap(mover.transform.Find("DownButton").GetComponent<UIButton>());
			Tap(mover.transform.Find("DecideButton").GetComponent<UIButton>());
			Tap(Popup.nextButton.button);
			Assert.Equal(2, shop.DispFloor);
			Assert.Equal(3, FloorManager.GetFloorData(11).DispFloor);
			Assert.Equal(apartmentY, shopFloor.Position.y, 3);
			Assert.Equal(jewels - 1, App.CurrentJewel);
			// Unity's overloaded equality makes a destroyed object equal to null, so this proves
			// the mover was destroyed.
			Assert.True(mover == null);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);

			string clerk = shop.WorkList[0];
			new GameObject("TitleMove").AddComponent<TitleMove>();
			EngineHost.Reset();
			// The restart keeps the same data folder, so the new order can only come from the
			// save.
			GameData.Start(() => Application.loadedLevel == 2 && FloorManager.GetFloorData(12) != null);
			EngineHost.RunFrames(30);
			// After the restart the keys follow the saved order bottom up: the shop is now key 11
			// and the apartment key 12.
			Assert.Equal("food01", FloorManager.GetFloorData(11).FloorId);
			Assert.Equal(2, FloorManager.GetFloorData(11).DispFloor);
			Assert.True(FloorManager.GetFloorData(12).IsResidential());
			// The clerk's work floor follows the shop to its new key.
			Assert.Equal(11, AvatarManager.GetAvatarData(clerk).WorkFloor);
		}

		// J10: level-up tickets won in a battle (the list that follows the win) raise the commercial floors one level a ticket,
		// a bronze ticket up to level 3; a ticket left over with no shop to raise shows as a missing row.
		[Fact]
		public void BronzeTicketsRaiseShopsUpToLevelThree()
		{
			CommercialFloorData shop = RestaurantWithAClerk();
			for (int i = 0; i < 3; i++)
			{
				// Three tickets of kind 0.
				BattleController.Instance.AddTicket(0);
			}

			UIController.Instance.CallMenu("FloorUpgradeListPanel", 0, true, true, true);
			EngineHost.RunFrames(120);
			// Two tickets raise the shop from 1 to 3. The apartment is not commercial and stays at
			// 1, so the third ticket has no shop.
			Assert.Equal(3, shop.Level);
			Assert.Equal(1, FloorManager.GetFloorData(11).Level);
			Assert.Equal(3, Stored(shop).level);
			UIFloorUpgradeListController panel = Panel<UIFloorUpgradeListController>();
			Assert.Equal("OK", panel.next.button.Text);
			UIScrollList list = panel.uiScrollList;
			// One row per ticket, the unused one included.
			Assert.Equal(3, list.Count);
			string[] rows = new string[3];
			for (int i = 0; i < 3; i++)
			{
				rows[i] = list.GetItem(i).gameObject.transform.Find("FloorName").GetComponent<SpriteText>().Text;
			}
			Assert.Contains(LanguageLibrary.GetText("MissingLevelUpFloor"), rows);
		}
	}
}
