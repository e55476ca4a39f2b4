using System;
using System.Collections;
using System.IO;
using System.Linq;
using CrazyTowerDatabase;
using GameTables;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class OptionsTests
	{
		static ApplicationData AppData
		{
			get { return ApplicationDataManager.AppData; }
		}

		static UIPopUpMenu Popup
		{
			get { return UIController.Instance.popup; }
		}

		static void Tap(UIButton button)
		{
			button.Tap();
			// Two frames let the tap's handler and whatever it starts run before the caller reads
			// the result.
			EngineHost.RunFrames(2);
		}

		// The option menu as the player opens it: the HUD's menu button (open once the business tutorial is over), then the
		// main menu's option button.
		static UIOptionMenuController OpenOptions()
		{
			TutorialManager.Finish("t_FinishBusiness");
			return SocialTests.OpenMenu<UIOptionMenuController>("OptionButton");
		}

		static bool Checked(UISpriteGroupButton group)
		{
			tk2dSprite sprite = group.sprites[0].sprite;
			// Fails on any sprite other than the two check sprites, so a broken switch cannot pass
			// as unchecked.
			Assert.Contains(sprite.spriteId, new[] { sprite.GetSpriteIdByName("check_on"), sprite.GetSpriteIdByName("check_off") });
			return sprite.spriteId == sprite.GetSpriteIdByName("check_on");
		}

		// The sound player's channels (BriterenSoundManager keeps them on its lasting object).
		static AudioSource[] Channels()
		{
			return GameObject.Find("BriterenSoundManager").GetComponents<AudioSource>();
		}

		static bool BgmPlaying()
		{
			return Channels().Any(s => s.isPlaying && s.clip != null && s.clip.name == "Main");
		}

		static MiscellEntity Stored()
		{
			// Closing the database first makes the entity come from what was written, not from
			// state held only in memory.
			DatabaseFactory.CloseDatabase();
			return MiscellEntityManager.GetEntity();
		}

		// A backup as the game makes one (SaveFileManager.UploadSaveFile zips the database, the older zips move down).
		static void Backup(double coin)
		{
			// UpdateCoinJewel(0, 0) writes the current coin into the database, so the zip holds
			// this coin value.
			AppData.CurrentCoin = coin;
			CrazyTowerDatabaseHelper.Instance.UpdateCoinJewel(0, 0);
			bool done = false;
			// RunUntilAnswered keeps frames and the server going until the upload coroutine ends;
			// the flag is set only after it completes.
			SaveFileManager.Instance.StartCoroutine(Upload(() => done = true));
			Assert.True(GameServer.RunUntilAnswered(() => done));
		}

		static IEnumerator Upload(Action done)
		{
			yield return SaveFileManager.Instance.StartCoroutine(SaveFileManager.Instance.UploadSaveFile());
			done();
		}

		static string Zip(int i)
		{
			// Index 0 is the newest backup. After Backup(100) and Backup(200), zip 0 holds 200 and
			// zip 1 holds 100.
			return Path.Combine(Application.persistentDataPath, "Database", "outputFiles_" + i + ".zip");
		}

		// J7: the option menu shows the stored switches (the push switches and their label stay hidden); BGM off stops the
		// main BGM and BGM on plays it again; SE on plays the button SE; each switch is stored at once.
		[Fact]
		public void TheSoundSwitchesTakeEffectAndAreStored()
		{
			PatchTests.StartAtTheTower();
			// The count taken here is compared at the end, so any exception raised during these
			// steps fails the test.
			int exceptions = EngineHost.ExceptionCount;
			Assert.True(BgmPlaying());
			UIOptionMenuController menu = OpenOptions();
			Assert.True(Checked(menu.bgmGroup));
			Assert.True(Checked(menu.seGroup));
			Assert.True(menu.NotificationLabel.IsHidden());
			Assert.All(menu.pushNotificationOption, s => Assert.True(s.IsHidden()));

			Tap(menu.bgmGroup.button);
			Assert.False(AppData.IsBGM);
			Assert.False(BgmPlaying());
			Assert.False(Checked(menu.bgmGroup));
			Assert.False(Stored().config_music);

			Tap(menu.seGroup.button);
			Assert.False(AppData.IsSE);
			Assert.False(Checked(menu.seGroup));
			Assert.False(Stored().config_se);
			// With SE off, the tap that switched it must leave no button clip on any channel.
			Assert.DoesNotContain(Channels(), s => s.clip != null && s.clip.name == "Button");
			Tap(menu.seGroup.button);
			Assert.True(AppData.IsSE);
			Assert.True(Stored().config_se);
			// The tap that turns SE back on already plays the button SE.
			Assert.Contains(Channels(), s => s.clip != null && s.clip.name == "Button");

			Tap(menu.bgmGroup.button);
			Assert.True(AppData.IsBGM);
			Assert.True(BgmPlaying());
			Assert.True(Checked(menu.bgmGroup));
			Assert.True(Stored().config_music);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// Switches turned off last to the next start: the main scene plays no BGM and the menu shows them off.
		[Fact]
		public void SwitchedOffSoundStaysOffAtTheNextStart()
		{
			PatchTests.StartAtTheTower();
			UIOptionMenuController menu = OpenOptions();
			Tap(menu.bgmGroup.button);
			Tap(menu.seGroup.button);
			// Kept before NewFolder so the restarted game reads this run's data.
			string device = Application.persistentDataPath;

			GameData.NewFolder();
			Environment.SetEnvironmentVariable("CRAZYTOWER_DATA_PATH", device);
			// A fresh ApplicationData means the switches can come only from storage, not from
			// memory left over from the first start.
			ApplicationDataManager.AppData = new ApplicationData();
			GameData.Start(() => Application.loadedLevel == 2 && FloorManager.FloorList.Count > 0);
			EngineHost.RunFrames(2);

			Assert.False(AppData.IsBGM);
			Assert.False(AppData.IsSE);
			Assert.False(BgmPlaying());
			menu = OpenOptions();
			Assert.False(Checked(menu.bgmGroup));
			Assert.False(Checked(menu.seGroup));
		}

		// J6: data clear asks first (No keeps all); Yes drops the database, the backups and the preferences, and goes through
		// level 3 to the first-run scene, which builds the battle tutorial's tower again and pays its battle from a new
		// save's wallet.
		[Fact]
		public void DataClearStartsTheGameAfresh()
		{
			PatchTests.StartAtTheTower();
			// A built floor, a backup zip and a preference, so the clear has something of each to
			// remove.
			Assert.True(FloorManager.Instance.BuildFloor("food01", false));
			Backup(100);
			Assert.True(File.Exists(Zip(0)));
			Assert.True(PlayerPrefs.HasKey("VersionText"));
			int exceptions = EngineHost.ExceptionCount;
			UIOptionMenuController menu = OpenOptions();

			Tap(menu.dataClear.button);
			Assert.False(Popup.IsHidden);
			Assert.Equal(LanguageLibrary.GetText("DataClearText"), Popup.messageLabel.Text);
			Tap(Popup.backButton.button);
			Assert.True(Popup.IsHidden);
			// No leaves the main scene loaded, with no reload.
			Assert.Equal(2, Application.loadedLevel);

			Tap(menu.dataClear.button);
			Tap(Popup.nextButton.button);
			// Up to 600 frames: level 3, then the first-run scene building floor 16 for the battle
			// tutorial.
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevel == 1 && FloorManager.GetFloorController(16) != null && AppData.IsBattleMode(), 600));
			Assert.False(File.Exists(Zip(0)));
			Assert.False(PlayerPrefs.HasKey("VersionText"));
			Assert.False(TutorialManager.IsFinishBattleTutorial());
			Assert.Equal("retail01", FloorManager.GetFloorData(16).FloorId);
			Assert.Equal(1000 - 50, Stored().coin);	// the starting wallet less the first mission's cost
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J5 (the menu): the recovery panel dates the three backups (a missing one reads "EmptyDate" and does nothing when
		// tapped); a tapped backup is named by month, day and time in the question, and Yes restores that one and reloads.
		[Fact]
		public void TheRecoveryPanelRestoresTheChosenBackup()
		{
			PatchTests.StartAtTheTower();
			Backup(100);
			Backup(200);
			// A third coin value in the live database, so a restored 100 shows that backup 1 was
			// used, not the current save or backup 0.
			AppData.CurrentCoin = 300;
			CrazyTowerDatabaseHelper.Instance.UpdateCoinJewel(0, 0);
			// Fixed creation times make the panel text predictable. No third zip exists, so slot 2
			// reads EmptyDate.
			File.SetCreationTime(Zip(0), new DateTime(2014, 3, 5, 9, 7, 8));
			File.SetCreationTime(Zip(1), new DateTime(2014, 3, 4, 21, 5, 0));
			int exceptions = EngineHost.ExceptionCount;

			Tap(OpenOptions().recovery.button);
			UIRecoveryDataPanel panel = (UIRecoveryDataPanel)UnityEngine.Object.FindObjectOfType(typeof(UIRecoveryDataPanel));
			Assert.Equal("2014/03/05 09:07:08", panel.SaveData0.Text);
			Assert.Equal("2014/03/04 21:05:00", panel.SaveData1.Text);
			Assert.Equal(LanguageLibrary.GetText("EmptyDate"), panel.SaveData2.Text);

			Tap(panel.SaveDataBtn2);
			Assert.True(Popup.IsHidden);
			Tap(panel.SaveDataBtn1);
			// The month and day have no leading zero here ("3", "4"), unlike the panel's dates.
			Assert.Equal(string.Format(LanguageLibrary.GetText("RestoreDataMsg"), "3", "4", "21:05"), Popup.messageLabel.Text);
			Tap(Popup.nextButton.button);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevel == 6, 10));
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevel == 2 && FloorManager.FloorList.Count > 0, 600));
			Assert.Equal(100d, AppData.CurrentCoin);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J36: the Android back key asks whether to quit (once, however often it is pressed); No keeps the game, Yes quits.
		[Fact]
		public void TheBackKeyAsksBeforeQuitting()
		{
			PatchTests.StartAtTheTower();
			int exceptions = EngineHost.ExceptionCount;
			Input.PressKey(KeyCode.Escape);
			EngineHost.RunFrames(2);
			Assert.False(Popup.IsHidden);
			Assert.Equal(LanguageLibrary.GetText("QuitApplicationMsg"), Popup.messageLabel.Text);
			// A second press while the question shows must not open another one; the single No
			// below hides it.
			Input.PressKey(KeyCode.Escape);
			EngineHost.RunFrames(2);

			Tap(Popup.backButton.button);
			Assert.True(Popup.IsHidden);
			Assert.False(Application.Quitting);

			Input.PressKey(KeyCode.Escape);
			EngineHost.RunFrames(2);
			Tap(Popup.nextButton.button);
			Assert.True(Application.Quitting);
			// Reset so a later test does not start with the quit flag set.
			Application.Quitting = false;
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// J34: the local push queue keeps only notifications still to come, soonest first; a pet without a name queues
		// nothing; the daily bonus ones can be taken out.
		[Fact]
		public void ThePushQueueKeepsComingNotificationsInTimeOrder()
		{
			GameData.NewFolder();
			// The queue is static and outlives a test, so it is emptied here and again at the end.
			PushNotification.PushNotificationDataList.Clear();
			DateTime now = DateTime.Now;
			PushNotification.AddToQueue(new PushNotificationData { PushTime = now.AddHours(2), NotificationType = PushNotification.NotificationTypeSelling, FloorName = "Shop" });
			// Already past, so it is dropped.
			PushNotification.AddToQueue(new PushNotificationData { PushTime = now.AddMinutes(-1), NotificationType = PushNotification.NotificationTypeDelivering, FloorName = "Past" });
			PushNotification.AddToQueue(new PushNotificationData { PushTime = now.AddHours(1), NotificationType = PushNotification.NotificationTypeDailyBonus, FloorName = "Bonus" });
			// Bonus (in 1 h) comes before Shop (in 2 h) even though it was added later.
			Assert.Equal(new[] { "Bonus", "Shop" }, PushNotification.PushNotificationDataList.Select(d => d.FloorName));

			PushNotification push = new GameObject("PushNotification").AddComponent<PushNotification>();
			// An empty pet name queues nothing.
			push.PushPetAlertTime("", now.AddHours(3), false);
			push.PushPetBreakTime("Puchi", now.AddMinutes(90));
			push.RemoveDailyBonusNotification();
			// Puchi (in 90 min) goes before Shop (in 2 h), and the bonus entry is gone.
			Assert.Equal(new[] { "Puchi", "Shop" }, PushNotification.PushNotificationDataList.Select(d => d.FloorName));
			Assert.Equal(PushNotification.NotificationTypePetFinishBreak, PushNotification.PushNotificationDataList[0].NotificationType);
			PushNotification.PushNotificationDataList.Clear();
		}
	}
}
