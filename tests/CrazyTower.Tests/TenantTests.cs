using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class TenantTests
	{
		// The main tower on a fresh device past every tutorial step, with the given floors built one above the other from
		// floor 11 (quick builds) and the given jewels.
		internal static void StartAtTheTower(int jewels, params string[] floors)
		{
			GameServer.EnsureStarted();
			GameData.NewFolder();
			LibraryTests.LoadTables();
			TutorialManager.AllFinish();
			// The tower scene counts as ready only once it is level 2, has floors and has a Slot
			// instance. The wait gives up after 600.
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevel == 2 && FloorManager.FloorList.Count > 0 && Slot.Instance != null, 600));
			EngineHost.RunFrames(2);
			for (int i = 0; i < floors.Length; i++)
			{
				// Floor 11 for i = 0 and floor 12 for i = 1. Apartment() and Shop() read those two
				// numbers, so the first two arguments must be the apartment and the shop.
				int floor = FloorManager.BaseFloor + 1 + i;
				Assert.True(FloorManager.Instance.BuildFloor(floors[i], false, true));
				// Each floor must belong to the tower before the next build, so floors stack in
				// argument order.
				Assert.True(EngineHost.RunUntil(() => FloorManager.GetFloorData(floor) != null && FloorManager.GetFloorData(floor).IsBelong(), 600));
			}
			// Set after building, so whatever the builds spent does not change the starting count.
			ApplicationDataManager.AppData.CurrentJewel = jewels;
		}

		// An apartment on floor 11 and a restaurant on floor 12, with the given number of tenants called the game's way.
		static string[] StartWithTenants(int jewels, int tenants)
		{
			StartAtTheTower(jewels, "residential001", "food01");
			for (int i = 0; i < tenants; i++)
			{
				Assert.True(AvatarManager.Instance.AddAvatar(11));
			}
			EngineHost.RunFrames(2);
			// Free beds hold empty strings. This returns the tenants' keys in bed order.
			return Apartment().stayList.Where(id => id != string.Empty).ToArray();
		}

		static ResidentialFloorData Apartment()
		{
			return (ResidentialFloorData)FloorManager.GetFloorData(11);
		}

		static CommercialFloorData Shop()
		{
			return (CommercialFloorData)FloorManager.GetFloorData(12);
		}

		internal static T Panel<T>() where T : Component
		{
			// Null when no such panel is open, and the cast keeps it null.
			return (T)Object.FindObjectOfType(typeof(T));
		}

		// A player's tap; the kit calls the tapped method on the next frame and menus set themselves up on the one after.
		internal static void Tap(UIButton button)
		{
			button.Tap();
			EngineHost.RunFrames(4);
		}

		internal static UIPopUpMenu Popup
		{
			get { return UIController.Instance.popup; }
		}

		static AvatarData Stored(string key)
		{
			Dictionary<string, AvatarData> stored = CrazyTowerDatabaseHelper.Instance.SelectAvatarList(0);
			// Null once the tenant is gone from the store, which the eviction test relies on.
			return stored.ContainsKey(key) ? stored[key] : null;
		}

		// The tenant's row in the apartment menu (the floor's tap opens it).
		static UIAvatarItemMenu OpenApartmentAt(int slot)
		{
			FloorManager.GetFloorController(11).TapFloorButton();
			EngineHost.RunFrames(2);
			return Panel<UIApartmentMenuController>().items[slot];
		}

		static UIAvatarMenuController OpenTenant(int slot)
		{
			Tap(OpenApartmentAt(slot).GetComponent<UIListButton>());
			return Panel<UIAvatarMenuController>();
		}

		// J11: the apartment's empty row leads to the add menu, whose NPC button calls a random tenant for its price in
		// jewels: the tenant takes the apartment's first bed, is stored, the floor shows one resident, and the menu goes
		// back to the apartment, which lists the tenant.
		[Fact]
		public void ATenantCalledFromTheApartmentMovesIn()
		{
			StartWithTenants(3, 0);
			// Counted after setup, so only exceptions raised during the flow fail the test.
			int exceptions = EngineHost.ExceptionCount;

			Tap(OpenApartmentAt(0).GetComponent<UIListButton>());
			UIAddAvatarMenuController add = Panel<UIAddAvatarMenuController>();
			// With 3 jewels and a price of "1", the charge below leaves 2.
			Assert.Equal("1", add.NPCButton.transform.Find("Price").GetComponent<SpriteText>().Text);
			Tap(add.NPCButton.transform.Find("Button").GetComponent<UIButton>());

			// Exactly one avatar exists, so the call brought one tenant and no more.
			string key = Assert.Single(AvatarManager.AvatarDataList.Keys);
			AvatarData tenant = AvatarManager.GetAvatarData(key);
			Assert.Equal(key, Apartment().stayList[0]);
			Assert.Equal(11, tenant.InvolvedFloor);
			Assert.True(tenant.IsJobless());
			Assert.NotNull(AvatarManager.GetAvatarController(key));
			Assert.Equal(2, ApplicationDataManager.AppData.CurrentJewel);
			Assert.Equal(11, Stored(key).InvolvedFloor);
			Assert.Equal("1", FloorManager.GetFloorController(11).transform.Find("ElvSpace/StayFrame/NowStayNum").GetComponent<SpriteText>().Text);
			Assert.Equal(tenant.AvatarName, Panel<UIApartmentMenuController>().items[0].avatarName.Text);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J11/J13: each hour a tenant's tension moves by a step drawn from the scene's tables, one for a tenant working in
		// the favourite industry and one for the rest; from every level the step keeps it within Low..Crazy, the levels
		// whose speeds the walking avatar reads.
		[Fact]
		public void TheTensionStaysWithinLowToCrazy()
		{
			AvatarData tenant = AvatarManager.GetAvatarData(StartWithTenants(3, 1)[0]);
			// -1 stands for the other industries, so both step tables are drawn from.
			foreach (int industry in new[] { tenant.FavoriteIndustry, -1 })
			{
				tenant.WorkIndustry = industry;
				for (int level = 0; level < 4; level++)
				{
					// The step is a random draw, so each level is tried 200 times.
					for (int i = 0; i < 200; i++)
					{
						// Reset before every draw, so each run checks one step from that level
						// rather than a chain of steps.
						tenant.Tension = level;
						// Backdated one hour, so UpdateTension applies exactly one hourly step.
						tenant.TensionTime = System.DateTime.Now.AddHours(-1);
						tenant.UpdateTension();
						Assert.InRange(tenant.Tension, 0, 3);
					}
				}
			}
		}

		// Without the jewels the add menu shows the shortage popup and calls nobody; with all five beds taken nobody comes
		// and nothing is charged.
		[Fact]
		public void NoTenantComesWithoutJewelsOrABed()
		{
			StartWithTenants(0, 0);
			// Opened directly rather than through the apartment row.
			UIController.Instance.CallMenu("AddAvatarPanel", 11);
			EngineHost.RunFrames(2);
			Tap(Panel<UIAddAvatarMenuController>().NPCButton.transform.Find("Button").GetComponent<UIButton>());
			Assert.False(Popup.IsHidden);
			Assert.Equal(0, AvatarManager.AvatarCount);
			// The popup is closed before the second half, or its buttons would take the next taps.
			Tap(Popup.backButton.button);

			// Beds are filled in code, without a charge, up to all five.
			for (int i = 0; i < 5; i++)
			{
				Assert.True(AvatarManager.Instance.AddAvatar(11));
			}
			// Five jewels cover the price, so only the full apartment can stop the call. The
			// unchanged count shows nothing was charged.
			ApplicationDataManager.AppData.CurrentJewel = 5;
			UIController.Instance.CallMenu("AddAvatarPanel", 11);
			EngineHost.RunFrames(2);
			Tap(Panel<UIAddAvatarMenuController>().NPCButton.transform.Find("Button").GetComponent<UIButton>());
			Assert.Equal(5, AvatarManager.AvatarCount);
			Assert.Equal(5, ApplicationDataManager.AppData.CurrentJewel);
		}

		// J11: the store's empty clerk row opens the clerk list, best at the shop's industry first and the shop's own clerk
		// last; the shop's own clerk is only told so, a jobless tenant is hired: moved to the shop, stored, back to the store.
		[Fact]
		public void AClerkIsHiredFromTheStoreMenu()
		{
			string[] tenants = StartWithTenants(0, 3);
			// Food scores are 2, 9 and 5. Tenant 1 (9) comes first and tenant 0 (2) next. Tenant 2
			// comes last despite its 5, because it already works in this shop.
			int[] food = { 2, 9, 5 };
			for (int i = 0; i < 3; i++)
			{
				AvatarManager.GetAvatarData(tenants[i]).Food = food[i];
			}
			Assert.Equal(0, FloorManager.Instance.EmployAvatar(12, tenants[2]));
			int exceptions = EngineHost.ExceptionCount;

			FloorManager.GetFloorController(12).TapFloorButton();
			EngineHost.RunFrames(2);
			Tap(Panel<UIStoreMenuController>().uiStoreItemMenus[1].goodsGroup.button);
			UIClerkMenuController clerks = Panel<UIClerkMenuController>();
			// The list fills over several frames. The wait allows up to 100 for all three rows.
			Assert.True(EngineHost.RunUntil(() => clerks.uiScrollList.Count == 3, 100));
			EngineHost.RunFrames(2);
			string[] listed = Enumerable.Range(0, 3).Select(i => clerks.uiScrollList.GetItem(i).GetComponent<UIAvatarItemMenu>().avatarName.Text).ToArray();
			Assert.Equal(new[] { 1, 0, 2 }.Select(i => AvatarManager.GetAvatarData(tenants[i]).AvatarName), listed);

			// The shop's own clerk only brings up the notice. The work list below still holds
			// tenant 2 alone.
			Tap(clerks.uiScrollList.GetItem(2));
			Assert.False(Popup.IsHidden);
			Tap(Popup.nextButton.button);
			// Empty clerk slots are null or empty strings, so they are filtered out.
			Assert.Equal(new[] { tenants[2] }, Shop().WorkList.Where(id => !string.IsNullOrEmpty(id)));

			Tap(clerks.uiScrollList.GetItem(0));
			AvatarData hired = AvatarManager.GetAvatarData(tenants[1]);
			Assert.Equal(12, hired.WorkFloor);
			Assert.Contains(tenants[1], Shop().WorkList);
			Assert.Equal(12, Stored(tenants[1]).WorkFloor);
			// A hired clerk is moved under the shop floor's transform.
			Assert.Same(FloorManager.GetFloorTransform(12), AvatarManager.GetAvatarController(tenants[1]).transform.parent);
			Assert.NotNull(Panel<UIStoreMenuController>());
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J11: the tenant's work menu lists the shop with room; a tap hires the jobless tenant there. Asked again, its first
		// row is "jobless": confirmed, the clerk goes home. A clerk whose shop is delivering can't be dismissed: an error shows.
		[Fact]
		public void TheWorkMenuHiresAndDismissesButNotDuringADelivery()
		{
			string[] tenants = StartWithTenants(0, 1);
			string key = tenants[0];
			int exceptions = EngineHost.ExceptionCount;

			Tap(OpenTenant(0).work.button);
			UIWorkMenuController work = Panel<UIWorkMenuController>();
			// The restaurant is the only shop with room.
			Assert.Equal(1, work.uiScrollList.Count);
			Tap(work.uiScrollList.GetItem(0));
			Assert.Equal(12, AvatarManager.GetAvatarData(key).WorkFloor);
			Assert.Equal(12, Stored(key).WorkFloor);
			Assert.False(UIController.IsOpenMenu);

			// Item 0 is put into delivery, ending ten minutes from now.
			Shop().SetupDelivering(0, System.DateTime.Now.AddMinutes(10), 1f);
			Tap(OpenTenant(0).work.button);
			// The work panel found earlier is tapped again. Its first row is now "jobless".
			Tap(work.uiScrollList.GetItem(0));
			Tap(Popup.nextButton.button);
			// A second popup, the error, follows the confirmation. The clerk keeps floor 12.
			Assert.False(Popup.IsHidden);
			Assert.Equal(12, AvatarManager.GetAvatarData(key).WorkFloor);
			Tap(Popup.nextButton.button);

			// A status of 0 takes item 0 out of delivery, so the next dismissal goes through.
			Shop().ItemStatus[0] = 0;
			// The work menu is still open after the error, so its row is tapped again without
			// reopening.
			Tap(work.uiScrollList.GetItem(0));
			Tap(Popup.nextButton.button);
			Assert.True(AvatarManager.GetAvatarData(key).IsJobless());
			Assert.True(Stored(key).IsJobless());
			Assert.DoesNotContain(key, Shop().WorkList);
			Assert.Same(FloorManager.GetFloorTransform(11), AvatarManager.GetAvatarController(key).transform.parent);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J11: an evicted tenant leaves the tower and the store; the tenants after it move up one bed.
		[Fact]
		public void AnEvictedTenantLeavesAndTheOthersMoveUp()
		{
			string[] tenants = StartWithTenants(0, 3);
			int exceptions = EngineHost.ExceptionCount;

			Tap(OpenTenant(0).evict.button);
			Tap(Popup.nextButton.button);

			Assert.Null(AvatarManager.GetAvatarData(tenants[0]));
			Assert.Null(AvatarManager.GetAvatar(tenants[0]));
			Assert.Null(Stored(tenants[0]));
			Assert.Equal(new[] { tenants[1], tenants[2] }, Apartment().stayList.Where(id => id != string.Empty));
			// The beds left are renumbered from 0 in the store as well.
			Assert.Equal(0, Stored(tenants[1]).LocalOrderInFloor);
			Assert.Equal(1, Stored(tenants[2]).LocalOrderInFloor);
			Assert.False(UIController.IsOpenMenu);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J11: the palette (dress-up's colour button) recolours the dress as the sliders move; "reset" takes back the
		// tenant's colour, "decide" keeps the new one for the tenant and the store.
		[Fact]
		public void ThePaletteRecoloursTheDress()
		{
			string key = StartWithTenants(0, 1)[0];
			Color32 before = AvatarManager.GetAvatarController(key).DressColor;
			int exceptions = EngineHost.ExceptionCount;

			Tap(OpenTenant(0).dressup.button);
			Tap(Panel<UIDressupMenuController>().groups[0].button);
			UIPaletteMenuController palette = Panel<UIPaletteMenuController>();
			// A slider holds channel / 255 and is compared to 3 decimals. For example, r = 255
			// gives 1.000.
			Assert.Equal(before.r / 255f, palette.redSlider.Value, 3);
			palette.redSlider.Slide(0f);
			palette.greenSlider.Slide(1f);
			EngineHost.RunFrames(1);
			// Red 0 and green 1 give channels 0 and 255. Blue keeps its value and alpha stays 255.
			Assert.Equal(new Color32(0, 255, before.b, 255), palette.uiAvatar.avatar.DressColor);
			Tap(palette.reset.button);
			Assert.Equal(before, palette.uiAvatar.avatar.DressColor);
			// Moved after the reset, so the colour kept is the tenant's own with blue at 0.
			palette.blueSlider.Slide(0f);
			Tap(palette.decide.button);

			Color32 after = new Color32(before.r, before.g, 0, 255);
			Assert.Equal(after, AvatarManager.GetAvatarController(key).DressColor);
			Assert.Equal(after, Stored(key).DressColor);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		static UIDressupPartsController OpenParts(string button)
		{
			Tap(OpenTenant(0).dressup.button);
			Tap(System.Array.Find(Panel<UIDressupMenuController>().groups, g => g.name == button).button);
			UIDressupPartsController parts = Panel<UIDressupPartsController>();
			// Two frames let the parts list fill before rows are looked up.
			EngineHost.RunFrames(2);
			return parts;
		}

		// The head sprite an avatar shows.
		static string Head(AvatarController avatar)
		{
			tk2dSprite head = avatar.transform.Find("root/head").GetComponent<tk2dSprite>();
			return head.collection.spriteNames[head.spriteId];
		}

		static UIPartsItem Item(UIDressupPartsController parts, string id)
		{
			for (int i = 0; i < parts.partsList.Count; i++)
			{
				UIPartsItem item = parts.partsList.GetItem(i).GetComponent<UIPartsItem>();
				if (item.PartsData.Id == id)
				{
					return item;
				}
			}
			return null;
		}

		// J12: the head list shows every head, free ones without a price; a tap fits a head on the preview only, "decide"
		// puts it on the tenant and stores it.
		[Fact]
		public void AFittedHeadIsKeptOnDecide()
		{
			string key = StartWithTenants(0, 1)[0];
			// The head is chosen to differ from the tenant's own, so the fit shows a change. Both
			// head01 and head03 are free.
			string head = AvatarManager.GetAvatarData(key).HeadId == "head01" ? "head03" : "head01";
			int exceptions = EngineHost.ExceptionCount;

			UIDressupPartsController parts = OpenParts("Head");
			// Sorted, because only which heads are listed is checked, not their order.
			Assert.Equal(new[] { "head01", "head02", "head03", "head04", "head05" }, Enumerable.Range(0, parts.partsList.Count).Select(i => parts.partsList.GetItem(i).GetComponent<UIPartsItem>().PartsData.Id).OrderBy(id => id));
			Assert.Equal("", Item(parts, head).jewelNum.Text);
			Assert.Equal("3", Item(parts, "head05").jewelNum.Text);
			Tap(Item(parts, head).button);
			Assert.Equal(head, Head(parts.uiAvatar.avatar));
			Assert.NotEqual(head, AvatarManager.GetAvatarData(key).HeadId);
			Tap(parts.decide.button);

			Assert.Equal(head, AvatarManager.GetAvatarData(key).HeadId);
			Assert.Equal(head, Stored(key).HeadId);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J12: a priced part asks first; confirmed without the jewels it shows the shortage popup, with them it is paid,
		// stored as bought, shown free from then on and fitted.
		[Fact]
		public void APricedPartIsBoughtForJewels()
		{
			// Two jewels are one short of head05's price of 3.
			StartWithTenants(2, 1);
			UIDressupPartsController parts = OpenParts("Head");

			Tap(Item(parts, "head05").button);
			Assert.False(Popup.IsHidden);
			// Confirming without the jewels shows the shortage popup in place of the question.
			Tap(Popup.nextButton.button);
			Assert.False(AvatarPartsManager.Instance.IsBuyParts("head05"));
			Assert.False(Popup.IsHidden);
			Tap(Popup.backButton.button);

			// 5 - 3 leaves 2.
			ApplicationDataManager.AppData.CurrentJewel = 5;
			Tap(Item(parts, "head05").button);
			Tap(Popup.nextButton.button);
			Assert.Equal(2, ApplicationDataManager.AppData.CurrentJewel);
			Assert.True(AvatarPartsManager.Instance.IsBuyParts("head05"));
			Assert.Contains("head05", CrazyTowerDatabaseHelper.Instance.SelectPurchasedItemIdList());
			Assert.Equal("", Item(parts, "head05").jewelNum.Text);
			Assert.Equal("head05", Head(parts.uiAvatar.avatar));
		}

		// J12: an event outfit panel sells each of its parts once: confirmed, the part is paid, stored, shown sold out and
		// joins the dress-up lists (the blank stays first).
		[Theory]
		[InlineData("CoworkOutfitPanel", "DecoH_Soto", 0, 3)]
		[InlineData("QuararixOutfitPanel", "DecoH_Putin", 0, 3)]
		[InlineData("QuararixOutfitPanel", "Putin", 1, 2)]
		public void AnEventOutfitIsSoldOnce(string panel, string part, int index, int type)
		{
			StartWithTenants(30, 0);
			// Taken before buying, because a sale adds exactly one to this count.
			int listed = AvatarPartsManager.Instance.GetPartsNum(type);
			int exceptions = EngineHost.ExceptionCount;
			UIController.Instance.CallMenu(panel, 0);
			EngineHost.RunFrames(2);
			Transform outfit = GameObject.Find(panel).transform;
			SpriteText price = outfit.Find("Item" + index + "/Jewel").GetComponent<SpriteText>();
			UIButton buy = outfit.Find("Item" + index).GetComponent<UIButton>();
			int cost = AvatarPartsManager.Instance.GetAvatarPartsData(part).Price;
			Assert.Equal(cost.ToString(), price.Text);

			Tap(buy);
			Tap(Popup.nextButton.button);

			Assert.Equal(30 - cost, ApplicationDataManager.AppData.CurrentJewel);
			Assert.True(AvatarPartsManager.Instance.IsBuyParts(part));
			Assert.Contains(part, CrazyTowerDatabaseHelper.Instance.SelectPurchasedItemIdList());
			Assert.Equal(LanguageLibrary.GetText("SaleOut"), price.Text);
			Assert.False(buy.controlIsEnabled);
			Assert.Equal(listed + 1, AvatarPartsManager.Instance.GetPartsNum(type));
			if (type == 3)
			{
				// The type 3 list keeps its "none" blank at index 0 after the new part joins.
				Assert.Equal("none", AvatarPartsManager.Instance.GetAvatarPartsData(0, type).Id);
			}
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}
	}
}
