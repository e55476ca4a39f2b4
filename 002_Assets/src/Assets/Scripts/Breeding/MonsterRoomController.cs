/*
 * Runs one underground monster room floor. A tap on the floor button first passes checks for
 * asset-bundle loading, tutorials and feeding mode, then does one of four things: sells a locked
 * room for jewels, hatches an egg, enters feeding mode, or opens the monster menu. Droppings sit
 * in fixed slots mirrored by mFecesPointObject. Each one is written to the database when it spawns
 * and handed to the auto cleaner that Start creates. On pause, quit or end of feeding, the slot
 * indices of collidable droppings go to DeleteMonsterFeces. Rest timers, alert icons and the
 * floor's to-do entry (keyed by the negative floor number) change together, and popup replies come
 * back through the TapPopUp handlers keyed by popup number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameTables;

public class MonsterRoomController : FloorController
{
	/// <summary>
	/// Popup numbers passed to CallPopUp and read back from mPopup.No; TapPopUpNextButton switches
	/// on these together with Constants.PatchPopupState values.
	/// </summary>
	private enum EPopup
	{
		eOpenRoom,
		eJewel,
		eCoin,
		eHatching,
		eEvolution,
		eBreedingLock,
	};

	public tk2dSprite signboard = null;
	public tk2dSprite priceIcon = null;
	public SpriteText priceLabel = null;
	public SpriteText priceValue = null;
	public Transform  toilet = null;
	public Transform[] fecesPoint = null;
	/// <summary>
	/// One entry per fecesPoint transform, at the same index; null means the slot is free for a new
	/// dropping.
	/// </summary>
	private MonsterFeces[] mFecesPointObject = null;

	public AudioClip drain = null;

	private MonsterController mMonsterCtrl = null;
	private string petName = string.Empty;

	private DateTime hungryTime;
	private DateTime maxUnpieTime;

	private AutoCleanerController mAutoCleaner = null;
	/// <summary>
	/// Id of the last drain sound, -1 until one plays; Cleaning uses it so a new drain sound does
	/// not start while the previous one is playing.
	/// </summary>
	private int mSoundId = -1;
	public UITensionGauge mTensionGauge = null;

	/// <summary>
	/// Set by StartFeedingMode and cleared by EndFeedingMode; EndRestTime reads it to hold back the
	/// help icon while feeding.
	/// </summary>
	private bool isFeedingMode = false;

	public MonsterFeces[] FecesPointObject { get { return mFecesPointObject; } }
	/// <summary>
	/// Reads 0 and ignores writes while no cleaner exists, which is the case before Start runs or
	/// when the prefab fails to load.
	/// </summary>
	public int AutoCleaningCount
	{
		get
		{
			if(mAutoCleaner != null)
				return mAutoCleaner.CleaningCount;

			return 0;
		}
		set
		{
			if(mAutoCleaner != null)
				mAutoCleaner.CleaningCount = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		// Allocated in Awake so the slot array exists before Start calls ReplaceFeces to fill it.
		if(mFecesPointObject == null && fecesPoint != null)
			mFecesPointObject = new MonsterFeces[fecesPoint.Length];
	}

	private void Start()
	{
		// The cleaner prefab is loaded from Resources and parented under this room, and its
		// remaining charge count comes from the database for this floor.
		GameObject obj = Instantiate(Resources.Load("BreedingRes/AutoCleaner")) as GameObject;
		if(obj != null)
		{
			obj.transform.parent = myTransform;
			obj.transform.localPosition = new Vector3(0.8f,0.1f,-1.0f);

			mAutoCleaner = obj.GetComponent<AutoCleanerController>();
			if(mAutoCleaner != null)
			{
				mAutoCleaner.toilet = toilet;
				mAutoCleaner.floorSeq = mFloor;
				mAutoCleaner.CleaningCount = CrazyTowerDatabaseHelper.Instance.SelectAutoCleanerCount(mFloor);
			}
		}

		// Droppings are restored from the database only in the player's own tower.
		if(!DisplayFriendTower.IsFriendTower)
		{
			ReplaceFeces();
		}
	}

	// Update is called once per frame
	private void Update()
	{
		// Nothing happens until InitSetting has set isSetup, and the floor button is never driven
		// in a friend tower.
		if(!isSetup)
			return;

		if(isFriendTower)
			return;

		UpdateFloorButton();
	}

	private void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			// Before suspending, the points from cleaning that the cleaner had in progress are
			// credited as tension, and collidable droppings are dropped from the stored list.
			// Resuming does nothing here.
			if(mMonsterCtrl != null && mAutoCleaner != null)
			{
				int cleaning = mAutoCleaner.SuspendCleaning();
				mMonsterCtrl.AddTensionPoint(cleaning);

				int[] removeIdList = GetMonsterFecesList();
				CrazyTowerDatabaseHelper.Instance.DeleteMonsterFeces(mFloor, removeIdList);
			}
		}
		else
		{
		}
	}

	private void OnApplicationQuit()
	{
		int[] removeIdList = GetMonsterFecesList();
		CrazyTowerDatabaseHelper.Instance.DeleteMonsterFeces(mFloor, removeIdList);
	}
	
	public override void TapFloorButton()
	{
		if(MonsterManager.Instance.IsAssetBundleLoading)
			return;

		if(mFloorData == null)
			return;

		if(UIController.Instance == null)
			return;

		// When a hatched monster's model is not loaded, this tap only reloads it, so the player
		// has to tap again to reach the room.
		if(mMonsterCtrl != null && mMonsterCtrl.IsEgg == false && mMonsterCtrl.IsModelLoad == false)
		{
			mMonsterCtrl.ReloadModel(true);
			return;
		}

		//コミュニティタワー閲覧中にButtonを触ることが出来ていたので、ズームを行うインプットの値をリセットにかける
		if(InputManipulation.Instance !=null)InputManipulation.Instance.stopCameraAndResetVariable();

		// Breeding stays locked until its start tutorial is finished or is the help currently
		// shown.
		if(!TutorialManager.IsFinish("t_BreedingStart")
		   && !TutorialManager.Instance.IsCurrentHelp("t_BreedingStart"))
		{
			mPopup = UIController.Instance.CallPopUp("LockBreeding", this, false, (int)EPopup.eBreedingLock, true);
			return;
		}

		// Hidden before the lock and feeding checks, so the early returns below also leave it
		// hidden. UpdateFloorButton shows it again on a later frame unless feeding mode is active.
		mFloorButton.Hide(true);

		// FloorNo is 1-based. Floor 1 gives index 0, the only room allowed while IsLockBreeding
		// holds.
		int index = (mFloorData.FloorNo - 1);

		if(TutorialManager.IsLockBreeding() &&  index != 0 )
		{
			mPopup = UIController.Instance.CallPopUp("LockBreeding2", this, false, (int)EPopup.eBreedingLock, true);
			return;
		}

		if(ApplicationDataManager.AppData.IsFeedingMode())
			return;

		// Without a finished or cached monster bundle, a confirm popup is shown first; confirming
		// runs LoadAssetBundle, which calls FloorProcess on success.
		if(MonsterManager.Instance.IsAssetBundleComplete == false && MonsterManager.Instance.ChashCheck() == false)
		{
			CallPopUpMenu(Constants.PatchPopupState.PPS_PATCH_CONFIRM);
		}
		else
		{
			FloorProcess();
		}
	}

	/// <summary>
	/// Dereferences mFloorData at once, so callers must have run InitSetting with a floor that has
	/// data.
	/// </summary>
	public void FloorProcess()
	{
		int index = (mFloorData.FloorNo - 1);

		// A floor still in the building state is a locked room that can be bought.
		if(mFloorData.IsBuilding())
		{
			//Jewel
			int openPrice = GameParameter.MonsterRoomOpenPrice(index);

			//jewel
			if(ApplicationDataManager.AppData.IsSubJewel(openPrice))
			{
				PopUpData data = PopUpLibrary.GetData("OpenMonsterRoom");
				if(data != null)
				{
					string globalText = LanguageLibrary.GetText(data.Title);
					string message = string.Format(LanguageLibrary.GetText(data.Text), openPrice);
					mPopup = UIController.Instance.CallPopUp(globalText, message, data.Icon, this, true, (int)EPopup.eOpenRoom, true, false);
				}
			}
			else
			{
				mPopup = UIController.InsufficientJewel(1, this);
				mPopup.Hide(false);
			}
		}
		else if(mMonsterCtrl != null)
		{
			// Hatching clears the to-do entry that SettingMonster added for the egg.
			if(mMonsterCtrl.IsEgg)
			{
				if(mFloorData != null)
				{
					FloorManager.Instance.RemoveToDoList(-(mFloorData.FloorNo));
				}

				TutorialManager.Finish("t_BreedingHatching");

				mMonsterCtrl.Evolution();
			}
			else if(mMonsterCtrl.IsProduction() == false)
			{
				SettingAlertIcon(string.Empty);

				UIController.Instance.FeedingMode(mFloor, myTransform, mMonsterCtrl);

				if (mMonsterCtrl.IsReservedSkill())
				{
					StartCoroutine(mMonsterCtrl.SkillSelect());
				}
			}
		}
		else
		{
			UIController.Instance.CallMenu("MonsterMenuPanel", mFloor, true, false, true, null);
		}
	}

	public override void InitSetting(int floor)
	{
		mFloor = floor;

		if(mFloorButton != null)
		{
			// Binding is by method name string, so renaming TapFloorButton silently breaks the
			// button.
			mFloorButton.scriptWithMethodToInvoke = this;
			mFloorButton.methodToInvoke = "TapFloorButton";
		}

		mFloorData = FloorManager.GetFloorData(mFloor);
		if(mFloorData != null)
		{
			gameObject.name = "MonsterRoom" + mFloorData.FloorNo;

			if(floorSptiteText != null)
				floorSptiteText.Text = "B" + mFloorData.FloorNo;

			// The price signboard is shown only for a locked room in the player's own tower.
			bool hidden = true;

			//Buildingの時
			if(mFloorData.IsBuilding() && isFriendTower == false)
			{
				hidden = false;
			}

			SettingSingboard(hidden);
		}

		if(floorName != null)
		{
			floorName.Text = string.Empty;
		}

		SettingAlertIcon(string.Empty);

		SettingSignboardHanging(string.Empty);

		if(mTensionGauge != null)
		{
			mTensionGauge.SettingIcon(string.Empty);
			//set empty 
			mTensionGauge.SettingGauge(0, 300);
		}

		isSetup = true;

	}

	/// <summary>
	/// Destroys spawned dropping objects and returns the cleaner, labels, rest timer, alert icon,
	/// to-do entry and tension gauge to their empty state.
	/// </summary>
	public void Reset()
	{
		foreach(MonsterFeces obj in mFecesPointObject)
		{
			if(obj != null)
			{
				Destroy(obj.gameObject);
			}
		}

		if(mAutoCleaner != null)
			mAutoCleaner.Reset();

		if(floorName != null)
		{
			floorName.Text = string.Empty;
		}

		SettingSignboardHanging(string.Empty);

		uiElapsedTime.Reset();
		SettingAlertIcon(string.Empty);

		if(mFloorData != null)
			FloorManager.Instance.RemoveToDoList(-(mFloorData.FloorNo));

		if(mTensionGauge != null)
		{
			mTensionGauge.SettingIcon(string.Empty);
			//set empty 
			mTensionGauge.SettingGauge(0, 300);
		}
	}

	public override void SetupFriendTower()
	{
		ZDLogger.DebugLog("MonsterRoom SetupFriendTower", ZDLogger.ELog.eNormal);

		isFriendTower = true;
		
		if(mFloorButton != null)
			mFloorButton.Hide(true);

		SettingSingboard(true); 
	}

	/// <summary>
	/// Stores the controller and sets up the room UI for it. A hatched monster gets a name label,
	/// and isDegen also clears the rest sign and timer. An egg gets the egg icon and a to-do entry.
	/// A null controller only logs.
	/// </summary>
	public void SettingMonster(MonsterController ctrl, bool isDegen = false)
	{
		if(ctrl != null)
		{
			mMonsterCtrl = ctrl;

			if(mMonsterCtrl.IsEgg == false)
			{
				if(floorName != null)
				{
					//name
					floorName.Text = string.Format("Lv.{0:D} {1:S}", mMonsterCtrl.Level, mMonsterCtrl.MonsterName);
					floorName.Hide(false);

					if(isDegen)
					{
						SettingSignboardHanging(string.Empty);
						uiElapsedTime.Reset();
					}
				}
			}
			else
			{
				SettingAlertIcon("brEggIcon");

				if(mFloorData != null)
				{
					FloorManager.Instance.AddToDoList(-(mFloorData.FloorNo));
				}
			}
		}
		else
		{
			ZDLogger.DebugLog("Missing Monster: " + mFloor, ZDLogger.ELog.eError);
		}
	}

	/// <summary>
	/// With isRestore true, only the room's local state changes: it switches to normal and the
	/// signboard hides. The charge, room count and database unlock run only for a player purchase.
	/// </summary>
	public void OpenRoom(bool isRestore = false)
	{
		if(mFloorData.IsBuilding())
		{
			// The single-pass do/while lets the restore case break past the purchase steps and
			// still reach the state change below it.
			do
			{
				if(isRestore != false)
					break;

				int index = (mFloorData.FloorNo - 1);
				int openPrice = GameParameter.MonsterRoomOpenPrice(index);
				// A price of 0 costs nothing, but the room is still counted and unlocked.
				if(openPrice > 0)
					ApplicationDataManager.AppData.AddJewel(-(openPrice),
					                                        100,
					                                        true,
					                                        true);
				CrazyTowerDatabaseHelper.Instance.CountUpPetroomNumber();

				//Crimeindicator 更新可
				CopWarningLevel.Instance.isIndicatorUpdatable = true;

				// DB
				CrazyTowerDatabaseHelper.Instance.UnlockMonsterRoom(mFloorData.FloorNo);

				//SE
				FloorManager.Instance.PlayOpenFloorSE();

			}
			while(false);

			mFloorData.Normal();


			SettingSingboard(true);
		}
	}

	public void UpdateTension(string icon_name, int index, int value, int max)
	{
		if(mTensionGauge != null)
		{
			mTensionGauge.SettingIcon(icon_name);
			//gauge value
			mTensionGauge.SettingGauge(index, value, max);
		}
	}

	/// <summary>
	/// Ends any rest period first, so the to-do entry and help icon it sets are then cleared before
	/// feeding mode opens.
	/// </summary>
	public void StartLiving()
	{
		EndRestTime();

		mFloorButton.Hide(true);
		SettingAlertIcon(string.Empty);

		UIController.Instance.FeedingMode(mFloor, myTransform, mMonsterCtrl);
	}

	public void StartFeedingMode()
	{
		if(mFloorButton != null)
			mFloorButton.Hide(true);
		SettingAlertIcon(string.Empty);
		isFeedingMode = true;
	}

	/// <summary>
	/// Shows the help icon again if the monster still wants food, then drops collidable droppings
	/// from the stored list.
	/// </summary>
	public void EndFeedingMode()
	{
		//ごはん枠忘れて '？'

		if(mMonsterCtrl != null && mMonsterCtrl.IsFeeding() && !DisplayFriendTower.IsFriendTower)
		{
			SettingAlertIcon("brHelpIcon");
		}

		int[] removeIdList = GetMonsterFecesList();
		CrazyTowerDatabaseHelper.Instance.DeleteMonsterFeces(mFloor, removeIdList);

		isFeedingMode = false;
	}

	public override void TapPopUpNextButton()
	{
		//positiveボタンに対して
		switch(mPopup.No)
		{
		case ((int)EPopup.eOpenRoom):
		{
			mPopup.Hide(true);
			OpenRoom(false);
			break;
		}
		case ((int)EPopup.eJewel):
		{
			mPopup.Hide(true);
			
			UIController.Instance.CallMenu("JewelMenuPanel", 0, true, false, true, null);
			
			break;
		}
		case ((int)EPopup.eCoin):
		{
			mPopup.Hide(true);

			UIController.Instance.CallMenu("TradeMenuPanel", 0, true, false, true, null);
			break;
		}
		// Only the buttons are hidden here. The popup stays visible while loading, and
		// LoadAssetBundle hides it afterwards.
		case ((int)Constants.PatchPopupState.PPS_PATCH_CONFIRM):
		{
			//ボタンの二重押し対策
			mPopup.HideButton(true);

			//ここでMonsterassetの読み込みを行う
			StartCoroutine("LoadAssetBundle");
			break;

		}
		default:
		{
			mPopup.Hide(true);
			break;
		}
		}
	}
	
	
	public override void TapPopUpBackButton()
	{
		if(mPopup != null)
		{
			// Patch popups close and release the reference. Any other popup is handed to
			// mPopup.Call().
			switch(mPopup.No)
			{
			case ((int)Constants.PatchPopupState.PPS_PATCH_CONFIRM):
			{
				mPopup.Hide(true);
				mPopup = null;
				break;
			}
			case ((int)Constants.PatchPopupState.PPS_PATCH_ERROR):
			{
				mPopup.Hide(true);
				mPopup = null;
				break;
			}
			default:
			{
				mPopup.Call();
				break;
			}
			}
		}
		
	}
	
	public override void TapPopUpCloseButton()
	{

		TapPopUpBackButton();
	}

	/// <summary>
	/// Runs every frame from Update. During feeding mode the button is left exactly as it is.
	/// </summary>
	protected override void UpdateFloorButton()
	{
		if(mFloorButton != null)
		{
			if (myAppData.IsFeedingMode())
			{
				return;
			}

			if (myAppData.IsBattleMode())
			{
				mFloorButton.Hide(true);
			}
			else if (myAppData.IsBattleMode())
			{
				mFloorButton.Hide(true);
			}
			else
			{
				mFloorButton.Hide(false);
			}

			// The button takes input only after the business tutorial, while the room is on screen
			// and no menu is open.
			if(TutorialManager.IsFinishBusinessTutorial())
			{
				if (cullingPoint.IsVisible() && !UIController.IsOpenMenu)
					mFloorButton.controlIsEnabled = true;
				else
					mFloorButton.controlIsEnabled = false;
			}
			else
			{
				mFloorButton.controlIsEnabled = false;
			}
		}
	}

	/// <summary>
	/// When the time is reached, the timer calls ElapsedTimeOut on this object by name. Until then
	/// the room shows the rest label and has no alert or to-do entry. Nothing changes if
	/// uiElapsedTime is null.
	/// </summary>
	public void SettingRestTime(DateTime time)
	{
		if(uiElapsedTime != null)
		{
			ZDLogger.DebugLog("SettingRestTime " + time.ToString(), ZDLogger.ELog.eNormal);

			uiElapsedTime.SetEndTime(time, this, "ElapsedTimeOut", 0);

			//信号表示切り替え
			SettingSignboardHanging(LanguageLibrary.GetText("RestLabel"));
			SettingAlertIcon(string.Empty);
			if(mFloorData != null)
				FloorManager.Instance.RemoveToDoList(-(mFloorData.FloorNo));
		}
	}

	public IEnumerator ElapsedTimeOut(int index)
	{
		EndRestTime();

		yield return null;
	}

	/// <summary>
	/// Undoes SettingRestTime. The help icon appears unless feeding is in progress or a friend
	/// tower is shown, and the to-do entry comes back.
	/// </summary>
	public void EndRestTime()
	{
		SettingSignboardHanging(string.Empty);
		uiElapsedTime.Reset();

		if(isFeedingMode == false && DisplayFriendTower.IsFriendTower == false)
		{
			SettingAlertIcon("brHelpIcon");
		}

		if(mFloorData != null)
			FloorManager.Instance.AddToDoList(-(mFloorData.FloorNo));
	}

	private void SettingSingboard(bool isHidden)
	{
		if(signboard != null)
			signboard.Hide(isHidden);
		if(priceIcon != null)
			priceIcon.Hide(isHidden);
		if(priceLabel != null)
		{
			priceLabel.Text = LanguageLibrary.GetText("MonsterRoomLockLabel");
			priceLabel.Hide(isHidden);
		}

		if(priceValue != null)
		{
			// The price comes from the zero-based room index, the same one FloorProcess and
			// OpenRoom use, so the sign matches what is charged.
			int index = (mFloorData.FloorNo - 1);
			priceValue.Text = GameParameter.MonsterRoomOpenPrice(index).ToString();
			priceValue.Hide(isHidden);
		}
	}

	//++++++++++++++++ Feces +++++++++++++++++

	public void PlacementFeces(int color_type)
	{
		if(DisplayFriendTower.IsFriendTower)
			return;

		int point = -1;
		ArrayList candidate = new ArrayList();
		int count = fecesPoint.Length;
		for(int i = 0; i < count; ++i)
		{
			if(mFecesPointObject[i] == null)
			{
				candidate.Add(i);
			}
		}

		count = candidate.Count;
		if(count > 0)
		{
			//一つランダムに当てる
			point = UnityEngine.Random.Range(0, count);
			point = (int)candidate[point];

			//リスト破棄
			candidate.Clear();
		}

		if(point >= 0)
		{
			GameObject obj = MonsterManager.CreateFeces(point, myTransform, fecesPoint[point].localPosition);
			if(obj != null)
			{
				int used = 0;
				MonsterFeces feces = obj.GetComponent<MonsterFeces>();
				if(feces != null)
				{
					used = feces.Init(point, -1, color_type, this, System.DateTime.Now);
					mFecesPointObject[point] = feces;

					if(mAutoCleaner != null)
					{
						mAutoCleaner.SetTarget(feces);	//フンスポーン完了
					}
					else
					{
						ZDLogger.DebugLog("Error Missing AutoCleaner!", ZDLogger.ELog.eError);
					}
				}

				CrazyTowerDatabaseHelper.Instance.InsertMonsterFeces(mFloor, point, used, color_type);
			}
		}
	}

	/// <summary>
	/// Rebuilds droppings from stored rows at their saved slot, type, color and birth time, without
	/// writing them again.
	/// </summary>
	private void ReplaceFeces()
	{
		List<MonsterFecesEntity> list = CrazyTowerDatabaseHelper.Instance.SelectMonsterFeces(mFloor, false);
		int count = list.Count;

		ZDLogger.DebugLog("ReplaceFeces Count: " + count, ZDLogger.ELog.eNormal);
		for(int i = 0; i < count; ++i)
		{
			MonsterFecesEntity ent = list[i];
			int point = ent.index;
			GameObject obj = MonsterManager.CreateFeces(point, myTransform, fecesPoint[point].localPosition);
			if(obj != null)
			{
				MonsterFeces feces = obj.GetComponent<MonsterFeces>();
				if(feces != null)
				{
					feces.Init(point, ent.type, ent.color, this, ent.birth_date);
					mFecesPointObject[point] = feces;

					if(mAutoCleaner != null)
					{
						mAutoCleaner.SetTarget(feces);	//フンスポーン完了
					}
					else
					{
						ZDLogger.DebugLog("Error Missing AutoCleaner!", ZDLogger.ELog.eError);
					}
				}
			}
		}
	}

	public int CountFeces()
	{
		int count = 0;
		foreach(MonsterFeces obj in mFecesPointObject)
		{
			if(obj != null)
			{
				count++;
			}
		}

		return count; 
	}

	/// <summary>
	/// Adds up CalcDirtyPoint(excess) over every occupied slot; an empty room scores 0.
	/// </summary>
	public int DirtyPoint(int excess)
	{
		int dirty = 0;
		foreach(MonsterFeces obj in mFecesPointObject)
		{
			if(obj != null)
			{
				dirty += obj.CalcDirtyPoint(excess);
			}
		}

		return dirty;
	}

	/// <summary>
	/// Credits the cleaning points as tension. Type 0 pays 100 coins, and any other type plays the
	/// drain sound instead.
	/// </summary>
	public void Cleaning(int place, int type, int point)
	{
		if(mMonsterCtrl != null)
		{
			mMonsterCtrl.AddTensionPoint(point);
		}

		if(type == 0)
		{
			ApplicationDataManager.AppData.AddCoin(100.0, true, true);
		}
		else
		{
			if(!BriterenSoundManager.IsPlaySe(mSoundId))
			{
				mSoundId = BriterenSoundManager.playSe(drain, 1.0f, 1.0f, false, 1);
			}
		}

		int left = CountFeces();
		// When at most one slot is still occupied, two sparkles appear, one moved left and one
		// right by 0.1–0.5, both raised by 0.1–0.2, and an idle monster plays its pleasure
		// animation.
		if(left <= 1)
		{
			//use 2 kirakira
			GameObject kirakira = EffectSpawner.Create("kirakira", gameObject);
			if(kirakira != null)
			{
				Vector3 pos = kirakira.transform.localPosition;
				kirakira.transform.localPosition = new Vector3(pos.x - UnityEngine.Random.Range(0.1f, 0.5f),
				                                               pos.y + UnityEngine.Random.Range(0.1f, 0.2f),
				                                               pos.z);
				StartCoroutine(ParticleTimer(kirakira));
			}

			kirakira = EffectSpawner.Create("kirakira", gameObject);
			if(kirakira != null)
			{
				Vector3 pos = kirakira.transform.localPosition;
				kirakira.transform.localPosition = new Vector3(pos.x + UnityEngine.Random.Range(0.1f, 0.5f),
				                                               pos.y + UnityEngine.Random.Range(0.1f, 0.2f),
				                                               pos.z);
				StartCoroutine(ParticleTimer(kirakira));
			}

			if(mMonsterCtrl != null && mMonsterCtrl.IsProduction() == false)
			{
				mMonsterCtrl.InsertAnimation("pleasure");
			}

		}
	}
	
	
	/// <summary>
	/// Emits for a random 1–2 seconds and plays the jewel sound. It then completes the first
	/// cleaning tutorial and starts the second if unfinished; it runs once per sparkle.
	/// </summary>
	private IEnumerator ParticleTimer(GameObject obj)
	{
		ParticleEmitter emitter = obj.GetComponent<ParticleEmitter>();
		if(emitter != null)
		{			
			emitter.emit = true;
		}
		CrazyTower.PlayAudio(CrazyTower.EAudioClip.eJewel, 1.0f, 1.0f, false);

		float time = UnityEngine.Random.Range(1.0f, 2.0f);

		yield return new WaitForSeconds(time);

		if(emitter != null)
		{
			emitter.emit = false;
		}

		//チュートリアル　フンを掃除　
		TutorialManager.Finish("t_BreedingCleaning1");
		if(!TutorialManager.IsFinish("t_BreedingCleaning2"))
		{
			TutorialManager.Instance.StartTutorial("t_BreedingCleaning2", null, false, null);
		}
		
		yield return null;
	}
	
	//------------- Cleaner -----------------
	public bool AddAutoCleaningCount(int count)
	{
		// Returns false when no cleaner exists; otherwise returns the cleaner's own result.
		if(mAutoCleaner != null)
			return mAutoCleaner.AddCleaningCount(count);
		
		return false;
	}
	
	/// <summary>
	/// With charges left, every collidable dropping is queued in slot order.
	/// </summary>
	public void StartAutoCleaning()
	{
		if(mAutoCleaner != null && mAutoCleaner.CleaningCount > 0)
		{
			foreach(MonsterFeces feces in mFecesPointObject)
			{
				if(feces != null && feces.IsCollider())
				{
					//早いもの順
					mAutoCleaner.SetTarget(feces);
				}
			}
		}
	}

	/// <summary>
	/// Two passes: the first marks collidable droppings and counts them, the second packs their
	/// slot indices. Example: occupied slots 0, 2 and 3, with slot 2 not collidable, give [0, 3].
	/// Returns null, not an empty array, when none qualify.
	/// </summary>
	private int[] GetMonsterFecesList()
	{
		int count = mFecesPointObject.Length;

		//フンがあるか
		int i;
		int array_size = 0;
		bool[] feces_array = new bool[count];
		for(i = 0; i < count; ++i)
		{
			MonsterFeces feces = mFecesPointObject[i];
			if(feces != null && feces.IsCollider())
			{
				feces_array[i] = true;
				array_size ++;
			}
			else
			{
				feces_array[i] = false;
			}
		}

		int[] ready_list = null;
		if(array_size > 0)
		{
			//リストを作る
			ready_list = new int[array_size];
			int n = 0;

			for(i = 0; i < count; ++i)
			{
				if(feces_array[i] == true)
				{
					ready_list[n] = i;
					n ++;
				}
			}
		}

		return ready_list;

	}
	//------------- Other -----------------
	public void EmptyAlertIcon()
	{
		SettingAlertIcon(string.Empty);
	}

	/// <summary>
	/// Loads the asset bundle.
	/// </summary>
	/// <returns>The asset bundle.</returns>
	private IEnumerator LoadAssetBundle()
	{
		if(UILoadingIndicator.Instance.IsPlaying() == false)
		{
			UILoadingIndicator.Instance.Play();
		}

		StartCoroutine(MonsterManager.Instance.LoadAssetBundle());

		
		// Polls the manager's loading flag once per second after starting its load coroutine.
		while(MonsterManager.Instance.IsAssetBundleLoading)
		{
			yield return new WaitForSeconds(1.0f);
		}

		if(mPopup != null)
		{
			// Turns the buttons back on, which were hidden on confirm, before closing the popup.
			mPopup.HideButton(false);
			mPopup.Hide(true);
		}

        bool bReady = MonsterManager.Instance.IsAssetBundleComplete;
        
		if( bReady == true)
        {
			FloorProcess();
		}
		else
		{
            CallPopUpMenu(Constants.PatchPopupState.PPS_PATCH_ERROR);
		}

		if(UILoadingIndicator.Instance.IsPlaying() == true)
		{
			UILoadingIndicator.Instance.Stop();
		}
	}
	
	
	/// <summary>
	/// Calls the pop up menu.
	/// </summary>
	public void CallPopUpMenu(Constants.PatchPopupState popupState)
	{
		if(popupState == Constants.PatchPopupState.PPS_PATCH_CONFIRM)
		{
			//もんすたーAssetBundleの取得費がかかります 1000500
			mPopup = UIController.Instance.CallPopUp("PatchContentsStart", this, true, (int)popupState, true);
		}
		else if(popupState == Constants.PatchPopupState.PPS_PATCH_ERROR)
		{
            //もんすたーAssetBundleのダウンロードに失敗しました、再度お試しください。 1000204
            mPopup = UIController.Instance.CallPopUp("PatchContentsError", this, false, (int)popupState, true);
		}
	}
}
