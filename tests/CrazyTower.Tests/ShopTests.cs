using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class ShopTests
	{
		static string Text(Component row, string child)
		{
			return row.transform.Find(child).GetComponent<SpriteText>().Text;
		}

		static UIPopUpTermsOfUseConfirm Terms()
		{
			return (UIPopUpTermsOfUseConfirm)Object.FindObjectOfType(typeof(UIPopUpTermsOfUseConfirm));
		}

		// The menu bar's jewel button, then the shop's notice download and purchase-server inquiry.
		static UIJewelMenuController OpenShop()
		{
			SocialTests.Tap(UIMenuBar.Instance.jewelButton);
			return UIJewelMenuController.Instance;
		}

		static void BuyRow(UIBuyJewelButton row)
		{
			// The next purchase is paid without a store dialog.
			GoogleIAB.TestPayNext = true;
			SocialTests.Tap(row.transform.Find("TransparentButton").GetComponent<UIButton>());
		}

		// J25: the first opening (the main menu's jewel button) asks for the terms of use, whose button opens the rules page
		// that the support menu links; then the age; both consents are kept, the shop reads the notice, asks the purchase
		// server and shows its five products with the default amounts and prices.
		[Fact]
		public void TheShopOpensAfterConsentWithItsProducts()
		{
			SocialTests.Device();
			int exceptions = EngineHost.ExceptionCount;

			UIJewelMenuController shop = SocialTests.OpenMenu<UIJewelMenuController>("JewelButton");
			UIPopUpTermsOfUseConfirm terms = Terms();
			Assert.Equal(LanguageLibrary.GetText("TermsofuseConfirmLabel"), terms.messageLabel.Text);
			// Prices stay hidden until the consent is given and the server has answered.
			Assert.True(shop.buttons.All(b => b.transform.Find("Price").GetComponent<SpriteText>().IsHidden()));
			SocialTests.Tap(terms.termsButton.button);
			Assert.Equal(LanguageLibrary.GetText("TermsofuseOpenConfirmLabel"), terms.messageLabel.Text);
			// The terms button only changes the message. It is "next" that opens the rules page
			// and then returns to the first message.
			Assert.Equal(new[] { "http://mobile.publisher.example/reg/rules/je.html" }, SocialTests.OpenedURLs(() => SocialTests.Tap(terms.nextButton.button)));
			Assert.Equal(LanguageLibrary.GetText("TermsofuseConfirmLabel"), terms.messageLabel.Text);
			SocialTests.Tap(terms.nextButton.button);
			Assert.Equal(LanguageLibrary.GetText("AgeConfirmLabel"), terms.messageLabel.Text);
			SocialTests.Tap(terms.nextButton.button);
			// After the age consent, the whole popup is closed.
			Assert.False(terms.gameObject.activeInHierarchy);
			SocialTests.Answered();

			// Without a store listing file, these default amounts and prices are shown.
			Assert.Equal(new[] { "10", "25", "100", "250", "1,000" }, shop.buttons.Select(b => Text(b, "JewelNum")));
			Assert.Equal(new[] { "\\100", "\\450", "\\800", "\\1,500", "\\2,600" }, shop.buttons.Select(b => Text(b, "Price")));
			Assert.Equal(1, PlayerPrefs.GetInt("ConsentTermsOfUse"));
			Assert.Equal(1, PlayerPrefs.GetInt("ConsentAge"));
			Assert.True(UIController.Instance.IsHiddenPopUp());
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// Declining the terms closes the shop before any download and keeps nothing, so the next opening asks again; once
		// both consents are given, later openings go straight to the products.
		[Fact]
		public void ConsentIsAskedUntilGiven()
		{
			SocialTests.Device();

			UIJewelMenuController shop = OpenShop();
			SocialTests.Tap(Terms().backButton.button);
			Assert.False(UIController.IsOpenMenu);
			Assert.False(UILoadingIndicator.Instance.IsPlaying());
			// Declining writes no key at all, not a 0, so the next opening still asks.
			Assert.False(PlayerPrefs.HasKey("ConsentTermsOfUse"));

			OpenShop();
			UIPopUpTermsOfUseConfirm terms = Terms();
			Assert.NotNull(terms);
			SocialTests.Tap(terms.nextButton.button);
			SocialTests.Tap(terms.nextButton.button);
			SocialTests.Answered();
			UIController.Instance.CloseMenu();
			EngineHost.RunFrames(2);

			OpenShop();
			// The popup kept from before stays inactive, so no consent is asked. The spinner plays
			// until the server answers.
			Assert.False(terms.gameObject.activeInHierarchy);
			Assert.True(UILoadingIndicator.Instance.IsPlaying());
			SocialTests.Answered();
			Assert.Equal("100", Text(shop.buttons[2], "JewelNum"));
		}

		// The notice's offers and the store's listing shape the shop: the store prices replace the defaults, the jewel_list
		// sale shows on its row (100 -> 120, +20%) and the extra item on the dynamic button; each paid purchase adds the
		// offered amount.
		[Fact]
		public void TheNoticesOffersAndTheStorePricesShapeTheShop()
		{
			SocialTests.Device();
			string[] skus = { "jewel_0010", "jewel_0025", "jewel_0100", "jewel_0250", "jewel_1000" };
			// Each SKU gets the price "Y" plus its digits after "jewel_": "jewel_0100" gives
			// "Y0100".
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "google_iab_skus.json"),
				"{" + string.Join(",", skus.Select(s => "\"" + s + "\": {\"price\": \"Y" + s.Substring(6) + "\"}")) + "}");
			// Both consents are preset, so no terms popup stands between the opening and the
			// answers.
			PlayerPrefs.SetInt("ConsentTermsOfUse", 1);
			PlayerPrefs.SetInt("ConsentAge", 1);
			int exceptions = EngineHost.ExceptionCount;
			UIJewelMenuController shop = null;
			SocialTests.WithNotice("{\"info_id\": 2, \"start_time\": \"2014/01/01\", \"end_time\": \"2014/01/31\", \"android\": {\"version\": \"1.0.0\"," +
				" \"ext_jewel\": 300, \"ext_jp_price\": \"2000\", \"ext_us_price\": \"19.99\", \"ext_expire\": \"12/31\"," +
				" \"jewel_list\": [{\"default_jewel\": 100, \"ext_jewel\": 120, \"enable\": 1}]}}", () =>
			{
				shop = OpenShop();
				SocialTests.Answered();
			});

			Assert.Equal(skus.Select(s => "Y" + s.Substring(6)), shop.buttons.Select(b => Text(b, "Price")));
			Assert.Equal("120", Text(shop.buttons[2], "JewelNum"));
			// 120 against the default 100 is the +20% that the sale text shows.
			Assert.Equal(string.Format(LanguageLibrary.GetText("JewelSaleEffectTitle"), 20), Text(shop.buttons[2], "JewelSaleEffectText"));
			// The sale in jewel_list covers only the 100-jewel row. The 25 row keeps its amount.
			Assert.Equal("25", Text(shop.buttons[1], "JewelNum"));
			Assert.Equal("300", Text(shop.dynButton, "JewelNum"));
			// ext_jp_price "2000" is shown with a thousands separator.
			Assert.Equal("\\ 2,000", Text(shop.dynButton, "Price"));
			Assert.Equal(string.Format(LanguageLibrary.GetText("UntilLabel"), "12/31"), shop.dynExpire.Text);

			int jewel = ApplicationDataManager.AppData.CurrentJewel;
			BuyRow(shop.buttons[2]);
			Assert.Equal(jewel + 120, ApplicationDataManager.AppData.CurrentJewel);
			BuyRow(shop.dynButton);
			// 120 from the sale row plus 300 from the dynamic button gives 420.
			Assert.Equal(jewel + 420, ApplicationDataManager.AppData.CurrentJewel);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// Without the notice (its file is gone from the server) the shop shows the open error, no products and no spinner.
		[Fact]
		public void WithoutTheNoticeTheShopStaysClosed()
		{
			SocialTests.Device();
			PlayerPrefs.SetInt("ConsentTermsOfUse", 1);
			PlayerPrefs.SetInt("ConsentAge", 1);
			string notice = Path.Combine(GameServer.DataPath, "notice", "info_test.txt");
			UIJewelMenuController shop = null;
			// The notice is moved aside and put back in finally, so later tests find it even if
			// this one fails.
			File.Move(notice, notice + ".off");
			try
			{
				shop = OpenShop();
				SocialTests.Answered();
			}
			finally
			{
				File.Move(notice + ".off", notice);
			}

			UIPopUpMenu popup = UIController.Instance.popup;
			Assert.False(popup.IsHidden);
			Assert.Equal(LanguageLibrary.GetText("JewelOpenError_Title"), popup.titleLabel.Text);
			Assert.True(shop.buttons.All(b => b.transform.Find("Price").GetComponent<SpriteText>().IsHidden()));
		}

		// J26: the main menu's trade panel lists its rates; a confirmed trade of 5 jewels gives 5,500 coins (kept in the save);
		// a trade the jewels don't cover offers the jewel shop instead and trades nothing.
		[Fact]
		public void JewelsAreTradedForCoins()
		{
			SocialTests.Device();
			ApplicationData app = ApplicationDataManager.AppData;
			int exceptions = EngineHost.ExceptionCount;
			UITradeMenuController trade = SocialTests.OpenMenu<UITradeMenuController>("TradeButton");
			Assert.Equal(new[] { "1", "5", "20", "50" }, trade.menus.Select(m => m.jewelLabel.Text));
			// The 5-jewel trade is worth 5,500 coins.
			Assert.Equal("5,500", trade.menus[1].coinLabel.Text);
			int jewel = app.CurrentJewel;
			double coin = app.CurrentCoin;
			UIPopUpMenu popup = UIController.Instance.popup;

			SocialTests.Tap(trade.menus[1].button);
			Assert.Equal(string.Format(LanguageLibrary.GetText("TradeCheckText_Text"), 5, 5500), popup.messageLabel.Text);
			SocialTests.Tap(popup.nextButton.button);
			Assert.Equal(jewel - 5, app.CurrentJewel);
			Assert.Equal(coin + 5500, app.CurrentCoin);

			// The 50-jewel trade has to exceed the jewels left after the first trade. It then
			// offers the shop and trades nothing.
			SocialTests.Tap(trade.menus[3].button);
			Assert.Equal(LanguageLibrary.GetText("InsufficientJewel_Title"), popup.titleLabel.Text);
			SocialTests.Tap(popup.nextButton.button);
			Assert.NotNull(UIJewelMenuController.Instance);
			Assert.Equal(jewel - 5, app.CurrentJewel);
			Assert.Equal(coin + 5500, app.CurrentCoin);
			// After the database is closed, the read goes to the stored save, showing that the 5
			// jewels were written and not only held in AppData.
			CrazyTowerDatabase.DatabaseFactory.CloseDatabase();
			Assert.Equal(jewel - 5, CrazyTowerDatabase.MiscellEntityManager.GetEntity().jewel);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J26: the slot menu's ticket button opens the auto-play ticket panel, which trades jewels for tickets, not coins (a
		// run starts with none, so 5 jewels give exactly 6); back at the tower, the entrance spins the slot on a ticket.
		[Fact]
		public void AutoPlayTicketsSpinTheSlot()
		{
			SocialTests.Device(() => { TutorialManager.Finish("t_Sellstart"); TutorialManager.Finish("t_Slothowto"); });
			Assert.True(FloorManager.Instance.BuildFloor("food01", false));
			ApplicationData app = ApplicationDataManager.AppData;
			int jewel = app.CurrentJewel;
			double coin = app.CurrentCoin;
			int exceptions = EngineHost.ExceptionCount;
			UISlotMenuController slotMenu = SocialTests.OpenMenu<UISlotMenuController>("SlotButton");
			SocialTests.Tap(slotMenu.transform.Find("AutoPlayButton").GetComponent<UIButton>());
			UIAutoPlayTicketController tickets = (UIAutoPlayTicketController)Object.FindObjectOfType(typeof(UIAutoPlayTicketController));

			SocialTests.Tap(tickets.menus[1].button);
			SocialTests.Tap(UIController.Instance.popup.nextButton.button);
			// A run starts with no tickets, so the 5-jewel trade gives exactly 6.
			Assert.Equal(6, app.AutoPlaySlotCount);
			Assert.Equal(jewel - 5, app.CurrentJewel);
			Assert.Equal(coin, app.CurrentCoin);
			// The slot does not spin while the menus are open.
			Assert.False(Slot.Instance.IsStart);

			// The close button steps back through the ticket panel, the slot menu and the main menu.
			for (int i = 0; i < 3; i++)
			{
				SocialTests.Tap(GameObject.Find("/UIController/CloseButton").GetComponent<UIButton>());
			}
			Assert.False(UIController.IsOpenMenu);
			Assert.True(EngineHost.RunUntil(() => Slot.Instance.IsStart, 60));
			// One ticket is spent on the spin: 6 becomes 5.
			Assert.Equal(5, app.AutoPlaySlotCount);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}
	}
}
