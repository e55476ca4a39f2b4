using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class ElevatorTests
	{
		static ApplicationData AppData
		{
			get { return ApplicationDataManager.AppData; }
		}

		// A tap on the entrance spins the slot, set to draw the given symbol as its inspector rates would; three of it send
		// their visitor.
		static void Spin(string symbol)
		{
			// A single entry with rate 1 makes every draw this symbol.
			Slot.Instance.vipRate = new[] { new CVipRate { yaku = symbol, rate = 1 } };
			// Waits until the slot can be played again, so a spin right after an earlier ride is
			// not lost.
			Assert.True(EngineHost.RunUntil(() => AppData.IsPlaySlot, 600));
			EntranceController.Instance.TapFloorButton();
		}

		// The slot's visitor rides the elevator up, and the run goes on until the car is back down.
		static void SendVisitor(string symbol)
		{
			Spin(symbol);
			// Waits for the ride to start before waiting for it to stop; waiting only for !IsMove
			// would pass before the ride began.
			Assert.True(EngineHost.RunUntil(() => ElevatorController.Instance.IsMove, 600));
			Assert.True(EngineHost.RunUntil(() => !ElevatorController.Instance.IsMove, 600));
			// MoveDirection is 1 on the way up, 2 on the way down and 0 at rest.
			Assert.Equal(0, ElevatorController.Instance.MoveDirection);
		}

		// J13: a customer sent by the slot rides up to the only floor, a shop, and pays the ride when getting off: one floor's
		// worth of coins; nobody moves in. A cat after it sends nobody, and the slot can be played again once the customer
		// has walked off.
		[Fact]
		public void ACustomerRidesUpAndPaysTheFloors()
		{
			TenantTests.StartAtTheTower(0, "food01");
			double coin = AppData.CurrentCoin;
			int exceptions = EngineHost.ExceptionCount;

			Spin("coin");
			Assert.True(EngineHost.RunUntil(() => ElevatorController.Instance.MoveDirection == 1, 600));
			// Nothing is paid on the way up; the customer pays on getting off, before the car
			// turns down.
			Assert.Equal(coin, AppData.CurrentCoin);
			Assert.True(EngineHost.RunUntil(() => ElevatorController.Instance.MoveDirection == 2, 300));
			Assert.Equal(coin + GameParameter.ElevatorCoin, AppData.CurrentCoin);
			Assert.True(EngineHost.RunUntil(() => !ElevatorController.Instance.IsMove, 600));
			// Nobody moved in: the shop has no beds.
			Assert.Equal(0, AvatarManager.AvatarCount);

			Spin("cat");
			// The cat draws no visitor; the only check is that the slot becomes playable again.
			Assert.True(EngineHost.RunUntil(() => AppData.IsPlaySlot, 600));
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// A customer brought to an apartment with a free bed moves in instead of paying: a stored tenant.
		[Fact]
		public void ACustomerTakesAFreeBed()
		{
			TenantTests.StartAtTheTower(0, "residential001");
			double coin = AppData.CurrentCoin;

			SendVisitor("coin");

			string key = Assert.Single(AvatarManager.AvatarDataList.Keys);
			Assert.Equal(key, ((ResidentialFloorData)FloorManager.GetFloorData(11)).stayList[0]);
			Assert.True(CrazyTowerDatabaseHelper.Instance.SelectAvatarList(0).ContainsKey(key));
			Assert.Equal(coin, AppData.CurrentCoin);
		}

		// J13: each VIP works its effect where it gets off: the wholesaler ends the shop's delivery, the jeweler gives jewels
		// by height, the realtor fills the apartment's empty beds.
		[Fact]
		public void VipsWorkTheirEffectsWhereTheyGetOff()
		{
			TenantTests.StartAtTheTower(0, "food01", "residential001");
			CommercialFloorData shop = (CommercialFloorData)FloorManager.GetFloorData(11);
			// The delivery ends 10 minutes away, so only the wholesaler can finish it within the
			// test.
			shop.SetupDelivering(0, System.DateTime.Now.AddMinutes(10), 1f);
			int exceptions = EngineHost.ExceptionCount;

			SendVisitor("box");
			Assert.True(shop.IsFinishDelivering(0));

			SendVisitor("jewel");
			// The tower was started with 0 jewels; the jeweler gave 1 at the first floor.
			Assert.Equal(1, AppData.CurrentJewel);

			SendVisitor("door");
			// Floor 12 is the apartment, the second floor built.
			Assert.Equal(ResidentialFloorData.MaxStayNum, FloorManager.GetFloorData(12).ParticipantNumber);
			Assert.Equal(ResidentialFloorData.MaxStayNum, CrazyTowerDatabaseHelper.Instance.SelectAvatarList(0).Count);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J13: the main menu's elevator and slot buttons open their upgrade menus: the next level's price shows; confirmed
		// without the jewels the shortage popup shows, with them the level goes up, is paid and stored, and the menu closes.
		// At the top level the buy button is hidden.
		[Theory]
		[InlineData("ElevatorButton", 7)]
		[InlineData("SlotButton", 3)]
		public void AnUpgradeIsBoughtForJewels(string button, int top)
		{
			TenantTests.StartAtTheTower(10, "food01");
			bool elevator = button == "ElevatorButton";
			int exceptions = EngineHost.ExceptionCount;

			TenantTests.Tap(GameObject.Find("/UIController/MenuBar/MenuButton").GetComponent<UIButton>());
			TenantTests.Tap(GameObject.Find("MainMenuPanel/" + button + "/Button").GetComponent<UIButton>());
			UIEntransMenu menu = TenantTests.Panel<UIEntransMenu>();
			// Level 2 costs 25 jewels; with 10 the shortage popup shows and nothing is paid.
			Assert.Equal("25", menu.priceLabel.Text);
			TenantTests.Tap(menu.buyButton);
			TenantTests.Tap(TenantTests.Popup.nextButton.button);
			Assert.False(TenantTests.Popup.IsHidden);
			Assert.Equal(10, AppData.CurrentJewel);
			TenantTests.Tap(TenantTests.Popup.backButton.button);

			// 30 jewels pay the 25 and leave 5.
			AppData.CurrentJewel = 30;
			TenantTests.Tap(menu.buyButton);
			TenantTests.Tap(TenantTests.Popup.nextButton.button);
			GameTables.MultipleDimEntity stored = CrazyTowerDatabaseHelper.Instance.SelectMultipleDimension(0);
			Assert.Equal(2, elevator ? AppData.ElvLevel : AppData.SlotLevel);
			Assert.Equal(2, elevator ? stored.elv_level : stored.slot_level);
			Assert.Equal(5, AppData.CurrentJewel);
			Assert.False(UIController.IsOpenMenu);
			if (elevator)
			{
				Assert.Equal(2, ElevatorController.Instance.elevator.mLevel);
			}
			else
			{
				Assert.True(EntranceController.Instance.lineLockUp.IsHidden());
			}

			if (elevator)
			{
				// The level is set directly to the top, and the menu is opened again so it redraws
				// at that level.
				AppData.ElvLevel = top;
			}
			else
			{
				AppData.SlotLevel = top;
			}
			UIController.Instance.CallMenu(elevator ? "ElvMenuPanel" : "SlotMenuPanel", 0);
			EngineHost.RunFrames(2);
			Assert.True(menu.buyButton.IsHidden());
			Assert.Equal(LanguageLibrary.GetText("MaxLevel"), menu.maxLabel.Text);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}
	}
}
