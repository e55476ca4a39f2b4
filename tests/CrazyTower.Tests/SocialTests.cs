using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace CrazyTower.Tests
{
	public class SocialTests
	{
		internal static void Tap(UIButton button)
		{
			button.Tap();
			// Two frames let the tapped button's handlers and the panel it opens run.
			EngineHost.RunFrames(2);
		}

		internal static void WaitFor(Func<bool> condition, string what)
		{
			Assert.True(GameServer.RunUntilAnswered(condition), what);
		}

		internal static void Answered()
		{
			WaitFor(() => !UILoadingIndicator.Instance.IsPlaying(), "the game still waits for an answer");
		}

		// A fresh device at its tower past the tutorials, known to the server (ctid and tower code), signed out of the SNS,
		// without the lists that a run keeps in statics. atTitle runs once the title has loaded the tables.
		internal static void Device(Action atTitle = null)
		{
			// Sign-ins and these static lists outlive a test in the same process. Without this
			// reset, one test's accounts, friends or cached notices would carry into the next.
			TwitterAndroid.logout();
			FacebookAndroid.logout();
			UINoticeBoxController.noticeDataList = null;
			BriterenSNSConst.TwitterFollowers.Clear();
			BriterenSNSConst.FacebookFriends.Clear();
			GameServer.EnsureStarted();
			GameData.NewFolder();
			LibraryTests.LoadTables();
			// Finished before the title picks the next scene, so the device starts at the tower
			// rather than in a tutorial.
			TutorialManager.Finish("t_Battle01");
			TutorialManager.Finish("t_FinishBusiness");
			if (atTitle != null)
			{
				atTitle();
			}
			WaitFor(() => Application.loadedLevel == 2 && FloorManager.FloorList.Count > 0 && Slot.Instance != null, "the tower did not load");
			// The tower code stays empty until the server has registered this device.
			WaitFor(() => CrazyTowerDatabaseHelper.UserTowerCode != string.Empty, "no tower code from the server");
			EngineHost.RunFrames(2);
		}

		// The HUD's menu button, then a button of the main menu.
		internal static T OpenMenu<T>(string button) where T : Object
		{
			Tap(GameObject.Find("/UIController/MenuBar/MenuButton").GetComponent<UIButton>());
			Tap(GameObject.Find("MainMenuPanel/" + button + "/Button").GetComponent<UIButton>());
			// The first live object of that type. The cast gives null if the menu did not open.
			return (T)Object.FindObjectOfType(typeof(T));
		}

		// The pages that the action opens (Application.OpenURL logs each).
		internal static List<string> OpenedURLs(Action action)
		{
			List<string> opened = new List<string>();
			// The 9 characters cut off are the "OpenURL: " prefix.
			Action<LogType, string> log = (type, text) => { if (text.StartsWith("OpenURL: ")) opened.Add(text.Substring(9)); };
			Debug.Logged += log;
			try
			{
				action();
			}
			finally
			{
				// Removed even when the action throws, so later tests don't collect into this
				// list.
				Debug.Logged -= log;
			}
			return opened;
		}

		// The server's notice file replaced for the time of the action, as its operator would.
		internal static void WithNotice(string json, Action action)
		{
			string notice = Path.Combine(GameServer.DataPath, "notice", "info_test.txt");
			string shipped = File.ReadAllText(notice);
			// The server's notice file is shared by all tests. The shipped text is written back
			// even if the action fails.
			File.WriteAllText(notice, json);
			try
			{
				action();
			}
			finally
			{
				File.WriteAllText(notice, shipped);
			}
		}

		static string Seed(string name, string json)
		{
			string file = Path.Combine(GameServer.DataPath, name);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, json);
			return file;
		}

		static JsonNode ServerFile(string name)
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(GameServer.DataPath, name)));
		}

		// A tower as the server knows it (users.json).
		static JsonNode User(string ctid)
		{
			return ServerFile("users.json")[ctid];
		}

		static UIPopUpMenu Popup
		{
			get { return UIController.Instance.popup; }
		}

		static UISupportController Support()
		{
			return OpenMenu<UISupportController>("SupportButton");
		}

		// The device's SNS accounts (the stand-in's sns_friends.json): a Twitter user following the given ids (named A, B,
		// C, ...) and a Facebook user "9" + id named name + " F".
		static void TwitterAccount(string id, string name, params string[] follows)
		{
			// Followed users are named by position from "ABCDEFGH", so more than eight follows
			// throws. Ids are written unquoted and must be numeric to give valid JSON.
			string friends = string.Join(", ", follows.Select((f, i) => "{\"id\": " + f + ", \"name\": \"" + "ABCDEFGH"[i] + "\"}"));
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "sns_friends.json"),
				"{\"twitter\": {\"id\": " + id + ", \"name\": \"" + name + "\", \"friends\": [" + friends + "]}, \"facebook\": {\"id\": \"9" + id + "\", \"name\": \"" + name + " F\"}}");
		}

		static UISNSLoginUIPanelController SignInTwitter()
		{
			UISNSLoginUIPanelController sns = OpenMenu<UISNSLoginUIPanelController>("SNSButton");
			Tap(sns.TwitterButton.transform.Find("Button").GetComponent<UIButton>());
			Answered();
			return sns;
		}

		// Another device: a tower with a shop built, uploaded as UITutorialEndMenuController does, signed in to a Twitter
		// account that follows nobody when one is given; its ctid and tower code.
		static string[] UploadedTower(string twitterId = null)
		{
			// Device() makes a fresh local save, so a test that calls Device() again afterwards
			// plays a second tower. This one stays on the server.
			Device();
			Assert.True(FloorManager.Instance.BuildFloor("food01", false));
			if (twitterId != null)
			{
				TwitterAccount(twitterId, "Amy");
				SignInTwitter();
			}
			// Cleared first, so the key's return shows that this upload finished rather than an
			// earlier one.
			PlayerPrefs.DeleteKey("LastUploadTime");
			SaveFileManager.Instance.StartCoroutine(SaveFileManager.Instance.UploadSaveFile());
			WaitFor(() => PlayerPrefs.HasKey("LastUploadTime"), "the upload did not finish");
			return new[] { CrazyTowerDatabaseHelper.UserGUID, CrazyTowerDatabaseHelper.UserTowerCode };
		}

		// An apartment built at once (free, quick build); its floor.
		static int ResidentialFloor()
		{
			Assert.True(FloorManager.Instance.BuildFloor("residential001", false, true));
			int floor = 0;
			// FirstOrDefault yields 0 when no apartment exists yet, so the wait also covers the
			// floor not being listed.
			WaitFor(() => (floor = FloorManager.FloorList.Keys.FirstOrDefault(k => FloorManager.GetFloorData(k).IsResidential())) > 0
				&& !FloorManager.GetFloorData(floor).IsBuilding(), "no apartment built");
			return floor;
		}

		static List<string> Names(UIScrollList list)
		{
			return Enumerable.Range(0, list.Count).Select(i => list.GetItem(i).GetComponent<FriendTowerController>().nameLabel.Text).ToList();
		}

		// J37: the main menu's support list holds its eight items; a link item asks first and opens its page on YES; "how to
		// play" lists the help entries, a tapped entry shows its title and text, and the close button goes back to the list.
		[Fact]
		public void TheSupportMenuOpensItsLinks()
		{
			Device();
			int exceptions = EngineHost.ExceptionCount;
			UISupportController support = Support();
			string[] keys = { "OfficialSiteLabel", "FAQLabel", "ContactLabel", "JewelBoxLabel", "NoticeBoxTitle", "DNSaveFileLabel", "TermsTitle", "HowToPlayLabel" };
			Assert.Equal(keys.Select(LanguageLibrary.GetText), Enumerable.Range(0, 8).Select(i => support.uiScrollList.GetItem(i).transform.Find("Label").GetComponent<SpriteText>().Text));
			Assert.EndsWith(CrazyTowerDatabaseHelper.ApplicationVersion, support.versionLabel.Text);

			List<string> opened = OpenedURLs(() =>
			{
				// The official site asks first. Backing out must open nothing, so only the terms
				// page opened by item 6 is expected.
				Tap(support.uiScrollList.GetItem(0));
				Assert.Equal(LanguageLibrary.GetText("OffSiteMsg"), Popup.messageLabel.Text);
				Tap(Popup.backButton.button);
				Tap(support.uiScrollList.GetItem(6));
				Tap(Popup.nextButton.button);
			});

			Assert.Equal(new[] { "http://mobile.publisher.example/reg/rules/je.html" }, opened);
			Assert.True(Popup.IsHidden);

			Tap(support.uiScrollList.GetItem(7));
			UIHelpListController help = (UIHelpListController)Object.FindObjectOfType(typeof(UIHelpListController));
			Assert.Equal(new[] { "HelpBuild_Title", "HelpShop_Title" }.Select(LanguageLibrary.GetText),
				Enumerable.Range(0, help.uiScrollList.Count).Select(i => help.uiScrollList.GetItem(i).transform.Find("Label").GetComponent<SpriteText>().Text));
			Tap(help.uiScrollList.GetItem(1));
			UIHelpMenuController entry = (UIHelpMenuController)Object.FindObjectOfType(typeof(UIHelpMenuController));
			Assert.Equal(LanguageLibrary.GetText("HelpShop_Title"), entry.titleLabel.Text);
			Assert.Equal(LanguageLibrary.GetText("HelpShop_Text"), entry.textLabel.Text);
			Tap(GameObject.Find("/UIController/CloseButton").GetComponent<UIButton>());
			// Closing a help entry returns to the list panel with both entries still there.
			Assert.Equal("HelpListPanel", UIController.Instance.CurrentPanel);
			Assert.Equal(2, help.uiScrollList.Count);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J27: the support menu's jewel box shows the gift waiting on the server; its OK commits the box and adds its jewels,
		// once: the box is done on the server, none stays pending in the save, a later box without a number of jewels adds
		// none, and the next look finds it empty.
		[Fact]
		public void AJewelBoxGiftIsCreditedOnce()
		{
			Device();
			// The jewels come as the string "30", not a number.
			string box = Seed(Path.Combine("jewelbox", CrazyTowerDatabaseHelper.UserGUID + ".json"),
				"[{\"_id\": \"box1\", \"gift_type\": \"jewel\", \"message\": \"Thirty jewels\", \"point\": \"30\"}]");
			ApplicationData app = ApplicationDataManager.AppData;
			int jewel = app.CurrentJewel;
			int exceptions = EngineHost.ExceptionCount;
			UISupportController support = Support();

			Tap(support.uiScrollList.GetItem(3));
			Answered();
			Assert.Equal("Thirty jewels", Popup.messageLabel.Text);
			// The jewels are added only on OK, not when the box is shown.
			Assert.Equal(jewel, app.CurrentJewel);
			Tap(Popup.nextButton.button);
			// No box left pending in the save means the commit was done and will not be credited
			// again.
			WaitFor(() => CrazyTowerDatabaseHelper.Instance.SelectJewelBoxObject() == null, "the box was not committed");
			Assert.Equal(jewel + 30, app.CurrentJewel);
			Assert.Contains("\"done\": true", File.ReadAllText(box));

			// An empty point string must credit nothing and must not throw.
			Seed(Path.Combine("jewelbox", CrazyTowerDatabaseHelper.UserGUID + ".json"),
				"[{\"_id\": \"box2\", \"gift_type\": \"jewel\", \"message\": \"No jewels\", \"point\": \"\"}]");
			Tap(support.uiScrollList.GetItem(3));
			Answered();
			Assert.Equal("No jewels", Popup.messageLabel.Text);
			Tap(Popup.nextButton.button);
			WaitFor(() => CrazyTowerDatabaseHelper.Instance.SelectJewelBoxObject() == null, "the second box was not committed");
			Assert.Equal(jewel + 30, app.CurrentJewel);

			Tap(support.uiScrollList.GetItem(3));
			Answered();
			Assert.Equal(LanguageLibrary.GetText("EmptyJewelBox"), Popup.messageLabel.Text);
			Tap(Popup.nextButton.button);
			// The empty-box message's OK adds nothing.
			Assert.Equal(jewel + 30, app.CurrentJewel);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// The notice box lists the server's gifts unread (a fetch that failed is tried again on the next open); opening one
		// gives its jewels or coins once. After a restart the server lists it done and the save knows it was opened: it
		// stays finished, the other one can still be opened.
		[Fact]
		public void NoticeBoxGiftsAreGivenOnce()
		{
			Device();
			// A lone "[" is unreadable JSON, so the first fetch fails and the box lists nothing.
			string gifts = Seed(Path.Combine("gift", CrazyTowerDatabaseHelper.UserGUID + ".json"), "[");
			ApplicationData app = ApplicationDataManager.AppData;
			int jewel = app.CurrentJewel;
			double coin = app.CurrentCoin;
			UISupportController support = Support();
			Func<UINoticeBoxController> openBox = () =>
			{
				Tap(support.uiScrollList.GetItem(4));
				Answered();
				return Object.FindObjectsOfType(typeof(UINoticeBoxController)).Cast<UINoticeBoxController>().Single(b => b.uiScrollList != null);
			};
			Func<UINoticeBoxController, int, bool> unread = (b, i) => !b.uiScrollList.GetItem(i).GetComponent<UINoticeItem>().exclamAnim.IsHidden();

			Assert.Equal(0, openBox().uiScrollList.Count);
			UIController.Instance.CloseMenu();
			EngineHost.RunFrames(2);
			// Written only after the failed open, so the second open shows that the fetch is
			// retried rather than its empty result kept.
			File.WriteAllText(gifts, "[" +
				"{\"giftid\": \"g1\", \"title\": \"Gift one\", \"msg\": \"Ten jewels\", \"jewel\": 10, \"coin\": 0, \"done\": false, \"disable\": false, \"created_at_int\": 1700000000}," +
				"{\"giftid\": \"g2\", \"title\": \"Gift two\", \"msg\": \"Coins\", \"jewel\": 0, \"coin\": 500, \"done\": false, \"disable\": false, \"created_at_int\": 1700000000}]");
			UINoticeBoxController box = openBox();
			Assert.Equal(new[] { "Gift one", "Gift two" }, Enumerable.Range(0, box.uiScrollList.Count).Select(i => box.uiScrollList.GetItem(i).GetComponent<UINoticeItem>().tagLabel.Text));
			Assert.True(unread(box, 0) && unread(box, 1));
			// Expected at 1 while these gifts are unread.
			Assert.Equal(1, PlayerPrefs.GetInt("PublicNotice"));
			Tap(box.uiScrollList.GetItem(0));
			Assert.Equal("Gift one", Popup.titleLabel.Text);
			// The jewels are given when the gift is opened, before its popup is closed.
			Assert.Equal(jewel + 10, app.CurrentJewel);
			Tap(Popup.nextButton.button);
			// The same gift opened again shows the finished message instead of paying again.
			Tap(box.uiScrollList.GetItem(0));
			Assert.EndsWith(LanguageLibrary.GetText("NoticeBoxFinished"), Popup.messageLabel.Text);
			Tap(Popup.nextButton.button);

			// Dropping the cached list stands for the restart, so the next open reads the gifts
			// from the server again.
			UINoticeBoxController.noticeDataList = null;
			UIController.Instance.CloseMenu();
			EngineHost.RunFrames(2);
			box = openBox();
			Assert.False(unread(box, 0));
			Assert.True(unread(box, 1));
			// Opening the finished gift after the restart must not pay again, so jewels stay at
			// +10 while gift two adds its coins.
			Tap(box.uiScrollList.GetItem(0));
			Tap(Popup.nextButton.button);
			Tap(box.uiScrollList.GetItem(1));
			Assert.Equal(jewel + 10, app.CurrentJewel);
			Assert.Equal(coin + 500, app.CurrentCoin);
		}

		// BRITERENUrlScheme: a promo link the device opened (its host flagged 1 in PlayerPrefs) gives its jewels when the
		// tower loads and is recorded; the same link opened again shows the duplicate notice on the next resume (an SNS
		// sign-in in between, which leaves the game for a moment, doesn't stop that check) and gives nothing.
		[Fact]
		public void APromoLinkGivesItsJewelsOnce()
		{
			// Flagged 1 before the tower loads, as if the device had just been opened by the link.
			Device(() => PlayerPrefs.SetInt("promo1", 1));
			EngineHost.RunFrames(10);
			ApplicationData app = ApplicationDataManager.AppData;
			int jewel = app.CurrentJewel;

			// a new wallet's 5 jewels, the business tutorial's 10 and the promo's 5
			Assert.False(Popup.IsHidden);
			Assert.Equal(URLSchemeLibrary.GetDataWithHost("promo1").GetTitle(), Popup.titleLabel.Text);
			Assert.Equal(5 + 10 + 5, app.CurrentJewel);
			// 2 marks the link as handled, so it won't be paid again.
			Assert.Equal(2, PlayerPrefs.GetInt("promo1"));
			Assert.Contains("promo1", CrazyTowerDatabaseHelper.Instance.SelectURLSchemeHosts());
			Tap(Popup.nextButton.button);
			// The sign-in leaves the game for a moment and must not use up the duplicate check
			// below.
			TwitterAccount("600", "Me", "601");
			SignInTwitter();
			UIController.Instance.EndMenu();
			EngineHost.RunFrames(2);

			// The same link opened again.
			PlayerPrefs.SetInt("promo1", 1);
			// The check runs on resume, so a pause and a resume are needed.
			EngineHost.Pause(true);
			EngineHost.RunFrames(2);
			EngineHost.Pause(false);
			WaitFor(() => !Popup.IsHidden, "no popup on resume");
			EngineHost.RunFrames(2);
			Assert.Equal(LanguageLibrary.GetText("DuplicatePromo_Title"), Popup.titleLabel.Text);
			Assert.Equal(jewel, app.CurrentJewel);
			Assert.Equal(2, PlayerPrefs.GetInt("promo1"));
		}

		// Notice: a notice that is on (today within its dates, for this version) shows at the tower's start; its OK follows
		// its link to the named menu and marks it read, so the shop's next check does not show it again.
		[Fact]
		public void ANoticeShowsOnceAndItsLinkOpensItsMenu()
		{
			// Yesterday to tomorrow, so today is within the notice's dates whatever day the test
			// runs.
			string day = "\"" + DateTime.Today.AddDays(-1).ToString("yyyy/MM/dd") + "\", \"end_time\": \"" + DateTime.Today.AddDays(1).ToString("yyyy/MM/dd") + "\"";
			WithNotice("{\"info_id\": 7, \"start_time\": " + day + ", \"android\": {\"version\": \"9.9.9\", \"message_jp\": \"Big sale\"," +
				" \"link\": \"http://sale.example/\", \"link_act\": \"TradeMenuPanel\"}}", () =>
			{
				Device();
				WaitFor(() => !Popup.IsHidden, "no notice");
				Assert.Equal(LanguageLibrary.GetText("NoticeTitle"), Popup.titleLabel.Text);
				Assert.Equal("Big sale", Popup.messageLabel.Text);
				Tap(Popup.nextButton.button);
				Assert.NotNull(Object.FindObjectOfType(typeof(UITradeMenuController)));
				// Marked read by its info_id.
				Assert.Equal(new[] { 7 }, PlayerPrefsX.GetIntArray("read_notice"));

				// The check runs again as the shop would; notice 7 is read, so no popup appears.
				Notice.Instance.StartChecking();
				WaitFor(() => !Notice.Instance.IsLoading, "the notice did not load");
				EngineHost.RunFrames(2);
				Assert.True(Popup.IsHidden);
			});
		}

		// J30: with an operator's renew entry (this tower code -> another tower's code) the support menu offers that tower;
		// YES downloads its save into this device and reloads: the device is now that tower. The entry is used up: asking
		// again finds none.
		[Fact]
		public void ASaveTransferTakesOverTheTargetTower()
		{
			string[] target = UploadedTower();
			Device();
			// The fresh device has one floor. After the transfer, the target's two floors prove
			// that its save replaced this one.
			Assert.Equal(1, FloorManager.FloorCount);
			// Maps this tower's code to the target's code, as the operator's renew entry does.
			Seed("renew.json", "{\"" + CrazyTowerDatabaseHelper.UserTowerCode + "\": \"" + target[1] + "\"}");
			int exceptions = EngineHost.ExceptionCount;

			Tap(Support().uiScrollList.GetItem(5));
			Answered();
			Assert.Equal(string.Format(LanguageLibrary.GetText("DNSaveFileMsg"), target[1]), Popup.messageLabel.Text);
			Tap(Popup.nextButton.button);
			// Scene 6 comes first during the reload, then the tower scene again.
			WaitFor(() => Application.loadedLevel == 6, "no reload");
			WaitFor(() => Application.loadedLevel == 2 && FloorManager.FloorList.Count > 0, "the tower did not come back");
			EngineHost.RunFrames(10);

			Assert.Equal(target, new[] { CrazyTowerDatabaseHelper.UserGUID, CrazyTowerDatabaseHelper.UserTowerCode });
			Assert.Equal(2, FloorManager.FloorCount);
			Assert.Equal("food01", FloorManager.GetFloorData(11).FloorId);
			// Asking again finds the entry used up.
			Tap(Support().uiScrollList.GetItem(5));
			Answered();
			Assert.Equal(LanguageLibrary.GetText("DNSaveFileInfo"), Popup.messageLabel.Text);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J28: a friend request (from another tower, on the server) is accepted in the request panel; the friend list shows
		// the friend, whose tower is visited (level 5, the friend's floors) and left back to the own tower with the friend
		// menu open; deleting the friend empties the list on the server too.
		[Fact]
		public void AFriendRequestIsAcceptedAndTheFriendsTowerVisited()
		{
			string[] friend = UploadedTower();
			Device();
			string me = CrazyTowerDatabaseHelper.UserGUID;
			Seed("requests.json", "[{\"from_ctid\": \"" + friend[0] + "\", \"to_ctid\": \"" + me + "\", \"type\": \"towercode\"}]");
			int exceptions = EngineHost.ExceptionCount;
			UIFriendTowerMenuController menu = OpenMenu<UIFriendTowerMenuController>("FriendButton");
			Answered();
			Assert.Equal(0, menu.FriendTowerList.Count);
			Assert.False(menu.noneLabel.IsHidden());

			Tap(menu.request.button);
			UIFriendRequestController requests = (UIFriendRequestController)Object.FindObjectOfType(typeof(UIFriendRequestController));
			Answered();
			// The uploaded tower was never named, so it shows the default name.
			Assert.Equal(new[] { CrazyTowerDatabaseHelper.DefaultUserName }, Names(requests.uiScrollList));
			Tap(requests.uiScrollList.GetItem(0));
			Assert.Equal(LanguageLibrary.GetText("AcceptFriendMsg"), Popup.messageLabel.Text);
			Tap(Popup.nextButton.button);
			// Accepting removes the request from the list.
			WaitFor(() => !requests.noneLabel.IsHidden(), "the request stayed");
			Assert.Equal(0, requests.uiScrollList.Count);

			UIController.Instance.CloseMenu();
			WaitFor(() => menu.FriendTowerList.Count == 1, "no friend listed");
			Assert.Equal(new[] { CrazyTowerDatabaseHelper.DefaultUserName }, Names(menu.FriendTowerList));
			Tap(menu.FriendTowerList.GetItem(0));
			Assert.Equal(LanguageLibrary.GetText("VisitFriendButtonLable"), Popup.nextLabel.Text);
			Tap(Popup.nextButton.button);
			// Scene 5 shows the friend's tower, which has more than one floor, unlike this one.
			WaitFor(() => Application.loadedLevel == 5 && FloorManager.FloorList.Count > 1, "no visit");
			EngineHost.RunFrames(10);
			Assert.True(DisplayFriendTower.IsFriendTower);
			Assert.Equal("food01", FloorManager.GetFloorData(11).FloorId);

			Tap(GameObject.Find("/DisplayFriendTower/CloseButton").GetComponent<UIButton>());
			WaitFor(() => Application.loadedLevel == 2 && FloorManager.FloorList.Count > 0, "not back home");
			EngineHost.RunFrames(10);
			// Back home, this tower's single floor is shown again.
			Assert.Equal(1, FloorManager.FloorCount);
			menu = (UIFriendTowerMenuController)Object.FindObjectOfType(typeof(UIFriendTowerMenuController));
			WaitFor(() => menu.FriendTowerList.Count == 1, "the friend menu did not come back");

			Tap(menu.FriendTowerList.GetItem(0));
			// NO on the visit popup leads to the removal prompt.
			Tap(Popup.backButton.button);
			Assert.Equal(LanguageLibrary.GetText("RemoveFriend_Title"), Popup.titleLabel.Text);
			Tap(Popup.nextButton.button);
			Answered();
			Assert.Equal(0, menu.FriendTowerList.Count);
			// The removal reaches the server as well as the list.
			Assert.False(ServerFile("friends.json")[me].AsObject().ContainsKey(friend[0]));
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// The tower-code panel checks a typed code before asking the server: the own code and a malformed one are refused
		// at once, an unknown one by the server; a known one sends the request, which can't be sent twice.
		[Fact]
		public void FriendRequestsByTowerCode()
		{
			string[] friend = UploadedTower();
			Device();
			UIFriendTowerMenuController menu = OpenMenu<UIFriendTowerMenuController>("FriendButton");
			Answered();
			Tap(menu.code.button);
			UITowerCodeController code = (UITowerCodeController)Object.FindObjectOfType(typeof(UITowerCodeController));
			Assert.Equal(CrazyTowerDatabaseHelper.UserTowerCode, code.MyTowerCodeField.Text);
			// Types a code, taps add, and returns the message shown, closing the popup so the next
			// try starts clean.
			Func<string, string> send = typed =>
			{
				code.TowerCodeTextField.Commit(typed);
				Tap(code.AddButton.button);
				WaitFor(() => !Popup.IsHidden, "no answer");
				string shown = Popup.messageLabel.Text;
				Tap(Popup.nextButton.button);
				return shown;
			};

			// The own code and a malformed one are answered before any server call. The order
			// matters: the duplicate check needs the earlier successful send.
			Assert.Equal(LanguageLibrary.GetText("TowerCodeErrorYourself_Text"), send(CrazyTowerDatabaseHelper.UserTowerCode));
			Assert.Equal(LanguageLibrary.GetText("MalformTowerCode"), send("12ab"));
			// Well-formed but unknown, so only the server can refuse it.
			Assert.Equal(LanguageLibrary.GetText("TowerCodeErrorUserNotExist_Text"), send("999999"));
			Assert.Equal(LanguageLibrary.GetText("SendFriendRequestSuccess_Text"), send(friend[1]));
			Assert.Equal(LanguageLibrary.GetText("TowerCodeErrorDuplicateRequest_Text"), send(friend[1]));
			Assert.Contains(ServerFile("requests.json").AsArray(), r => r["to_ctid"].ToString() == friend[0] && r["type"].ToString() == "towercode");
		}

		// The friend-add panel offers the towers of the Twitter users the player follows (the server finds them by their
		// Twitter id); a tap sends them a Twitter friend request.
		[Fact]
		public void FollowedTwitterUsersWithATowerCanBeAskedAsFriends()
		{
			string[] friend = UploadedTower("7001");
			Device();
			// Follows 7001, which holds the uploaded tower, and 7003, which holds none. So only
			// one tower is offered.
			TwitterAccount("7002", "Bea", "7001", "7003");
			SignInTwitter();
			UIController.Instance.EndMenu();
			EngineHost.RunFrames(2);
			UIFriendTowerMenuController menu = OpenMenu<UIFriendTowerMenuController>("FriendButton");
			Answered();

			Tap(menu.add.button);
			UIFrinedAddController add = (UIFrinedAddController)Object.FindObjectOfType(typeof(UIFrinedAddController));
			Answered();
			Assert.Equal(new[] { CrazyTowerDatabaseHelper.DefaultUserName }, Names(add.uiScrollList));
			Tap(add.uiScrollList.GetItem(0));
			WaitFor(() => !Popup.IsHidden, "no answer");

			Assert.Equal(LanguageLibrary.GetText("SendFriendRequestSuccess_Title"), Popup.titleLabel.Text);
			// A request made this way is typed "Twitter", unlike the tower-code one.
			Assert.Contains(ServerFile("requests.json").AsArray(), r => r["to_ctid"].ToString() == friend[0] && r["type"].ToString() == "Twitter");
		}

		// J28: signed out of Twitter, the friend-add panel has no followers to look up: it stops waiting and offers the
		// Twitter sign-in instead.
		[Fact]
		public void TheFriendAddPanelOffersTheTwitterSignInWhenSignedOut()
		{
			Device();
			UIFriendTowerMenuController menu = OpenMenu<UIFriendTowerMenuController>("FriendButton");
			Answered();

			Tap(menu.add.button);
			UIFrinedAddController add = (UIFrinedAddController)Object.FindObjectOfType(typeof(UIFrinedAddController));
			Answered();
			SpriteText login = add.loginButton.transform.Find("TitleLabel").GetComponent<SpriteText>();
			Assert.False(login.IsHidden());
			Assert.Equal(LanguageLibrary.GetText("LoginTwitter"), login.Text);
		}

		// J29: signing in to Twitter and Facebook from the SNS panel shows each account and links it on the server; the
		// tenant panel (from the apartment's Twitter button) offers the followers, and one moves in for 2 jewels under
		// their name; the others stay on offer.
		[Fact]
		public void SigningInLetsSNSFriendsMoveIn()
		{
			Device();
			TwitterAccount("500", "Me", "501", "502", "503");
			int floor = ResidentialFloor();
			int exceptions = EngineHost.ExceptionCount;
			UISNSLoginUIPanelController sns = SignInTwitter();
			Tap(sns.FacebookButton.transform.Find("Button").GetComponent<UIButton>());
			Answered();

			Func<UISNSLoginButton, string> title = b => b.transform.Find("TitleLabel").GetComponent<SpriteText>().Text;
			// The label shows the sign-out text, the account name on a new line, then the
			// signed-in suffix.
			Assert.Equal(LanguageLibrary.GetText("LogoutTwitter") + "\nMe" + LanguageLibrary.GetText("LoggedInMessage"), title(sns.TwitterButton));
			Assert.Equal(LanguageLibrary.GetText("LogoutFacebook") + "\nMe F" + LanguageLibrary.GetText("LoggedInMessage"), title(sns.FacebookButton));
			string me = CrazyTowerDatabaseHelper.UserGUID;
			// The Facebook id reaches the server asynchronously, so it is waited for; the Twitter
			// id is only checked after.
			WaitFor(() => User(me) != null && User(me)["fb"].ToString() == "9500", "the Facebook id did not reach the server");
			Assert.Equal("500", User(me)["tw"].ToString());
			UIController.Instance.EndMenu();
			EngineHost.RunFrames(2);

			ApplicationData app = ApplicationDataManager.AppData;
			int jewel = app.CurrentJewel;
			Func<UIScrollList> offers = () =>
			{
				UIController.Instance.CallMenu("AddAvatarPanel", floor, true, false, true, null);
				EngineHost.RunFrames(2);
				Tap(GameObject.Find("AddAvatarPanel/TwitterButton/Button").GetComponent<UIButton>());
				Answered();
				EngineHost.RunFrames(2);
				return UIAddAvatarListController.Instance.transform.Find("UIListView/FriendList").GetComponent<UIScrollList>();
			};
			UIScrollList list = offers();
			// The followers 501, 502 and 503 are named A, B and C by their order in
			// TwitterAccount.
			Assert.Equal(new[] { "A", "B", "C" }, Names(list));
			Tap(list.GetItem(0));
			EngineHost.RunFrames(10);

			// Moving a follower in costs 2 jewels.
			Assert.Equal(jewel - 2, app.CurrentJewel);
			// The new tenant's data is keyed by the follower's Twitter id.
			Assert.Equal("A", AvatarManager.AvatarDataList["501"].AvatarNameJ);
			// The tenant panel closes after a follower moves in.
			Assert.False(UIController.IsOpenMenu);
			// The follower who moved in is no longer offered.
			Assert.Equal(new[] { "B", "C" }, Names(offers()));
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// Signing in with a Twitter account that another uploaded tower holds asks whether to take that tower over; YES
		// brings that tower's save onto this device and reloads.
		[Fact]
		public void ATowerHoldingTheSNSAccountCanBeTakenOver()
		{
			string[] other = UploadedTower("8001");
			Device();
			// The same Twitter id as the uploaded tower, so this sign-in finds it already linked
			// elsewhere.
			TwitterAccount("8001", "Amy", "1");

			SignInTwitter();
			Assert.Equal(LanguageLibrary.GetText("OverwriteAccountMsg_Title"), Popup.titleLabel.Text);
			Tap(Popup.nextButton.button);
			WaitFor(() => Application.loadedLevel == 6, "no reload");
			WaitFor(() => Application.loadedLevel == 2 && FloorManager.FloorList.Count > 0, "the tower did not come back");

			Assert.Equal(other, new[] { CrazyTowerDatabaseHelper.UserGUID, CrazyTowerDatabaseHelper.UserTowerCode });
			// Two floors means the other tower's save replaced this device's one-floor tower.
			Assert.Equal(2, FloorManager.FloorCount);
		}

		// Declining the take-over keeps this tower and moves the account's link to it (an account that follows nobody, whose
		// sign-in finds no followers to offer): the other tower no longer holds it, so signing in again asks nothing.
		[Fact]
		public void DecliningTheTakeOverLinksTheSNSAccountHere()
		{
			string[] other = UploadedTower("8101");
			Device();
			string me = CrazyTowerDatabaseHelper.UserGUID;
			TwitterAccount("8101", "Amy");

			SignInTwitter();
			// The back button declines the take-over.
			Tap(Popup.backButton.button);
			WaitFor(() => User(me)["tw"].ToString() == "8101", "the account was not linked here");
			// The link is moved, not copied: the other tower's Twitter id becomes empty.
			Assert.Equal(string.Empty, User(other[0])["tw"].ToString());
			Assert.Equal(me, CrazyTowerDatabaseHelper.UserGUID);

			UIController.Instance.EndMenu();
			// Signed out so the next sign-in runs the account check again; it must find no other
			// tower now.
			TwitterAndroid.logout();
			SignInTwitter();
			Assert.True(Popup.IsHidden);
		}

		// J31: the collaboration is over (its roof sign stays hidden) but its panels work when opened as the roof does. The
		// headquarters floor costs 50 jewels: too few offers the shop, enough builds "event01" once (then sold out). A
		// guest bought on the guest panel (as the tenant menu opens it) moves into the apartment and is sold out after.
		[Fact]
		public void CoworkHeadquartersAndGuests()
		{
			Device();
			int floor = ResidentialFloor();
			ApplicationData app = ApplicationDataManager.AppData;
			int exceptions = EngineHost.ExceptionCount;
			// The sign that would open this panel is hidden, so the panel is called directly.
			Assert.True(RoofController.Instance.TakanoSignButton.IsHidden());
			UIController.Instance.CallMenu("CoworkTopPanel", 0, true, false, false);
			EngineHost.RunFrames(2);
			UICoworkTopPanel top = (UICoworkTopPanel)Object.FindObjectOfType(typeof(UICoworkTopPanel));
			Assert.Equal(string.Format(LanguageLibrary.GetText("OpenForLable"), "2012/12/14"), top.IntervalTxt.Text);

			Tap(top.BuildHQButton);
			Assert.Equal(string.Format(LanguageLibrary.GetText("UseJewel_Text"), 50), Popup.messageLabel.Text);
			Tap(Popup.nextButton.button);
			// The fresh device has fewer than the 50 jewels asked, so the purchase is refused and
			// the jewel shop offered.
			Assert.Equal(LanguageLibrary.GetText("InsufficientJewel_Title"), Popup.titleLabel.Text);
			Tap(Popup.nextButton.button);
			Assert.NotNull(UIJewelMenuController.Instance);
			UIController.Instance.EndMenu();
			// The top-up covers the 50-jewel floor and the 10-jewel guest below.
			app.AddJewel(100);
			int jewel = app.CurrentJewel;
			UIController.Instance.CallMenu("CoworkTopPanel", 0, true, false, false);
			EngineHost.RunFrames(2);
			Tap(top.BuildHQButton);
			Tap(Popup.nextButton.button);
			EngineHost.RunFrames(10);
			Assert.True(FloorManager.Instance.IsFloorExists("event01"));
			Assert.Equal(jewel - 50, app.CurrentJewel);
			Assert.Equal(LanguageLibrary.GetText("BuildEventFloor01_Title"), Popup.titleLabel.Text);
			Tap(Popup.nextButton.button);
			UIController.Instance.CallMenu("CoworkTopPanel", 0, true, false, false);
			EngineHost.RunFrames(2);
			Assert.Equal(LanguageLibrary.GetText("SaleOut"), top.BuildHQJewel.Text);
			// The headquarters can be built only once: afterwards its button is disabled and shows
			// sold out.
			Assert.False(top.BuildHQButton.controlIsEnabled);
			UIController.Instance.EndMenu();

			UIController.Instance.CallMenu("CoworkAvatarPanel", floor, true, false, true, null);
			EngineHost.RunFrames(10);
			UICoworkAvatarPanel guests = (UICoworkAvatarPanel)Object.FindObjectOfType(typeof(UICoworkAvatarPanel));
			Assert.All(guests.ItemContainers, c => Assert.NotNull(c.GetComponentInChildren<AvatarController>()));
			Tap(guests.ItemButtons[4]);
			Tap(Popup.nextButton.button);
			EngineHost.RunFrames(10);
			// 60 jewels in all: 50 for the headquarters and 10 for the guest in the fifth slot.
			Assert.Equal(jewel - 60, app.CurrentJewel);
			Assert.Equal(floor, AvatarManager.AvatarDataList["COWORK_0Pavel"].InvolvedFloor);
			UIController.Instance.CallMenu("CoworkAvatarPanel", floor, true, false, true, null);
			EngineHost.RunFrames(2);
			// Only the bought guest is sold out; the other four keep their prices.
			Assert.Equal(new[] { "150", "100", "100", "50", LanguageLibrary.GetText("SaleOut") }, guests.ItemJewels.Select(t => t.Text));
			Assert.False(guests.ItemButtons[4].controlIsEnabled);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// The Quararix event's panels: the top shows the event's end, keeps its hunts locked before the battles are open and
		// opens its second outfit panel; its guest panel names its guests, and a bought one moves into the apartment.
		[Fact]
		public void QuararixGuestsMoveIn()
		{
			Device();
			int floor = ResidentialFloor();
			ApplicationData app = ApplicationDataManager.AppData;
			int jewel = app.CurrentJewel;
			int exceptions = EngineHost.ExceptionCount;
			UIController.Instance.CallMenu("QuararixTopPanel", 0, true, false, false);
			EngineHost.RunFrames(2);
			UIQuararixTopPanel top = (UIQuararixTopPanel)Object.FindObjectOfType(typeof(UIQuararixTopPanel));
			Assert.Equal(string.Format(LanguageLibrary.GetText("OpenForLable"), "2013/5/8"), top.IntervalTxt.Text);
			// The battles are not open on this device, so the hunt is refused with the lock
			// message.
			Tap(top.DFEasyMode.button);
			Assert.Equal(LanguageLibrary.GetText("LockBattleLabel_Title"), Popup.titleLabel.Text);
			Tap(Popup.nextButton.button);
			Tap(top.OutfitPanelButton2);
			Assert.Equal("QuararixOutfitPanel2", UIController.Instance.CurrentPanel);
			UIController.Instance.EndMenu();

			UIController.Instance.CallMenu("QuararixAvatarPanel", floor, true, false, true, null);
			EngineHost.RunFrames(10);
			UIQuararixAvatarPanel guests = (UIQuararixAvatarPanel)Object.FindObjectOfType(typeof(UIQuararixAvatarPanel));
			Assert.Equal(new[] { "Putin", "Kirenenko", "Amuroch", "Zrzolov", "ZrzolovsMen" }, guests.ItemName.Select(t => t.Text));
			Tap(guests.ItemButtons[4]);
			Tap(Popup.nextButton.button);
			EngineHost.RunFrames(10);

			// The fifth guest costs 10 jewels.
			Assert.Equal(jewel - 10, app.CurrentJewel);
			Assert.Equal(floor, AvatarManager.AvatarDataList["COWORK_1ZrzolovsMen"].InvolvedFloor);

			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}
	}
}
