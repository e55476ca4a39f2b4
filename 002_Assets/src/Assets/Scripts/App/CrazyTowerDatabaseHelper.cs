// The game's front end to its save database: application data, options, user and server exchange, reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Sqo;
using Sqo.Transactions;
using GameTables;
using CrazyTowerDatabase;
using MiscellBackup;

public partial class CrazyTowerDatabaseHelper : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at the object being
	/// destroyed, so destroying an older helper does not clear a newer one.
	/// </summary>
	public static CrazyTowerDatabaseHelper Instance;

	public static readonly string ApplicationVersion = "1.0.1";
	public static readonly string DefaultUserName = "Guest";
	/// <summary>
	/// UserGUID, UserName and UserTowerCode mirror the miscell row after SetUserStatics, and are
	/// emptied by DropAllTables and ResetDatabase.
	/// </summary>
	public static string UserGUID = string.Empty;
	public static string UserName = string.Empty;
	public static string UserTowerCode = string.Empty;

	public bool didAvatarRecovery;
	public bool didWorkerRecovery;
	public string BannerPathURL = string.Empty;
	public string BannerLinkURL = string.Empty;

	private UIPopUpMenu popup;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private static int CurrentDimension
	{
		// 0 when no MoveTowerDimension instance exists.
		get { return (MoveTowerDimension.Instance != null) ? MoveTowerDimension.Instance.CurrentDimension : 0; }
	}

	/// <summary>
	/// Stores one object in a transaction of its own, committed at once.
	/// </summary>
	private static void Store(object entity)
	{
		Siaqodb db = DatabaseFactory.GetInstance();
		Transaction tr = db.BeginTransaction();
		db.StoreObject(entity, tr);
		tr.Commit();
	}

	private static void Delete(object entity)
	{
		Siaqodb db = DatabaseFactory.GetInstance();
		Transaction tr = db.BeginTransaction();
		db.Delete(entity, tr);
		tr.Commit();
	}

	/// <summary>
	/// Reads the whole table into a list, so callers can delete or store rows while they iterate
	/// over it.
	/// </summary>
	private static List<T> LoadAll<T>()
	{
		return DatabaseFactory.GetInstance().Cast<T>().ToList();
	}

	#region Application data
	private static MiscellEntity LoadMiscell()
	{
		MiscellEntity miscell;
		try
		{
			// The miscell table holds a single row. A read error drops the table and reads once
			// more; an error on that second read is not caught.
			miscell = MiscellEntityManager.GetEntity();
		}
		catch (Exception)
		{
			// the table cannot be read: drop it and take the PlayerPrefs backup
			DatabaseFactory.GetInstance().DropType<MiscellEntity>();
			miscell = MiscellEntityManager.GetEntity();
		}
		if (miscell == null)
		{
			// no row, or an unreadable table whose backup was refused: the new row goes into a new table
			DatabaseFactory.GetInstance().DropType<MiscellEntity>();
			// Defaults for a new player: music, sound effects and all six notifications on, 1000
			// coins, 5 jewels and every level at 1.
			miscell = new MiscellEntity();
			miscell.config_music = true;
			miscell.config_se = true;
			miscell.config_notification1 = true;
			miscell.config_notification2 = true;
			miscell.config_notification3 = true;
			miscell.config_notification4 = true;
			miscell.config_notification5 = true;
			miscell.config_notification6 = true;
			miscell.coin = 1000;
			miscell.jewel = 5;
			miscell.elv_level = 1;
			miscell.slot_level = 1;
			miscell.weapon_level_damage = 1;
			miscell.weapon_level_poison = 1;
			miscell.weapon_level_sink = 1;
			miscell.weapon_level_slower = 1;
			miscell.energy_level_speed = 1;
			SaveMiscell(miscell);
		}
		return miscell;
	}

	private static void SaveMiscell(MiscellEntity miscell)
	{
		Store(miscell);
		// Every miscell save also goes to MiscellBackupController, the backup the reads above fall
		// back on.
		new MiscellBackupController().SaveMiscell(miscell);
	}

	private static void UpdateMiscell(Action<MiscellEntity> change)
	{
		// Load, change, save: each call reads the row anew, so changes made by earlier calls are
		// kept.
		MiscellEntity miscell = LoadMiscell();
		change(miscell);
		SaveMiscell(miscell);
	}

	public void InitAppData(ref ApplicationData appData)
	{
		MiscellEntity miscell = LoadMiscell();
		// Also makes sure the tutorial and analytic rows exist. appData.PushNotificationOption
		// must hold at least six items for the copy below.
		if (TutorialEntityManager.GetEntity() == null)
		{
			TutorialEntityManager.SaveEntity(new TutorialEntity());
		}
		if (AnalyticEntityManager.GetEntity() == null)
		{
			AnalyticEntityManager.SaveEntity(new AnalyticEntity());
		}

		appData.CurrentCoin = miscell.coin;
		appData.CurrentJewel = miscell.jewel;
		appData.SlotLevel = miscell.slot_level;
		appData.ElvLevel = miscell.elv_level;
		appData.IsBGM = miscell.config_music;
		appData.IsSE = miscell.config_se;
		appData.BattleItemChargeLevel = miscell.energy_level_speed;
		appData.BattleItemCostLevel = miscell.energy_level_speed;
		appData.BattleItemLevel = new int[] { miscell.weapon_level_damage, miscell.weapon_level_poison, miscell.weapon_level_sink, miscell.weapon_level_slower };
		appData.IsReview = miscell.is_reviewed;
		appData.LuckyTime = miscell.is_lucky_time_running ? miscell.lucky_time_duration : 0f;
		// Auto-play tickets are not stored: a run starts with none.
		appData.AutoPlaySlotCount = 0;

		// The order is notification1..6, the same order the ChangePushNotificationOption setters
		// below use for delivery, sale, daily bonus, pet break end or hungry, pet alert and cop
		// warning.
		bool[] options = { miscell.config_notification1, miscell.config_notification2, miscell.config_notification3,
			miscell.config_notification4, miscell.config_notification5, miscell.config_notification6 };
		options.CopyTo(appData.PushNotificationOption, 0);
		PushNotification.IsDeliverNofityEnabled = options[0];
		PushNotification.IsSaleNofityEnabled = options[1];
		PushNotification.IsDailyBonusNotifyEnabled = options[2];
		PushNotification.IsPetHungryNotifyEnabled = options[3];
		PushNotification.IsPetAlertNotifyEnabled = options[4];
		PushNotification.IsCopWarnNotifyEnabled = options[5];

		SetUserStatics(miscell);
	}

	private static void SetUserStatics(MiscellEntity miscell)
	{
		// Nulls become empty strings.
		UserGUID = miscell.user_uid ?? string.Empty;
		UserName = miscell.user_name ?? string.Empty;
		UserTowerCode = miscell.tower_code ?? string.Empty;
	}

	public void UpdateCoinJewel(int jewelId, int value)
	{
		// The stored coin and jewel come from ApplicationDataManager.AppData, not from the
		// arguments. jewelId and value only feed the analytic, which is skipped when jewelId is 0
		// or there is no AnalyticManager.
		ApplicationData appData = ApplicationDataManager.AppData;
		UpdateMiscell(miscell =>
		{
			miscell.coin = (float)appData.CurrentCoin;
			miscell.jewel = appData.CurrentJewel;
		});
		if (jewelId != 0 && AnalyticManager.Instance != null)
		{
			AnalyticManager.Instance.SaveAnalyticEntity(jewelId, value);
		}
	}

	// Each dimension has its own slot and elevator; the first one's levels are also the application data's.
	public void UpdateSlotLevel()
	{
		int level = ApplicationDataManager.AppData.SlotLevel;
		int dim = CurrentDimension;
		// The miscell row gets the level only in the origin dimension, while the current
		// dimension's row always gets it. UpdateElevatorLevel works the same way.
		if (dim == Constants.TowerDimension.OriginDimension)
		{
			UpdateMiscell(miscell => miscell.slot_level = level);
		}
		MultipleDimEntity dimEntity = GetDimension(dim);
		dimEntity.slot_level = level;
		MultipleDimEntityManager.SaveEntity(dimEntity);
	}

	public void UpdateElevatorLevel()
	{
		int level = ApplicationDataManager.AppData.ElvLevel;
		int dim = CurrentDimension;
		if (dim == Constants.TowerDimension.OriginDimension)
		{
			UpdateMiscell(miscell => miscell.elv_level = level);
		}
		MultipleDimEntity dimEntity = GetDimension(dim);
		dimEntity.elv_level = level;
		MultipleDimEntityManager.SaveEntity(dimEntity);
	}

	public void UpgradeWeapons(int type)
	{
		ApplicationData appData = ApplicationDataManager.AppData;
		UpdateMiscell(miscell =>
		{
			// type picks the level to store: 0 the charge level, 2 to 5 BattleItemLevel[0] to [3]
			// (damage, poison, sink, slower). Any other type saves the row unchanged.
			switch (type)
			{
			case 0: miscell.energy_level_speed = appData.BattleItemChargeLevel; break;
			case 2: miscell.weapon_level_damage = appData.BattleItemLevel[0]; break;
			case 3: miscell.weapon_level_poison = appData.BattleItemLevel[1]; break;
			case 4: miscell.weapon_level_sink = appData.BattleItemLevel[2]; break;
			case 5: miscell.weapon_level_slower = appData.BattleItemLevel[3]; break;
			}
		});
	}
	#endregion

	#region Options
	public void TurnOnBGM()
	{
		UpdateMiscell(miscell => miscell.config_music = true);
	}

	public void TurnOffBGM()
	{
		UpdateMiscell(miscell => miscell.config_music = false);
	}

	public void TurnOnSoundEffect()
	{
		UpdateMiscell(miscell => miscell.config_se = true);
	}

	public void TurnOffSoundEffect()
	{
		UpdateMiscell(miscell => miscell.config_se = false);
	}

	public void ChangePushNotificationOptionDeliveryStatus(bool isOn)
	{
		UpdateMiscell(miscell => miscell.config_notification1 = isOn);
	}

	public void ChangePushNotificationOptionSaleStatus(bool isOn)
	{
		UpdateMiscell(miscell => miscell.config_notification2 = isOn);
	}

	public void ChangePushNotificationOptionDailyBonusStatus(bool isOn)
	{
		UpdateMiscell(miscell => miscell.config_notification3 = isOn);
	}

	public void ChangePushNotificationOptionPetBreakEndStatus(bool isOn)
	{
		UpdateMiscell(miscell => miscell.config_notification4 = isOn);
	}

	public void ChangePushNotificationOptionPetAlertStatus(bool isOn)
	{
		UpdateMiscell(miscell => miscell.config_notification5 = isOn);
	}

	public void ChangePushNotificationOptionCopWarnStatus(bool isOn)
	{
		UpdateMiscell(miscell => miscell.config_notification6 = isOn);
	}

	public void ChangeReviewStatus(bool isReviewed)
	{
		UpdateMiscell(miscell => miscell.is_reviewed = isReviewed);
	}
	#endregion

	#region User and server
	public string SelectGUID()
	{
		// Reloads the row so the static UserGUID is current before it is returned.
		SetUserStatics(LoadMiscell());
		return UserGUID;
	}

	public void UpdateUserName(string userName)
	{
		// Saves the name, updates the static and then posts the tower info to the server.
		UpdateMiscell(miscell => miscell.user_name = userName);
		UserName = userName;
		SendTowerInfo();
	}

	public void SendTowerInfo()
	{
		StartCoroutine(SendTowerInfoCoroutine());
	}

	// After a sign-in: when another tower already holds one of the user's SNS ids, the login panel asks whether to take
	// that tower over (AlertSwitchSNS); otherwise the ids go to the server with the tower info. Ends the sign-in's loading.
	public void SynchUserSNSInfo()
	{
		StartCoroutine(SynchUserSNSInfoCoroutine());
	}

	private IEnumerator SynchUserSNSInfoCoroutine()
	{
		MiscellEntity miscell = LoadMiscell();
		// Facebook is tried before Twitter. An empty id, or a missing login panel, skips that
		// network.
		foreach (bool isFacebook in new[] { true, false })
		{
			string id = isFacebook ? miscell.facebook_id : miscell.twitter_id;
			if (string.IsNullOrEmpty(id) || UISNSLoginUIPanelController.Instance == null)
			{
				continue;
			}
			WWWForm form = new WWWForm();
			form.AddField("f", "{\"ctid\":\"" + miscell.user_uid + "\",\"snstype\":\"" + (isFacebook ? "Facebook" : "Twitter") + "\",\"idlist\":[\"" + id + "\"]}");
			WWW request = new WWW(Constants.URLs.sns_friend_request_url, form);
			yield return request;
			// An answer holding a ctid key means another tower has this SNS id: the loading
			// indicator stops, the panel takes over, and the tower info is not sent. A failed
			// request just moves on to the next id.
			if (request.error == null && request.text.Contains("\"ctid\""))
			{
				UILoadingIndicator.Instance.Stop();
				UISNSLoginUIPanelController.Instance.AlertSwitchSNS(isFacebook, id);
				yield break;
			}
		}
		// Waits for the tower info post to finish before the loading indicator is stopped.
		yield return StartCoroutine(SendTowerInfoCoroutine());
		UILoadingIndicator.Instance.Stop();
	}

	// Posts the tower's summary; a new user gets its ctid and tower code in the answer.
	private IEnumerator SendTowerInfoCoroutine()
	{
		MiscellEntity miscell = LoadMiscell();
		WWWForm form = new WWWForm();
		form.AddField("ctid", miscell.user_uid ?? string.Empty);
		form.AddField("name", string.IsNullOrEmpty(miscell.user_name) ? DefaultUserName : miscell.user_name);
		form.AddField("floor", FloorEntityManager.GetEntitiesCount().Count.ToString());
		form.AddField("dimension", SelectMaxDimension().ToString());
		// Coin is sent as a whole number.
		form.AddField("coin", ((long)miscell.coin).ToString());
		form.AddField("jewel", miscell.jewel.ToString());
		form.AddField("fbid", miscell.facebook_id ?? string.Empty);
		form.AddField("twid", miscell.twitter_id ?? string.Empty);
		form.AddField("version", ApplicationVersion);

		WWW request = new WWW(Constants.URLs.tower_info_url, form);
		yield return request;
		// A network error ends the coroutine without changing anything.
		if (request.error != null)
		{
			yield break;
		}

		string ctid = string.Empty;
		string towerCode = string.Empty;
		try
		{
			// Walks every token. A token whose value is "ctid" or "fcode" is taken as a key, and
			// the next token as its value. Any parse error drops the whole answer.
			LitJson.JsonReader reader = new LitJson.JsonReader(request.text);
			while (reader.Read())
			{
				string jsonValue = (reader.Value != null) ? reader.Value.ToString() : string.Empty;
				if (jsonValue.Equals("ctid"))
				{
					reader.Read();
					ctid = reader.Value.ToString();
				}
				else if (jsonValue.Equals("fcode"))
				{
					reader.Read();
					towerCode = reader.Value.ToString();
				}
			}
		}
		catch (Exception)
		{
			yield break;
		}

		// Saves only when the server sent a non-empty ctid or tower code that differs from the
		// stored one. An empty field keeps the stored value.
		if ((!string.IsNullOrEmpty(ctid) && ctid != miscell.user_uid) || (!string.IsNullOrEmpty(towerCode) && towerCode != miscell.tower_code))
		{
			// Reloaded because the request spanned frames, so changes saved to the row in the
			// meantime are kept and not overwritten with the copy read before the request.
			miscell = LoadMiscell();
			if (!string.IsNullOrEmpty(ctid))
			{
				miscell.user_uid = ctid;
			}
			if (!string.IsNullOrEmpty(towerCode))
			{
				miscell.tower_code = towerCode;
			}
			SaveMiscell(miscell);
			SetUserStatics(miscell);
		}
	}
	#endregion

	#region Lucky time
	public void StartLuckyTime()
	{
		UpdateLuckyTime(true);
	}

	public void FinishLuckyTime()
	{
		UpdateLuckyTime(false);
	}

	public void UpdateLuckyTime(bool isRunning)
	{
		float luckyTime = ApplicationDataManager.AppData.LuckyTime;
		UpdateMiscell(miscell =>
		{
			miscell.is_lucky_time_running = isRunning;
			// Starting stores the AppData duration and finishing stores 0, so RestoreLuckyTime
			// then has nothing to resume.
			miscell.lucky_time_duration = isRunning ? luckyTime : 0f;
		});
	}

	public void CheckLuckyTime()
	{
		RestoreLuckyTime();
	}

	public void DisplayLuckyTime()
	{
		RestoreLuckyTime();
	}

	// Lets a lucky time that was running when the game was left go on, from the next frame: the scene's controller and
	// its button (which starts hidden) have started by then.
	private void RestoreLuckyTime()
	{
		MiscellEntity miscell = LoadMiscell();
		if (!miscell.is_lucky_time_running || miscell.lucky_time_duration <= 0f || LuckyTimeController.Instance == null)
		{
			return;
		}
		ApplicationDataManager.AppData.LuckyTime = miscell.lucky_time_duration;
		StartCoroutine(ResumeLuckyTime());
	}

	private IEnumerator ResumeLuckyTime()
	{
		yield return null;
		LuckyTimeController controller = LuckyTimeController.Instance;
		if (controller != null)
		{
			// Unpauses first; Play is called only when the controller is not already playing.
			controller.Pause(false);
			if (!controller.IsPlay)
			{
				controller.Play();
			}
		}
	}
	#endregion

	#region Analytics
	public AnalyticEntity GetAnalyticEntity()
	{
		return AnalyticEntityManager.GetEntity();
	}

	private static void CountUpAnalytic(string fieldName, int count = 1)
	{
		// Adds count to the AnalyticEntity field with exactly this name, found by reflection; the
		// field must be a public int field. Example: CountUpAnalytic("pet_clean1", 3) adds 3 to
		// pet_clean1. With no row yet, a new entity is counted and saved.
		AnalyticEntity entity = AnalyticEntityManager.GetEntity() ?? new AnalyticEntity();
		FieldInfo field = typeof(AnalyticEntity).GetField(fieldName);
		field.SetValue(entity, (int)field.GetValue(entity) + count);
		AnalyticEntityManager.SaveEntity(entity);
	}

	public void PlaySlot()
	{
		CountUpAnalytic("slot_played");
	}

	public void CountUpUnpieToCoin()
	{
		CountUpAnalytic("unpieTocoin");
	}
	#endregion

	#region Quit and errors
	public void CheckQuitApplication()
	{
		// Without a UI the app quits at once. While the quit popup is showing, further calls do
		// nothing, so repeated calls open only one popup.
		if (UIController.Instance == null)
		{
			Application.Quit();
			return;
		}
		if (popup != null && !popup.IsHidden)
		{
			return;
		}
		popup = UIController.Instance.CallPopUp(string.Empty, LanguageLibrary.GetText("QuitApplicationMsg"), string.Empty, this, true, 0);
	}

	private void TapPopUpNextButton()
	{
		popup.Hide(true);
		// A confirmed quit first writes every savable floor, but only in normal mode and only in
		// the user's own tower.
		if (ApplicationDataManager.AppData.IsNormalMode() && !DisplayFriendTower.IsFriendTower)
		{
			UpdateAllTables(FloorManager.CollectSavableFloorList(true), true);
		}
		Application.Quit();
	}

	private void TapPopUpBackButton()
	{
		popup.Call();
	}

	private void TapPopUpCloseButton()
	{
		popup.Call();
	}

	public void DisplayError()
	{
		if (UIController.Instance != null)
		{
			popup = UIController.Instance.CallPopUp(string.Empty, LanguageLibrary.GetText("NetworkErrorMsg"), string.Empty, this, false, 0);
		}
	}
	#endregion

	#region Database instances, reset and drop
	/// <summary>
	/// Drops every entity type of the save on the given instance. It serves both the user's
	/// database and the friend's.
	/// </summary>
	private static void DropAll(Siaqodb db)
	{
		db.DropType<AnalyticEntity>();
		db.DropType<AttackEntity>();
		db.DropType<AutoCleanerEntity>();
		db.DropType<AvatarEntity>();
		db.DropType<BattleInfoEntity>();
		db.DropType<BoughtEggEntity>();
		db.DropType<EventEntity>();
		db.DropType<FloorEntity>();
		db.DropType<JewelBoxEntity>();
		db.DropType<MiscellEntity>();
		db.DropType<MonsterEntity>();
		db.DropType<MonsterFecesEntity>();
		db.DropType<MultipleDimEntity>();
		db.DropType<OpenMonsterEntity>();
		db.DropType<PublicNoticeBoxEntity>();
		db.DropType<PurchasedItemEntity>();
		db.DropType<RaidTowerGlobalEntity>();
		db.DropType<ResidentialFloorEntity>();
		db.DropType<SNSFriendsEntity>();
		db.DropType<StoneInventoryEntity>();
		db.DropType<TutorialEntity>();
		db.DropType<URLSchemeHostEntity>();
	}

	public void DropAllTables()
	{
		// Erases the user's save: drops every type, closes the database, clears the static
		// database objects and the user statics.
		DropAll(DatabaseFactory.GetInstance());
		DatabaseFactory.CloseDatabase();
		ClearDBStaticObject();
		UserGUID = string.Empty;
		UserName = string.Empty;
		UserTowerCode = string.Empty;
	}

	/// <summary>
	/// Closes both databases and clears the user statics without dropping any data.
	/// </summary>
	public static void ResetDatabase()
	{
		DatabaseFactory.CloseDatabase();
		DatabaseFactory.CloseFriendDatabase();
		UserGUID = string.Empty;
		UserName = string.Empty;
		UserTowerCode = string.Empty;
	}

	public static void ResetFriendDatabase()
	{
		// Empties the friend's database, then closes it.
		DropAll(DatabaseFactory.GetFriendInstance());
		DatabaseFactory.CloseFriendDatabase();
	}

	public void SwitchToFriendDatabaseInstance()
	{
		DatabaseFactory.SwitchToFriendDatabase();
	}

	public void SwitchToUserDatabaseInstance()
	{
		DatabaseFactory.SwitchToUserDatabase();
	}

	public int SelectFriendArmLevel()
	{
		MiscellEntity miscell = MiscellEntityManager.GetFriendEntity();
		// 0 when no friend row is loaded.
		return (miscell != null) ? miscell.energy_level_speed : 0;
	}

	public string SelectCurFriendID()
	{
		MiscellEntity miscell = MiscellEntityManager.GetFriendEntity();
		return (miscell != null) ? miscell.user_uid : string.Empty;
	}

	public DisplayFriendTower.FriendDisplayInfo SelectCoinAndJewel()
	{
		MiscellEntity miscell = MiscellEntityManager.GetFriendEntity();
		// Null when no friend row is loaded. A friend without a name is shown as DefaultUserName.
		if (miscell == null)
		{
			return null;
		}
		DisplayFriendTower.FriendDisplayInfo info = new DisplayFriendTower.FriendDisplayInfo();
		info.coinValue = miscell.coin;
		info.jewelValue = miscell.jewel;
		info.friendName = string.IsNullOrEmpty(miscell.user_name) ? DefaultUserName : miscell.user_name;
		return info;
	}
	#endregion
}
