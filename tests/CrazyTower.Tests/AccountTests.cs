using CrazyTowerDatabase;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class AccountTests
	{
		// The jewel shop as the player opens it (the menu bar's jewel button) once its consents are given, with its products
		// shown: a price row's tap sends BuyJewel(row) (UIBuyJewelButton.TapButton) and a paid purchase comes back as AddJewel.
		static UIJewelMenuController OpenShop()
		{
			SocialTests.Device();
			// Both consents are stored before the tap, so the jewel button opens the shop.
			PlayerPrefs.SetInt("ConsentTermsOfUse", 1);
			PlayerPrefs.SetInt("ConsentAge", 1);
			SocialTests.Tap(UIMenuBar.Instance.jewelButton);
			SocialTests.Answered();
			return UIJewelMenuController.Instance;
		}

		static void TapRow(UIJewelMenuController shop, int row)
		{
			SocialTests.Tap(shop.buttons[row].transform.Find("TransparentButton").GetComponent<UIButton>());
		}

		// J25: billing answers unpaid (cancelled): no jewels, in the wallet or the save, the invalid-purchase popup shows and the
		// loading mark goes; the shop's credit call without a paid purchase is refused.
		[Fact]
		public void AnUnpaidPurchaseAddsNoJewels()
		{
			UIJewelMenuController shop = OpenShop();
			int jewel = ApplicationDataManager.AppData.CurrentJewel;
			// Counted after the shop is open, so only exceptions raised by the purchase fail the
			// test.
			int exceptions = EngineHost.ExceptionCount;

			// TestPayNext is not set, so billing answers this purchase unpaid.
			TapRow(shop, 2);
			// Called directly, as if billing had credited, to prove the call is refused without a
			// paid purchase.
			shop.AddJewel();
			EngineHost.RunFrames(2);

			Assert.Equal(jewel, ApplicationDataManager.AppData.CurrentJewel);
			UIPopUpMenu popup = UIController.Instance.popup;
			Assert.False(popup.IsHidden);
			Assert.Equal(LanguageLibrary.GetText("InvalidPurchase_Title"), popup.titleLabel.Text);
			Assert.False(UILoadingIndicator.Instance.IsPlaying());
			// Closed before the entity is read, so the check covers the save as well as the
			// wallet.
			DatabaseFactory.CloseDatabase();
			Assert.Equal(jewel, MiscellEntityManager.GetEntity().jewel);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// A purchase that billing reports paid (the test's own TestPayNext) adds the product's jewels (row 2: 100) once: the
		// credit call again, or the next purchase (unpaid again), adds nothing more; the save holds the new count.
		[Fact]
		public void APaidPurchaseAddsTheProductsJewelsOnce()
		{
			UIJewelMenuController shop = OpenShop();
			int jewel = ApplicationDataManager.AppData.CurrentJewel;
			int exceptions = EngineHost.ExceptionCount;

			// The flag pays only the next purchase; the second tap below is unpaid again.
			GoogleIAB.TestPayNext = true;
			TapRow(shop, 2);
			// The credit lands within the tap's two frames, before the repeated credit call.
			Assert.Equal(jewel + 100, ApplicationDataManager.AppData.CurrentJewel);

			shop.AddJewel();
			TapRow(shop, 2);

			Assert.Equal(jewel + 100, ApplicationDataManager.AppData.CurrentJewel);
			DatabaseFactory.CloseDatabase();
			Assert.Equal(jewel + 100, MiscellEntityManager.GetEntity().jewel);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}
	}
}
