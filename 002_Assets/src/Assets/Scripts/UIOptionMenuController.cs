/*
 * Drives the options menu. Init wires the buttons by method name, and the menu toggles background
 * music and sound effects, asks for confirmation before wiping all saved progress, and opens the
 * data-recovery menu. Each sound toggle flips its flag in ApplicationDataManager.AppData, saves it
 * through CrazyTowerDatabaseHelper and redraws its checkbox sprite as check_on or check_off. Awake
 * must run before Init, because Init places the sound toggles relative to the positions Awake
 * stored. Clearing data takes two steps: DataClear tags the popup with No 0, and only
 * TapPopUpNextButton with that number starts the GameReset coroutine, which ends by loading scene
 * index 3.
 */
using UnityEngine;
using System.Collections;

public class UIOptionMenuController : UISubController 
{
	public UISpriteGroupButton dataClear;
	public UIButton moreGamesButton;
	public UISpriteGroupButton recovery;
	
	public UISpriteGroupButton bgmGroup;
	public UISpriteGroupButton seGroup;
	public AudioClip seButton;
	
	/// <summary>
	/// Original local positions of bgmGroup (index 0) and seGroup (index 1), captured once in
	/// Awake; stays null if either group is unassigned, and then Init skips repositioning.
	/// </summary>
	Vector3[] originPos;
	public SpriteText NotificationLabel;
	/// <summary>
	/// Indexed by EPushType; Init reads entries 0 through eMax - 1, so the array needs at least six
	/// elements.
	/// </summary>
	public UISpriteGroupButton[] pushNotificationOption;
#region Enum	
	/// <summary>
	/// Values serve as indexes into pushNotificationOption and AppData.PushNotificationOption; eMax
	/// is the count, six, not a real option.
	/// </summary>
	enum EPushType
	{
		eFinishDeliver,
		eFinishSale,
		eDailyBonus,
		ePetBreakEnd,
		ePetAlert,
		eNoPatrol,
		eMax,
	};
#endregion	
	protected override void Awake()
	{
		base.Awake();
		if(bgmGroup != null &&
		   seGroup != null
		   )
		{
			originPos = new Vector3[2];
			originPos[0] = bgmGroup.transform.localPosition;
			originPos[1] = seGroup.transform.localPosition;
		}
	}

	public override void Init()
	{
		if(dataClear != null)
		{
			// methodToInvoke holds a method name as a string, so each name set in Init must match
			// a method declared below; renaming either side breaks the link without a compile
			// error.
			dataClear.button.scriptWithMethodToInvoke = this;
			dataClear.button.methodToInvoke = "DataClear";
		}
		if(recovery != null)
		{
			recovery.button.scriptWithMethodToInvoke = this;
			recovery.button.methodToInvoke = "RecoverData";
			recovery.button.Text = LanguageLibrary.GetText("RestoreDataLabel");
		}
		if(moreGamesButton != null)
		{
			moreGamesButton.scriptWithMethodToInvoke = this;
			moreGamesButton.methodToInvoke = "MoreGamesButton";
		}
		ApplicationData AppData = ApplicationDataManager.AppData;
		if(bgmGroup != null)
		{
			bgmGroup.button.scriptWithMethodToInvoke = this;
			bgmGroup.button.methodToInvoke = "BGMButton";
			// The checkbox starts from the stored AppData.IsBGM state, and Init is called after
			// changing spriteId in each branch.
			if(AppData.IsBGM)
			{
				bgmGroup.sprites[0].sprite.spriteId = bgmGroup.sprites[0].sprite.GetSpriteIdByName("check_on");
				bgmGroup.Init();					
			}
			else
			{
				bgmGroup.sprites[0].sprite.spriteId = bgmGroup.sprites[0].sprite.GetSpriteIdByName("check_off");
				bgmGroup.Init();					
			}
		}
		if(seGroup != null)
		{
			seGroup.button.scriptWithMethodToInvoke = this;
			seGroup.button.methodToInvoke = "SEButton";
			if(AppData.IsSE)
			{
				seGroup.sprites[0].sprite.spriteId = seGroup.sprites[0].sprite.GetSpriteIdByName("check_on");
				seGroup.Init();					
			}
			else
			{
				seGroup.sprites[0].sprite.spriteId = seGroup.sprites[0].sprite.GetSpriteIdByName("check_off");
				seGroup.Init();					
			}			
		}
		// The notification label and all six push-notification switches are hidden whenever Init
		// runs; null entries in the array are skipped.
		NotificationLabel.Hide(true);
		for(int i=0; i<(int)EPushType.eMax; i++)
		{
			UISpriteGroupButton OptionSwitch = pushNotificationOption[i];
			if(OptionSwitch != null)
			{
				OptionSwitch.Hide(true);
			}
		}
		
	    
		// 位置調整
		if(originPos != null &&
		   bgmGroup != null &&
		   seGroup != null
		)
		{
			// Offsets are taken from the positions saved in Awake, not the current ones, so
			// calling Init again leaves bgmGroup 0.3 and seGroup 0.4 units below their originals
			// instead of moving them further down.
			bgmGroup.transform.localPosition = new Vector3(originPos[0].x, originPos[0].y - (0.3f), originPos[0].z);
			seGroup.transform.localPosition = new Vector3(originPos[1].x, originPos[1].y - (0.4f), originPos[1].z);
		}
	}
	/// <summary>
	/// Tap handler for bgmGroup: reads the current AppData.IsBGM and switches to the opposite
	/// state, updating the sprite, the flag, playback and the stored setting in that order.
	/// </summary>
	private void BGMButton()
	{
		ApplicationData AppData = ApplicationDataManager.AppData;
		
		if(AppData.IsBGM)
		{
			bgmGroup.sprites[0].sprite.spriteId = bgmGroup.sprites[0].sprite.GetSpriteIdByName("check_off");
			bgmGroup.Init();
			
			AppData.IsBGM = false;
			// Turning music off stops every BGM track at once; turning it on starts the main BGM
			// track again.
			BriterenSoundManager.stopAllBgm(0.0f);
			CrazyTowerDatabaseHelper.Instance.TurnOffBGM();
		}
		else
		{
			bgmGroup.sprites[0].sprite.spriteId = bgmGroup.sprites[0].sprite.GetSpriteIdByName("check_on");
			bgmGroup.Init();
			
			AppData.IsBGM = true;
	        ApplicationDataManager.PlayBGM(ETrack.eMainBGM);
			CrazyTowerDatabaseHelper.Instance.TurnOnBGM();
		}
	}
	/// <summary>
	/// Tap handler for seGroup, built like BGMButton; only the turn-on branch plays seButton, so
	/// switching effects off makes no click sound.
	/// </summary>
	private void SEButton()
	{
		ApplicationData AppData = ApplicationDataManager.AppData;
		
		if(AppData.IsSE)
		{
			seGroup.sprites[0].sprite.spriteId = seGroup.sprites[0].sprite.GetSpriteIdByName("check_off");
			seGroup.Init();					

			AppData.IsSE = false;
			CrazyTowerDatabaseHelper.Instance.TurnOffSoundEffect();
		}
		else
		{
			seGroup.sprites[0].sprite.spriteId = seGroup.sprites[0].sprite.GetSpriteIdByName("check_on");
			seGroup.Init();					

			AppData.IsSE = true;
			BriterenSoundManager.playSe(seButton, 1.0f, 1.0f, false, 1);
			CrazyTowerDatabaseHelper.Instance.TurnOnSoundEffect();
		}
	}
	/// <summary>
	/// Shows the data-clear confirmation; returns without effect when no popup is assigned.
	/// </summary>
	protected void DataClear()
	{
		if(popup == null) return;
		
		string text = LanguageLibrary.GetText("DataClearText");
		
		popup.Setup(string.Empty, text, string.Empty, this, true, 0, false);
		popup.Hide(false);
		// No 0 tags this popup as the data-clear confirmation that TapPopUpNextButton checks
		// before resetting.
		popup.No = 0;

		BriterenSoundManager.playSe(seButton, 1.0f, 1.0f, false, 1);
	}
	/// <summary>
	/// Confirm handler: music is stopped and the menu closed for any popup, but the reset starts
	/// only when popup.No is 0.
	/// </summary>
	protected override void TapPopUpNextButton()
	{
		BriterenSoundManager.stopAllBgm(0.0f);
		popup.Hide(true);
		
		EndMenu(-1);
		if(popup.No == 0)
		{
			StartCoroutine(GameReset());
		}
	}
	
	protected override void TapPopUpBackButton()
	{
		popup.Hide(true);
	}
	/// <summary>
	/// Wipes saved progress in this order: backups, database tables, then AppData rebuilt from the
	/// emptied database, then in-memory game state. It then waits until panel stops transitioning
	/// before loading scene index 3.
	/// </summary>
	private IEnumerator GameReset()
	{
		// 全段階データ削除
		SaveFileManager.Instance.RemoveBackupData();
	
		CrazyTowerDatabaseHelper.Instance.DropAllTables();
		// AppData is passed by ref so InitAppData can replace the shared instance held by
		// ApplicationDataManager.
		CrazyTowerDatabaseHelper.Instance.InitAppData(ref ApplicationDataManager.AppData);

		// 宝石修行場初期化
		MoveTowerDimension.Instance.MaxDimension = 0;
		MoveTowerDimension.Instance.CurrentDimension = 0;
		
		// 雲初期化
		FloorManager.Instance.HideCloudLayer();
		
		// 静的オブジェクトを削除
		RemoveStaticObjects();
		
		// Bargainに関するデータも消す
		BriterenAccountManager.Instance.ClearBargainJewelFlag();

		// Yields one frame at a time, so the scene load happens only once panel is no longer
		// transitioning.
		while(panel.IsTransitioning)
		{
			yield return null;
		}
		Application.LoadLevel(3);
	}
	/// <summary>
	/// Static lists survive a Unity scene load, so floors and avatars are cleared here to keep the
	/// reloaded scene from seeing the old game's objects.
	/// </summary>
	private void RemoveStaticObjects()
	{
		FloorManager.FloorList.Clear();
		FloorManager.FloorDataList.Clear();
		AvatarManager.AvatarList.Clear();
		AvatarManager.AvatarDataList.Clear();
	}
	/// <summary>
	/// Opens the menu named RecoveryDataPanel and plays the button sound.
	/// </summary>
	private void RecoverData()
	{
		UIController.Instance.CallMenu("RecoveryDataPanel", 0, true, false, true, null);
		BriterenSoundManager.playSe(seButton, 1.0f, 1.0f, false, 1);
	}
	
	private void MoreGamesButton()
	{
		CrazyTower.OpenURL_MoreGames();
	}
	
	#region PushNotificationOption
	/// <summary>
	/// Each Switch method takes the new value as the negation of the current PushNotification flag
	/// and writes it to both the database and AppData before flipping that flag, so all three
	/// agree. SwitchSprite then redraws from AppData.
	/// </summary>
	private void SwitchDeliver()
	{
		CrazyTowerDatabaseHelper.Instance.ChangePushNotificationOptionDeliveryStatus(!PushNotification.IsDeliverNofityEnabled);
		ApplicationDataManager.AppData.PushNotificationOption[(int)EPushType.eFinishDeliver] = !PushNotification.IsDeliverNofityEnabled;
		PushNotification.IsDeliverNofityEnabled = !PushNotification.IsDeliverNofityEnabled;
		SwitchSprite((int)EPushType.eFinishDeliver);
	}
	private void SwitchSale()
	{
		CrazyTowerDatabaseHelper.Instance.ChangePushNotificationOptionSaleStatus(!PushNotification.IsSaleNofityEnabled);
		ApplicationDataManager.AppData.PushNotificationOption[(int)EPushType.eFinishSale] = !PushNotification.IsSaleNofityEnabled;
		PushNotification.IsSaleNofityEnabled = !PushNotification.IsSaleNofityEnabled;
		SwitchSprite((int)EPushType.eFinishSale);
	}
	private void SwitchDailyBonus()
	{
		CrazyTowerDatabaseHelper.Instance.ChangePushNotificationOptionDailyBonusStatus(!PushNotification.IsDailyBonusNotifyEnabled);
		ApplicationDataManager.AppData.PushNotificationOption[(int)EPushType.eDailyBonus] = !PushNotification.IsDailyBonusNotifyEnabled;
		PushNotification.IsDailyBonusNotifyEnabled = !PushNotification.IsDailyBonusNotifyEnabled;
		SwitchSprite((int)EPushType.eDailyBonus);
	}
	private void SwitchPetBreakEnd()
	{
		CrazyTowerDatabaseHelper.Instance.ChangePushNotificationOptionPetBreakEndStatus(!PushNotification.IsPetHungryNotifyEnabled);
		ApplicationDataManager.AppData.PushNotificationOption[(int)EPushType.ePetBreakEnd] = !PushNotification.IsPetHungryNotifyEnabled;
		PushNotification.IsPetHungryNotifyEnabled = !PushNotification.IsPetHungryNotifyEnabled;
		SwitchSprite((int)EPushType.ePetBreakEnd);
	}
	private void SwitchPetAlert()
	{
		CrazyTowerDatabaseHelper.Instance.ChangePushNotificationOptionPetAlertStatus(!PushNotification.IsPetAlertNotifyEnabled);
		ApplicationDataManager.AppData.PushNotificationOption[(int)EPushType.ePetAlert] = !PushNotification.IsPetAlertNotifyEnabled;
		PushNotification.IsPetAlertNotifyEnabled = !PushNotification.IsPetAlertNotifyEnabled;
		SwitchSprite((int)EPushType.ePetAlert);
	}
	/// <summary>
	/// Toggles the eNoPatrol slot using the cop-warning flag and its database call.
	/// </summary>
	private void SwitchCopWaning()
	{
		CrazyTowerDatabaseHelper.Instance.ChangePushNotificationOptionCopWarnStatus(!PushNotification.IsCopWarnNotifyEnabled);
		ApplicationDataManager.AppData.PushNotificationOption[(int)EPushType.eNoPatrol] = !PushNotification.IsCopWarnNotifyEnabled;
		PushNotification.IsCopWarnNotifyEnabled = !PushNotification.IsCopWarnNotifyEnabled;
		SwitchSprite((int)EPushType.eNoPatrol);
	}
	#endregion PushNotificationOption
	/// <summary>
	/// Redraws one push-notification checkbox from the value stored in
	/// AppData.PushNotificationOption at the given EPushType index; for example, index 2
	/// (eDailyBonus) set to true shows check_on.
	/// </summary>
	private void SwitchSprite(int index)
	{
		bool flag	   = ApplicationDataManager.AppData.PushNotificationOption[index];
		tk2dSprite spr = pushNotificationOption[index].sprites[0].sprite;
		if(flag)
		{
			spr.spriteId = spr.GetSpriteIdByName("check_on");
		}
		else
		{
			spr.spriteId = spr.GetSpriteIdByName("check_off");
		}
		pushNotificationOption[index].Init();
	}
}
