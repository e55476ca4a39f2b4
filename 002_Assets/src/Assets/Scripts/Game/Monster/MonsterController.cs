/*
 * Drives one breeding-floor monster. It loads the monster's model, walks it across the floor, and
 * keeps its saved status (tension, experience, rest time, evolution points, skills) in step with
 * real elapsed time. Init fills the status and links the room, then a coroutine loads the model.
 * After that, Update applies offline catch-up once, then moves, animates, spawns droppings and
 * decays tension every frame. Sending the monster out (Feeding) changes its experience and growth,
 * may level it up, and saves the status. It then starts a chain of coroutines and popups whose
 * button handlers carry it on to level-up, skill selection and evolution, while the raid methods
 * reuse the same status and animation for battle.
 */
using System;
using System.Collections;
using UnityEngine;

public class MonsterController : MonoBehaviour {
	/// <summary>
	/// Used both as the starting speed of the send-out walk and as the 1.5x experience multiplier
	/// when the chosen industry matches the current request.
	/// </summary>
	const float mFeedingMoveSpeed = 1.5f;

	enum EDirection	{
		eRight,
		eLeft
	}

	/// <summary>
	/// These values are passed as the popup number to CallPopUp and compared in TapPopUpBackButton
	/// to decide what closing a popup does next.
	/// </summary>
	enum EPopUp {
		eLevelUp,
		eCheckEvolution,
		eEvolution,
		eHelp
	}

	/// <summary>
	/// SetTensionValue clamps tension points to this range. A new monster starts at 299, one below
	/// the cap, so Doping, which refuses at the cap, can still raise it.
	/// </summary>
	public static readonly int TENSION_MIN = 0;
	public static readonly int TENSION_MAX = 300;
	public static readonly int TENSION_INIT = 299;

	/// <summary>
	/// Range used to clamp the tension level when building the "wait_N" and "walk_N" animation
	/// names.
	/// </summary>
	public static readonly int MOTION_TENSION_MIN = 0;
	public static readonly int MOTION_TENSION_MAX = 3;
	
	public static readonly int MAX_LEVEL = 10;

	protected Transform myTransform;
	protected ApplicationData myAppData;
	protected MonsterAnimation	myAnimation;
	protected MonsterRoomController mRoomCtrl;

	/// <summary>
	/// Floor id used for every database save and room lookup; it is -1 when the monster is created
	/// through the Init overload that takes only a data id.
	/// </summary>
	protected int mFloorId = -1;

	public bool	IsModelLoad { get; set; }
	public bool IsLoading { get; set; }
	protected bool isEgg = true;
	public MonsterData mBaseData;
	MonsterData mEvolData;
	bool isEvolving;
	/// <summary>
	/// Placeholder status until one of the Init overloads fills it in or replaces it.
	/// </summary>
	protected MonsterStatus mStatus = new MonsterStatus(-1);

	/// <summary>
	/// Filled by SetReverseInfo after a model load and read by FlipReserve to swap sprites whenever
	/// the facing changes.
	/// </summary>
	public System.Collections.Generic.List<ReverseInfo> reverseInfoList = new System.Collections.Generic.List<ReverseInfo>();

	public class ReverseInfo {
		public tk2dSprite sprite;
		public int baseSpriteId;
		public int reverseSpriteId;
	}

	GameObject mModelObject;
	Transform mModelTransform;
	Transform mRootTransform;

	/// <summary>
	/// Popup currently owned by this monster; the button handlers read its number and then clear
	/// it.
	/// </summary>
	UIPopUpMenu mPopup;
	System.String mBeforeRaceName = string.Empty;
	System.String mAfterRaceName = string.Empty;
	/// <summary>
	/// Per-industry count of growth levels gained on the current level-up. It is reset before
	/// UpdateParameter runs and read by LevelUpProduction to list the gains.
	/// </summary>
	int[] mLevelUpParameters = new int[4];
	/// <summary>
	/// Cached skill waiting to be learned. A value of -1 or 0 means none is cached, in which case
	/// NewSkillId picks one from the reserved slots.
	/// </summary>
	int mNewSkilId = -1;
	int candidateIdx = -1; // 進化先のindex数値
	bool isSkillSelectDuplicated; // スキルが重複した時の確認

	/// <summary>
	/// Set in Awake to the UIComponent layer; while the object sits on that layer, the IsMove
	/// setter refuses to turn movement on.
	/// </summary>
	int mUILayer = 0;
	/// <summary>
	/// These three are saved by DisplaySwitch and restored by UndoDisplay.
	/// </summary>
	Transform mPreParent;
	Vector3 mPrePositiont;
	int mPreLayer;
	bool isMove;
	bool isPreviousMove;

	// 送りだし生産
	bool isFeedingProduction;
	/// <summary>
	/// Set by Feeding or OnRaidEnd when a level is gained, then consumed and cleared by the
	/// end-of-production coroutines.
	/// </summary>
	bool isLevelUp;

	// request
	Transform mRequestPoint;
	/// <summary>
	/// The balloon parts are created lazily by SettingBalloon under the model's RequestPoint, and
	/// are created again only while mBalloon is null.
	/// </summary>
	tk2dSprite mBalloon;
	UnityEngine.Animation mBalloonAnimation;
	tk2dSprite mBalloonIcon;

	// direction
	EDirection mDirection;

	// resume
	bool isResume;

	// levelup
	public UIGauge mExpGauge;
	/// <summary>
	/// Levels before and after the pending level-up. LevelUpProduction skips its effect when
	/// mAfterLevel is negative and resets both to -1 afterwards.
	/// </summary>
	int mBeforeLevel;
	int mAfterLevel;

	bool isRaid;

	public bool IsEvolving
	{
		get{return isEvolving;}
		set{isEvolving = value;}
	}

	/// <summary>
	/// True while a send-out or evolution sequence runs; Move pauses the walk during either one.
	/// </summary>
	public bool	IsProduction()
	{
		return (isFeedingProduction || isEvolving);
	}

	public MonsterStatus Status	{get{return mStatus;}}

	public bool	IsRaid
	{
		get{return isRaid;}
		set{isRaid = value;}
	}

	public bool	IsMove
	{
		get{return isMove;}
		// Turning movement on is ignored while the object is on the UI layer, so a monster shown
		// in a menu stays still; turning movement off always applies.
		set{
			if(value){
				if(gameObject.layer != mUILayer){
					isMove = value;
				}
			}
			else{
				isMove = value;
			}
		}
	}

	public bool Pause
	{
		// Has no effect until a model has loaded and supplied its animation component.
		set{if(myAnimation != null){myAnimation.Pause = value;}}
	}

	public bool isDebug = false;
	public bool isDebugNoneRest = false;
	SpriteText	mDebugTensionTime;


	//--------------------------------------------------------------
	/// <summary>
	/// アクティブになると呼び出し
	/// </summary>
	virtual protected void Awake () {
		// Cached here before any Init call, because Feeding, SpawnFeces and the IsMove setter use
		// the application data and the UI layer.
		myTransform = transform;
		myAppData = ApplicationDataManager.AppData;
		mUILayer = LayerMask.NameToLayer("UIComponent");
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 外部から呼び出し
	/// </summary>
	void Update () {
		// Nothing runs until an Init call has found base data.
		if (mBaseData == null) {
			return;
		}

		// Resume runs first so that time spent away is applied in steps. It advances lastSpawnTime
		// and lastTensionTime before SpawnFeces and UpdateTension measure elapsed time again.
		Resume();
		Move();
		if (myAnimation != null){
			myAnimation.UpdateAnimation();
		}

		// Droppings are not spawned while the tutorial locks breeding.
		if (!TutorialManager.IsLockBreeding()) {
			SpawnFeces();
		}
		UpdateTension();
	}

	void OnApplicationQuit () {
		// Rank is 0 when no base data is loaded, so a controller that was never initialised does
		// not write its placeholder status.
		if (Rank < 1) {
			return;
		}
		CrazyTowerDatabaseHelper.Instance.UpdateMonsterStatus(mStatus, mFloorId);
	}

	void OnApplicationPause (bool pause) {
		if (pause) {
			if (Rank < 1) {
				return;
			}
			CrazyTowerDatabaseHelper.Instance.UpdateMonsterStatus(mStatus, mFloorId);
		} else {
			// On return to the foreground, the next Update replays the time spent away through
			// Resume.
			isResume = true;
		}
	}

    // @brief 初期化
    // @note データベース通り
    public void Init(int dataId, Action whenModelLoaded = null) {
		// This overload keeps the current status and only loads the data and model; a floor id of
		// -1 means the monster is not tied to a floor.
		mFloorId = -1;
		InitCommon(dataId, false, whenModelLoaded);
        isSkillSelectDuplicated = false;
    }

	// @brief ランダム初期化
	// @note モンスター設備追加時
	public virtual void Init(int floorId , int dataId, bool eclosion = false) {
		// A fresh monster's status is set up before InitCommon, so the room is given the initial
		// tension of 299 when it is linked.
		mFloorId = floorId;

		mStatus.id = dataId;
		// When not hatching, the monster starts outside its egg; with eclosion the egg flag is
		// left as the status already has it.
		if (!eclosion) {
			mStatus.isEgg = false;
		}
		mStatus.bornTime = DateTime.Now;
		mStatus.tensionPoint = TENSION_INIT;
		mStatus.lastTensionTime = DateTime.Now;

		// ランダムに名前
		mStatus.name = MonsterLibrary.RandomName;
		ZDLogger.DebugLog("Default MonsterName: " + mStatus.name);

		InitCommon(dataId, eclosion);
	}

	// モンスターデータ適応
	public virtual void Init(int floorId, MonsterStatus stat) {
		// The given status becomes the live one. Its restTime then decides whether the room shows
		// the monster as available or resting.
		mFloorId = floorId;
		mStatus = stat;

		InitCommon(mStatus.id);

		// Feeding
		if (mRoomCtrl != null) {
			if (IsFeeding()) {
				mRoomCtrl.EndRestTime();
			} else {
				mRoomCtrl.SettingRestTime(mStatus.restTime);
			}
		}

		// A loaded status can be old, so the next Update replays the elapsed time through Resume.
		isResume = true;
	}

	/// <summary>
	/// Shared by every Init overload: it looks up the base data, starts the model load, and links
	/// the room controller, which is told about the monster and its current tension.
	/// </summary>
	void InitCommon(int dataId, bool eclosion = false, Action whenModelLoaded = null) {
        mBaseData = MonsterLibrary.GetData(dataId);
		if (mBaseData == null) {
			ZDLogger.DebugLog("Missing MonsterData: " + dataId);
		}
        StartCoroutine(InitCommonLoadModel(eclosion, whenModelLoaded));

        mRoomCtrl = (MonsterRoomController)FloorManager.GetFloorController(mFloorId);
		if (mRoomCtrl != null) {
			mRoomCtrl.SettingMonster(this);
			mRoomCtrl.UpdateTension(TensionIconName, Tension, TensionPoint, TENSION_MAX);
		}
	}

    /// <summary>
    /// LoadModel sets IsLoading before its first yield, and StartCoroutine runs a coroutine up to
    /// that yield at once, so this loop never reads a stale false. The walk animation and
    /// sprite-swap data are set only if the load succeeded, but the callback runs either way.
    /// </summary>
    IEnumerator InitCommonLoadModel(bool eclosion, Action whenModelLoaded = null) {
        StartCoroutine(LoadModel(mBaseData.modelId, eclosion));
        while(IsLoading) {
            yield return new WaitForSeconds(0.1f);
        }
        if (IsModelLoad) {
			SetReverseInfo();
            PlayWalkAnimation();
        }

        if (whenModelLoaded != null) {
            whenModelLoaded();
        }
    }

	/// <summary>
	/// Takes over every field of the given status except id, name, egg flag and tension points,
	/// which are carried over from the current status.
	/// </summary>
	public virtual void CopyStatus(MonsterStatus stat)
	{
		int tempId = mStatus.id;
		bool tempEgg = mStatus.isEgg;

		string tempName = mStatus.name;
		int tempTension = mStatus.tensionPoint;

		// データ置き換え
		mStatus = stat;

		mStatus.id = tempId;
		mStatus.name = tempName;
		mStatus.isEgg = tempEgg;
		mStatus.tensionPoint = tempTension;
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 突然変異体の孵卵を開始する
	/// </summary>
	public void StartLiving(string input_name) {
		// The MonsterName setter also refreshes the floor label and saves the status.
		this.MonsterName = input_name;
		isEvolving = false;
		if(mRoomCtrl != null){
			mRoomCtrl.StartLiving();
		}
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 送り出し：幸福度に応じた取得経験値
	/// </summary>
	/// <param name="industryType">Industry type.</param>
	int CalcHelpExp(int industryType) {
		var rate = GameParameter.MonsterTensionBaseExpRate(Tension);
		int exp = (int)(mBaseData.helpExp * rate);
		if (mStatus.requestIndustryType == industryType) {
			exp = (int)(exp * mFeedingMoveSpeed);
		}
		bool breedingLoginBonus = CrazyTowerDatabaseHelper.Instance.GetBreedingLoginBonus(mFloorId);
		if (breedingLoginBonus) {
			exp = (int)(exp * GameParameter.BreegingLoginBonusRate);
		}

		ZDLogger.DebugLog (string.Format ("HelpExp: {0:D} → {1:D}", mBaseData.helpExp, exp));
		return exp;
	}

	/// <summary>
	/// Same scheme as CalcHelpExp, here for the growth experience added to the chosen industry; the
	/// login bonus comes from the application data flag rather than the floor record.
	/// </summary>
	int CalcHelpGrowExp(int industryType) {
		var rate = GameParameter.MonsterTensionGrowExpRate(Tension);
		int exp = (int)(mBaseData.helpGrowExp * rate);

		if (mStatus.requestIndustryType == industryType) {
			exp = (int)(exp * mFeedingMoveSpeed);
		}

		if (myAppData.BreedingLoginBonus) {
			exp = (int)(exp * GameParameter.BreegingLoginBonusRate);
		}

		ZDLogger.DebugLog (string.Format ("HelpGrowExp: {0:D} → {1:D}", mBaseData.helpGrowExp, exp));
		return exp;
	}


	/// <summary>
	/// True once restTime is now or in the past, meaning the monster can be sent out.
	/// </summary>
	public bool IsFeeding() {
		TimeSpan diff = mStatus.restTime - DateTime.Now;
		if (TimeSpan.Compare(diff, TimeSpan.Zero) <= 0) {
			return true;
		}
		return false;
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 送り出し :-2 施設なし -1 おやすみ中
	/// </summary>
	public virtual int Feeding(int baitId, int max) {
		if (!IsFeeding()) {
			return -1;
		}

		int industryType = -1;
		switch (baitId) {
		case 0:
			industryType = 1;
			break;
		case 1:
			industryType = 2;
			break;
		case 2:
			industryType = 3;
			break;
		case 3:
			industryType = 4;
			break;
		default:
			break;
		}
		ZDLogger.DebugLog("Help IndustryType: " + industryType);

		string messageString = string.Empty;

		// A random active floor of the industry supplies the item result. RandomQuick's index 0 or
		// 1 selects a message pair, and a negative stock picks the variant without a stock number.
		FloorController controller = FloorManager.RandomActiveFloor(industryType);
		if (controller == null) {
			if (TutorialManager.IsFinish("t_BreedingHelp2")) {
				if (isDebug) {
					messageString = "Debug Mode";
				} else {
					return -2;
				}
			} else {
				messageString = string.Format(LanguageLibrary.GetText("MonsterHelpResultLabelTutorial"), mStatus.name);
			}
		} else {
			string itemName = string.Empty;
			int stock = 0;

			int index = controller.RandomQuick(mBaseData.rank, out itemName, out stock);
			if (0 == index) {
				if (0 > stock) {
					messageString = string.Format(LanguageLibrary.GetText("MonsterHelpResultLabel1-1"), mStatus.name, controller.ColorFloorName, itemName);
				} else {
					messageString = string.Format(LanguageLibrary.GetText("MonsterHelpResultLabel1-2"), mStatus.name, controller.ColorFloorName, itemName, stock);
				}
			} else if (1 == index) {
				if (0 > stock) {
					messageString = string.Format(LanguageLibrary.GetText("MonsterHelpResultLabel1-3"), mStatus.name, controller.ColorFloorName, itemName);
				} else {
					messageString = string.Format(LanguageLibrary.GetText("MonsterHelpResultLabel1-4"), mStatus.name, controller.ColorFloorName, itemName, stock);
				}
			}

			// Tension-based chance of a second result. An incidence of 0.25 gives a rate of 25,
			// and Range(0, 100) yields 0-99, so 25 of the 100 values trigger a second draw.
			int rate = (int)(100 * GameParameter.MonsterTensionBonusIncidence(Tension));
			if (UnityEngine.Random.Range(0, 100) < rate) {
				controller = FloorManager.RandomActiveFloor(industryType);
				if (controller != null) {
					index = controller.RandomQuick(mBaseData.rank, out itemName, out stock);
					if (0 == index) {
						if (0 > stock) {
							messageString += "\n\n";	//+8pt + 16pt
							messageString += string.Format(LanguageLibrary.GetText("MonsterHelpResultLabel2-1"), controller.ColorFloorName, itemName);
						} else {
							messageString += "\n\n";	//+8pt + 16pt
							messageString += string.Format(LanguageLibrary.GetText("MonsterHelpResultLabel2-2"), controller.ColorFloorName, itemName, stock);
						}
					} else if (1 == index) {
						if (0 > stock) {
							messageString += "\n\n";	//+8pt + 16pt
							messageString += string.Format(LanguageLibrary.GetText("MonsterHelpResultLabel2-3"), controller.ColorFloorName, itemName);
						} else {
							messageString += "\n\n";	//+8pt + 16pt
							messageString += string.Format(LanguageLibrary.GetText("MonsterHelpResultLabel2-4"), controller.ColorFloorName, itemName, stock);
						}
					}
				}
			}
		}

		HideBalloon(true);

		// 進化・成長パラメータ
		if (!IsEvolution()) {
			// Evolution points accumulate only while IsEvolution finds no destination, so they
			// stop growing once the monster qualifies.
			mStatus.evolPoint[baitId]++;
		}

		// No experience is gained at the maximum level.
		if (mStatus.level < MAX_LEVEL) {
			int aveHelpExp = CalcHelpExp(industryType);
			mStatus.exp += aveHelpExp;
			mStatus.totalExp += aveHelpExp;

			int aveHelpGrowExp = CalcHelpGrowExp(industryType);
			mStatus.growthExp[baitId]+= aveHelpGrowExp;
			mStatus.totalGrowthExp[baitId] += aveHelpGrowExp;
		}

		// 依頼成功？
		int requestIndustry = mStatus.requestIndustryType;
		UpdateRequestIndustry();

		mStatus.helpCount++;
		mStatus.requestHelpCount += (requestIndustry == industryType)? 1 : 0;

		// レベルアップ判定
		if (mStatus.level < MAX_LEVEL) {
			// Crossing the threshold raises exactly one level and resets exp to 0, so any surplus
			// is dropped: with NextExp 100 and exp 130, the monster goes up one level at 0 exp.
			int nextLevelExp = mBaseData.NextExp(mStatus.level);
			ZDLogger.DebugLog("Next Exp: " + nextLevelExp);
			if (mStatus.exp >= nextLevelExp) {
				mBeforeLevel = mStatus.level;
				mStatus.level++;
				mAfterLevel = mStatus.level;
				mStatus.exp = 0;

				// レベルアップパラメータ
				for (int i = 0; i < 4; i++) {
					mLevelUpParameters[i] = 0;
				}

				// UpdateParameter converts stored growth experience into industry levels and fills
				// mLevelUpParameters.
				UpdateParameter();

				// スキル開放チェック
				FlashSkill(mStatus.level);
				isLevelUp = true;
			} else {
				isLevelUp = false;
			}
		}

		// おやすみ
		if (isLevelUp || isDebugNoneRest) {
			// A level-up, or the debug switch, lets the monster be sent out again at once instead
			// of resting.
			mStatus.restTime = DateTime.Now;
		} else {
			mStatus.restTime = mBaseData.GetRestTime();
		}

		// 生存中はログボが作動している
		mStatus.isLoginBonus = false;
		// Stores the cleared login-bonus flag for this floor; CalcHelpExp reads the same floor
		// record on later send-outs.
		CrazyTowerDatabaseHelper.Instance.SetBreedingLoginBonus(mStatus.isLoginBonus, mFloorId);

		CrazyTowerDatabaseHelper.Instance.UpdateMonsterStatus(mStatus, mFloorId);

		// Only one send-out animation runs at a time. Further send-outs while it plays still
		// change and save the status but show nothing.
		if (!isFeedingProduction) {
			isFeedingProduction = true;
			ZDLogger.DebugLog(string.Format("IndustryType Request: {0:D} Select: {1:D}", requestIndustry, industryType));
			if (requestIndustry == industryType) {
				// A matched request shows this icon in the balloon without playing its pop
				// animation.
				SettingBalloon("brEighthNotes", false);
			}
			CrazyTowerDatabaseHelper.Instance.InsertPetHelpCount(mFloorId, industryType);
			// 派遣演出
			StartCoroutine(StartFeedingProduction(messageString));
		}
		return 0;
	}

	/// <summary>
	/// Raid experience is capped at the current level's threshold, so OnRaidEnd can test for exact
	/// equality; totalExp still receives the full amount.
	/// </summary>
	public void OnRaidExpGet (int earnedExp) {
		if (mStatus.level >= MAX_LEVEL) {
			return;
		}
		
		int nextLevelExp = mBaseData.NextExp(mStatus.level);
		mStatus.exp = System.Math.Min(mStatus.exp + earnedExp, nextLevelExp);
		mStatus.totalExp += earnedExp;
	}

	/// <summary>
	/// Applies at most one level-up after a raid and ends resting at once; unlike Feeding, it does
	/// not save the status.
	/// </summary>
	public void OnRaidEnd () {
		if (mStatus.level < MAX_LEVEL) {
			int nextLevelExp = mBaseData.NextExp(mStatus.level);
			ZDLogger.DebugLog("Next Exp: " + nextLevelExp);
			if (mStatus.exp == nextLevelExp) {
				mBeforeLevel = mStatus.level;
				mStatus.level++;
				mAfterLevel = mStatus.level;
				mStatus.exp = 0;

				// レベルアップパラメータ
				for (int i = 0; i < 4; i++) {
					mLevelUpParameters[i] = 0;
				}

				UpdateParameter();

				// スキル開放チェック
				FlashSkill(mStatus.level);
				isLevelUp = true;

				// おやすみ
				mStatus.restTime = DateTime.Now;
			} else {
				isLevelUp = false;
			}
		}
	}

	// 送り出し演出開始
	IEnumerator StartFeedingProduction (string message) {
		// Stops the idle walk, because this coroutine moves the transform itself.
		isMove = false;
		yield return new WaitForSeconds(0.1f);

		if (!IsRight()) {
			Flip();
		}
		if (myAnimation != null) {
			myAnimation.PlayAnimation("walk_3", UnityEngine.WrapMode.Loop, 1f);
		}
		CrazyTower.PlayAudio(CrazyTower.EAudioClip.eEscape, 1f, 1f, false);

		float speed = mFeedingMoveSpeed;
		// Each target lies past its loop bound (1.1 beyond 1, -0.1 below 0), so MoveTowards
		// crosses the bound and the loop ends. The speed grows by 0.01 each frame.
		float target = 1.1f;
		while (myTransform.localPosition.x < 1f) {
			Vector3 pos = myTransform.localPosition;
			pos.x = Mathf.MoveTowards(pos.x, target, speed * Time.deltaTime);
			myTransform.localPosition = pos;
			speed += 0.01f;
			yield return null;
		}

		HideBalloon(true);

		yield return new WaitForSeconds(0.5f);

		if (IsRight()) {
			Flip();
		}

		CrazyTower.PlayAudio(CrazyTower.EAudioClip.eEscape, 1f, 1f, false);
		speed = mFeedingMoveSpeed;
		target = -0.1f;
		while (myTransform.localPosition.x > 0f) {
			Vector3 pos = myTransform.localPosition;
			pos.x = Mathf.MoveTowards(pos.x, target, speed * Time.deltaTime);
			myTransform.localPosition = pos;
			speed += 0.01f;
			yield return null;
		}

		if (myAnimation != null) {
			myAnimation.PlayAnimation("pleasure", UnityEngine.WrapMode.Loop, 1f);
		}

		yield return new WaitForSeconds(0.5f);

		// ポップアップ表示
		string title = LanguageLibrary.GetText("MonsterHelpResultTitle");

		// Closing this popup through the back button starts EndFeedingProduction.
		mPopup = UIController.Instance.CallPopUp(title, message, "brHelp",
													this, false, (int)EPopUp.eHelp, true, false);

		yield return null;
	} // coroutine StartFeedingProduction()

	// 送り出し演出完了
	IEnumerator EndFeedingProduction () {
		// Finishes a send-out. It plays the level-up sequence and any pending skill selection, and
		// resets the idle animation. It then offers evolution when due, runs the tutorial step,
		// and pushes the rest time to the room.
		if (isLevelUp) {
			if (mExpGauge != null) {
				mExpGauge.Value = 1f;
			}

			UpdateFloorName(mStatus.level, mStatus.name);
			yield return StartCoroutine("LevelUpProduction");
			if(IsReservedSkill()){
				yield return StartCoroutine("SkillSelect");
			}
		} else {
			if (mExpGauge != null) {
				mExpGauge.Value = ExpRatio;
			}
		}

		// 幸福度
		if (myAnimation != null) {
			// Tension is always 0-3, giving the names wait_0 to wait_3.
			string anim_name = string.Format("wait_{0:D}", Tension);
			ZDLogger.DebugLog(anim_name);
			myAnimation.PlayAnimation(anim_name, UnityEngine.WrapMode.Loop, 1f);
		}

		// 進化チェック
		if ((IsEvolution() && isLevelUp) && ((mStatus.level == mBaseData.evolLevel)
                && mStatus.level > 1)) {
			PopUpData popup_data = PopUpLibrary.GetData("OpenEvolution");
			if (popup_data != null) {
				string title = LanguageLibrary.GetText(popup_data.Title);
				string message = string.Format(LanguageLibrary.GetText(popup_data.Text), mStatus.name, mBaseData.evolLevel);
				mPopup = UIController.Instance.CallPopUp(title, message, popup_data.Icon,
															 this, false, (int)EPopUp.eCheckEvolution, true, false);
			}
		} else {
			isFeedingProduction = false;
		}


		// Until that tutorial step is finished, the room is filled with 20 droppings of type 0 for
		// the tutorial to use.
		if ((mRoomCtrl != null) && !TutorialManager.IsFinish("t_BreedingHelp2")) {
			for (int i = 0; i < 20; i++) {
				mRoomCtrl.PlacementFeces(0);
			}
			TutorialManager.Instance.StartTutorial("t_BreedingHelp2");
		}

		// おやすみ
		if (mRoomCtrl != null) {
			mRoomCtrl.SettingRestTime(mStatus.restTime);
		} else {
			ZDLogger.DebugLog("Missing RoomCtrl");
		}

		isLevelUp = false;

		yield return null;
	} // coroutine EndFeedingProduction()

	// 送り出し演出レベルアップ
	IEnumerator LevelUpProduction () {
		// Spawns the level-up effect and waits until its animation stops. It then builds a popup
		// that lists each industry that gained growth levels.
		if (mAfterLevel < 0) {
			yield break;
		}

		CrazyTower.PlayAudio(CrazyTower.EAudioClip.eJewel, 1f, 1f, false);

		GameObject obj = Instantiate(Resources.Load(Constants.PATH_BREEDING_RES + "LevelUp")) as GameObject;
		if (obj != null) {
			obj.transform.parent = myTransform;
			obj.transform.localPosition = new Vector3(0f, 0f, -0.1f);
			UnityEngine.Animation anim = obj.GetComponent<UnityEngine.Animation>();
			if (anim != null) {
				while(anim.isPlaying){
					yield return null;
				}
			}
		}
		Destroy(obj);

		// ポップアップ表示
		PopUpData popup_data = PopUpLibrary.GetData("MonsterLevelUp");
		if (popup_data != null) {
			string title = LanguageLibrary.GetText(popup_data.Title);
			string message = string.Format(LanguageLibrary.GetText(popup_data.Text), mStatus.name, mAfterLevel);
			message += "\n";
			// These arrays are index-aligned with the four industry slots of mLevelUpParameters.
			string[] keys = {"BuildMenuFood", "BuildMenuEntertainment", "BuildMenuService", "BuildMenuRetail"};
			Color[] cols = {Constants.IndustryColor.Food, Constants.IndustryColor.Entertainment, Constants.IndustryColor.Service, Constants.IndustryColor.Retail};
			string temp = LanguageLibrary.GetText("LevelUpParameterLabel");
			for (int i = 0; i < 4; i++) {
				if (mLevelUpParameters[i] > 0) {
					// Each gained industry name is prefixed with its industry color and followed
					// by a white color tag, so the rest of the line keeps the default color.
					string strIndustry = string.Format ("{0:S}{1:S}[#FFFFFF]", cols[i].ToString(), LanguageLibrary.GetText(keys[i]));
					message += string.Format("\n" + temp, strIndustry, mLevelUpParameters[i]);
				}
			}
			message += "\n\n";
			message += LanguageLibrary.GetText("MonsterLevelUpBonusLabel");

			mPopup = UIController.Instance.CallPopUp(title, message, popup_data.Icon,
														 this, false, (int)EPopUp.eLevelUp, true, false);
		}
		mBeforeLevel = -1;
		mAfterLevel = -1;

		yield return null;
	} // coroutine LevelUpProduction()


	/// <summary>
	/// 進化判定
	/// </summary>
	public virtual bool IsEvolution() {
		// Returns false below the evolution level. Otherwise it stores the destination and its
		// candidate index in mEvolData and candidateIdx, which Evolution reuses.
		if (mBaseData == null || mStatus.level < mBaseData.evolLevel) {
			return false;
		}

		candidateIdx = -1;
		mEvolData = EvolutionLogic(ref candidateIdx);
		if (mEvolData == null) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// 進化の実行
	/// </summary>
	public virtual void Evolution() {
		// Uses the destination cached by IsEvolution, or recomputes it. The stones for the chosen
		// candidate are consumed before the status changes.
		if (mEvolData == null) {
			candidateIdx = -1;
			mEvolData = EvolutionLogic(ref candidateIdx);
			if (mEvolData == null || candidateIdx == Constants.Monster.InvalidMonsterIndex) {
				ZDLogger.DebugLog("There is no evolution destination");
				return;
			}
		}

		if (candidateIdx != Constants.Monster.InvalidMonsterIndex) {
			CrazyTowerDatabaseHelper.Instance.ConsumeStones(mBaseData.stones[candidateIdx]);
		}

		ZDLogger.DebugLog(string.Format("Evolution {0:S} → {1:S}", mBaseData.raceNameJp, mEvolData.raceNameJp));

		if (myAnimation != null) {
			myAnimation.StopAnimation();
		}
		isMove = false;

		mBeforeRaceName = mBaseData.RaceName;
		mAfterRaceName = mEvolData.RaceName;

		mBaseData = mEvolData;
		mEvolData = null;

		mStatus.id = mBaseData.id;

		// Evolving restarts at level 1 with zero exp and zero evolution points; growth experience,
		// industry levels and skills are kept.
		mStatus.level = 1;
		mStatus.exp = 0;
		for (int i = 0; i < 4; i++) {
			mStatus.evolPoint[i] = 0;
		}

		mStatus.supportSkillId = mBaseData.supportSkillId;

		// 図鑑
		MonsterLibrary.SetEvolvedFlag(mStatus.id, true);

		// DB
		CrazyTowerDatabaseHelper.Instance.UpdateMonsterStatus(mStatus, mFloorId, true);

		// 進化演出
		if (!isEvolving) {
			// The flag prevents a second production from starting while one is running.
			isEvolving = true;
			StartCoroutine(EvolutionProduction());
		}
	}

	/// <summary>
	/// Covers the monster with a curtain and swaps sounds when the curtain time elapses. It then
	/// waits for any model load to finish, plays the pose with the idle animation reserved after
	/// it, and shows the before/after popup.
	/// </summary>
	IEnumerator EvolutionProduction () {
		isEvolving = true;
		// The balloon's visibility is restored to this value at the end.
		bool isHiddenBallon = IsHiddenBalloon();
		HideBalloon(true);
		CurtainAnimation curtainAnimation = null;
		GameObject obj = Instantiate(Resources.Load("BreedingRes/br_curtain")) as GameObject;
		if (obj != null)
		{
			obj.transform.parent = myTransform;
			obj.transform.localPosition = new Vector3(0.2f, -0.02f, -0.5f);
			curtainAnimation = obj.AddComponent<CurtainAnimation>();
			curtainAnimation.Init(this, "AnimationEventEvolution");
		} else {
			ZDLogger.DebugLog("Missing Prefab Path:" + Constants.PATH_BREEDING_RES + "br_curtain");
		}

		// SE
		int soundId = CrazyTower.PlayAudio(CrazyTower.EAudioClip.eEvolution1, 1f, 1f, true);
		yield return new WaitForSeconds(curtainAnimation.AnimationTime);
		CrazyTower.StopAudio(soundId);
		CrazyTower.PlayAudio(CrazyTower.EAudioClip.eEvolution2, 1f, 1f, false);

		// カーテン破壊
		if (curtainAnimation != null) {
			curtainAnimation.DestroyObject();
		}
		curtainAnimation = null;

		// モデル切り替え
		while(IsLoading){
			yield return new WaitForSeconds(0.01f);
		}

		// エフェクト登場
		CrazyTower.PlayAudio(CrazyTower.EAudioClip.eHi, 1f, 1f, false);
		if (myAnimation != null) {
			EffectSpawner.Create("evo_kira", myTransform.position);

			// モンスターキメポーズ
			string anim_name = string.Format("wait_{0:D}", Tension);
			ZDLogger.DebugLog(anim_name);
			myAnimation.ReserveAnimation(anim_name);
			myAnimation.PlayAnimation("kime", UnityEngine.WrapMode.Once, 1f);
			yield return new WaitForSeconds(myAnimation.AnimationTime("kime"));
		}

		UpdateFloorName(mStatus.level, mStatus.name);
		isEvolving = false;
		HideBalloon(isHiddenBallon);

		// ポップアップ表示
		PopUpData popup_data = PopUpLibrary.GetData("AfterEvolution");
		if (popup_data != null) {
			string title = LanguageLibrary.GetText(popup_data.Title);
			string message = string.Format(LanguageLibrary.GetText(popup_data.Text), mBeforeRaceName, mAfterRaceName);
			mPopup = UIController.Instance.CallPopUp(title, message, popup_data.Icon,
														 this, false, (int)EPopUp.eEvolution, true, false);
		}
		mBeforeRaceName = string.Empty;
		mAfterRaceName = string.Empty;

		yield return null;
	}


	//--------------------------------------------------------------
	/// <summary>
	/// 手放す
	/// </summary>
	public void Evict() {
		// Clears the slot: the id -1 and empty skills are saved for this floor before the room is
		// reset and the object removed.
		mStatus.id = -1;
		mStatus.skillIds = new int[4];
		CrazyTowerDatabaseHelper.Instance.UpdateMonsterStatus(mStatus, mFloorId, false);
		if (mRoomCtrl != null) {
			mRoomCtrl.Reset();
		}
		MonsterManager.DeleteObject(mFloorId);
	}

	//--------------------------------------------------------------
	/// <summary>
	/// おやすみを早める表示
	/// </summary>
	public void RestHurry() {
		// Ends resting immediately and shows the request balloon, keeping any existing request.
		mStatus.restTime = DateTime.Now;
		if (myAnimation != null) {
			myAnimation.InsertAnimation("training");
		}
		if (mRoomCtrl != null) {
			mRoomCtrl.EndRestTime();
		}

		RequestIndustry(-1, true);
	}

	//--------------------------------------------------------------
	/// <summary>
	/// ドーピング
	/// </summary>
	public bool Doping() {
		// Returns false without any change when tension is already at the cap; otherwise it sets
		// tension to 300 and refreshes the room.
		if (mStatus.tensionPoint >= TENSION_MAX) {
			return false;
		}

		SetTensionValue(TENSION_MAX);

		if (myAnimation != null) {
			myAnimation.InsertAnimation("pleasure");
		}

		if (mRoomCtrl != null) {
			mRoomCtrl.UpdateTension(TensionIconName, Tension, TensionPoint, TENSION_MAX);
		}

		return true;
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 孵化するときの演出
	/// </summary>
	public void ChangeModel(bool isEgg, bool endWalkAnimation = false) {
		// Destroys the current model. An egg is rebuilt by MonsterManager; otherwise the monster's
		// model is reloaded from its base data.
		if (mModelObject != null) {
			Destroy(mModelObject);
		}
		if (isEgg) {
			StartCoroutine(MonsterManager.Instance.CreateEgg(mFloorId, mStatus));
		} else {
			if (mBaseData != null) {
				ReloadModel(endWalkAnimation);
			} else {
				ZDLogger.DebugLog("Error ChangerModel No Monster Data!");
			}
		}
	}

	public void ReloadModel(bool endWalkAnimation = false) {
		StartCoroutine(ReloadModelCoroutine(endWalkAnimation));
	}

	/// <summary>
	/// Same wait pattern as InitCommonLoadModel, but here a failed load may show the error dialog,
	/// and walking restarts only if requested.
	/// </summary>
	IEnumerator ReloadModelCoroutine(bool endWalkAnimation = false) {
		StartCoroutine(LoadModel(mBaseData.modelId, true, true));

		while(IsLoading) {
			yield return new WaitForSeconds(0.1f);
		}
		if (IsModelLoad) {
			SetReverseInfo();
			if (endWalkAnimation) {
				PlayWalkAnimation();
			}
		}
	}
	
	//--------------------------------------------------------------
	void UpdateRequestIndustry () {
		// Random.Range with int bounds excludes the maximum, so the request is always one of the
		// industry types 1-4.
		int rand_min = 1;
		int rand_max = 5;
		int rand_val = UnityEngine.Random.Range(rand_min, rand_max);
		mStatus.requestIndustryType = rand_val;
		ZDLogger.DebugLog("RequestIndustry: " + mStatus.requestIndustryType);
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 依頼表示
	/// </summary>
	public void RequestIndustry(int type = -1, bool isDisplay = true) {
		// A negative type keeps the current request and draws a new one only when none is set; a
		// non-negative type replaces it. Types outside 1-4 leave the icon name empty.
		if (type < 0) {
			if (mStatus.requestIndustryType < 0) {
				UpdateRequestIndustry();
			}
		} else {
			mStatus.requestIndustryType = type;
		}

		// 表示
		if (isDisplay) {
			string name = string.Empty;
			switch (mStatus.requestIndustryType) {
			case 1: name = "food_off"; break;
			case 2: name = "enter_off"; break;
			case 3: name = "service_off"; break;
			case 4: name = "retail_off"; break;
			default: break;
			}
			ZDLogger.DebugLog("RequestIndustry: " + name);
			SettingBalloon(name, true);
		}
	}

	//--------------------------------------------------------------
	/// <summary>
	/// ふきだしの設定
	/// </summary>
	public int SettingBalloon(string icon_name, bool isAnimation) {
		// Creates the balloon on first use under the model's RequestPoint, sets the icon by name,
		// shows it and optionally plays its animation. Returns the icon's previous sprite id, or
		// -1 when there is no icon.
		if (mRequestPoint != null && mBalloon == null) {
			GameObject obj = Instantiate(Resources.Load(Constants.PATH_BREEDING_RES + "Balloon")) as GameObject;
			if (obj != null) {
				obj.transform.parent = mRequestPoint;
				obj.transform.localPosition = new Vector3(0f, 0f, -0.1f);
				mBalloon = obj.GetComponent<tk2dSprite>();
				mBalloonAnimation = obj.GetComponent<UnityEngine.Animation>();
				mBalloonIcon = obj.transform.Find("Icon").GetComponent<tk2dSprite>();
			}
		} else if (mRequestPoint == null) {
			ZDLogger.DebugLog("Missing RequestPoint", ZDLogger.ELog.eWarning);
		}

		int preId = -1;
		if (mBalloonIcon != null) {
			preId = mBalloonIcon.spriteId;
			mBalloonIcon.spriteId = mBalloonIcon.GetSpriteIdByName (icon_name);
		}

		HideBalloon(false);

		if (isAnimation && mBalloonAnimation != null) {
			mBalloonAnimation.Play();
		}
		return preId;
	}

	/// <summary>
	/// A missing balloon counts as hidden.
	/// </summary>
	public bool IsHiddenBalloon() {
		if (mBalloon != null) {
			return mBalloon.IsHidden();
		}
		return true;
	}

	public void HideBalloon(bool isHidden) {
		if (mBalloon != null) {
			mBalloon.Hide(isHidden);
		}
		if (mBalloonIcon != null) {
			mBalloonIcon.Hide(isHidden);
		}
	}

	/// <summary>
	/// Clearing mBalloon makes the next SettingBalloon call create a new balloon.
	/// </summary>
	public void DestroyBalloon () {
		if (mBalloon != null) {
			Destroy(mBalloon.gameObject);
			mBalloon = null;
		}
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 待機状態のアニメーション
	/// </summary>
	public void PlayWaitAnimation() {
		PlayWaitAnimation(Tension);
	}

	public void PlayWaitAnimation(int tension) {
		if (myAnimation != null) {
			// Clamps to 0-3: a tension of 5 plays wait_3, and -1 plays wait_0.
			tension = Math.Min(Math.Max(tension, MOTION_TENSION_MIN), MOTION_TENSION_MAX);
			myAnimation.PlayAnimation("wait_" + tension, UnityEngine.WrapMode.Loop, 1f);
		}
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 移動状態のアニメーション
	/// </summary>
	public void PlayWalkAnimation() {
		PlayWalkAnimation(Tension);
	}

	public void PlayWalkAnimation(int tension) {
		if (myAnimation != null) {
			tension = Math.Min(Math.Max(tension, MOTION_TENSION_MIN), MOTION_TENSION_MAX);
			myAnimation.PlayAnimation("walk_" + tension, UnityEngine.WrapMode.Loop, 1f);
		}
	}

	public void PlayPleasureAnimation() {
		if (myAnimation != null) {
			myAnimation.PlayAnimation("pleasure", UnityEngine.WrapMode.Loop, 1f);
		}
	}

	public void InsertAnimation(string name) {
		if (myAnimation != null) {
			myAnimation.InsertAnimation(name);
		}
	}

	public void Blow() {
		if (myAnimation != null) {
			myAnimation.Blow();
		}
	}

	//--------------------------------------------------------------
	/// <summary>
	/// ポップアップメニュー
	/// </summary>
	void TapPopUpNextButton() {
		if (mPopup != null) {
			int no = mPopup.No;
			mPopup.Hide(true);
			mPopup = null;
		}
	}

	/// <summary>
	/// Dispatches on the closed popup's number: the help result continues the send-out, and numbers
	/// 100-102 just close. The level-up and evolution-check popups update the production state
	/// first, and mPopup is then kept only while its Call returns true.
	/// </summary>
	void TapPopUpBackButton() {
		if (mPopup != null) {
			int no = mPopup.No;
			if (no == (int)EPopUp.eHelp) {
				mPopup.Hide(true);
				mPopup = null;

				if (isFeedingProduction) {
					StartCoroutine(EndFeedingProduction());
				}
			} else if (no == 100) {
				mPopup.Hide(true);
				mPopup = null;
			} else if (no == 101) { // LevelUp
				mPopup.Hide(true);
				mPopup = null;
			} else if (no == 102) { // Evolution
				mPopup.Hide(true);
				mPopup = null;
			} else {
				// Closing the evolution check ends the send-out production.
				if (no == (int)EPopUp.eCheckEvolution) {
					isFeedingProduction = false;
				} else if (no == (int)EPopUp.eLevelUp) {
					if (isFeedingProduction) {
						StartCoroutine(EndFeedingProduction());
						isFeedingProduction = false;
					}

					// スキル重複の方のポップアップ表示を確認したかどうか
					if (isSkillSelectDuplicated) {
						// スキル重複時に表示する確認ポップアップを表示
						var popupData = PopUpLibrary.GetData("DuplicateSkill");
						if (popupData != null) {
							// The duplicate notice reuses the evolution-check number, so closing
							// it ends the production. The duplicated id is removed from every
							// reserved slot.
							string skillName = MonsterSkillLibrary.GetData(mNewSkilId).Name;
							string title = LanguageLibrary.GetText(popupData.Title);
							string message = string.Format(LanguageLibrary.GetText(popupData.Text), skillName);
							mPopup = UIController.Instance.CallPopUp(title, message, popupData.Icon,
							                                         this, false, (int)EPopUp.eCheckEvolution, true, false);

							// スキルを消す
							for (int i = 0; i < 5; i++) {
								if (mStatus.reservedSkillIds[i] == mNewSkilId) {
									mStatus.reservedSkillIds[i] = -1;
								}
							}

							// 確認ポップアップを表示した判定へ
							isSkillSelectDuplicated = false;
						}
					}
				}

				if (!mPopup.Call()) {
					mPopup = null;
				}
			}
		}
	}

	void TapPopUpCloseButton() {
		TapPopUpBackButton();
	}

	//--------------------------------------------------------------
	/// <summary>
	/// うんち出現
	/// </summary>
	int LotteryFeces() {
		// Picks a dropping type 0-3 weighted by evolution points. The arrow is drawn from 0 to the
		// points' total inclusive, and the first type whose running total exceeds it wins: with
		// points {1,0,3,0} and arrow 2, the totals are 1 then 4, so type 2 is chosen. With no
		// points, all four types are equally likely.
		int length = 4;
		// 出現率に応じた抽選
		int pivot = 0;
		for (int i = 0; i < length; i++) {
			pivot += mStatus.evolPoint[i];
		}
		int result = 0;
		if (pivot > 0) {
			int arrow = UnityEngine.Random.Range(0, pivot + 1);
			int aggre = 0;
			for (int i = 0; i < length; i++) {
				if (mStatus.evolPoint[i] > 0) {
					aggre += mStatus.evolPoint[i];
					if (arrow < aggre) {
						result = i;
						break;
					}
				}
			}
		} else {
			int rand_min = 0;
			int rand_max = length;
			result = UnityEngine.Random.Range(rand_min, rand_max);
		}
		return result;
	}

	/// <summary>
	/// Spawns one dropping per full spawnMinute elapsed since the last spawn, in normal mode only.
	/// With spawnMinute 30 and 75 minutes elapsed, two are placed and lastSpawnTime moves to now,
	/// dropping the remaining 15 minutes.
	/// </summary>
	void SpawnFeces() {
		if (!myAppData.IsNormalMode()) {
			return;
		}
		if (mRoomCtrl != null) {
			// 最後にうんちを出現させた時間から経過時間を取得
			TimeSpan diff = DateTime.Now - mStatus.lastSpawnTime;
			// 生成する回数
			int loop = (int)(diff.TotalMinutes / mBaseData.spawnMinute);
			if (loop > 0) {
				// 適切な回数分生成する
				for (int i = 0; i < loop; i++) {
					int type = LotteryFeces();
					mRoomCtrl.PlacementFeces(type);
				}

				// 最後に生成した時間を更新する
				mStatus.lastSpawnTime = DateTime.Now;
			}
		}
	}

	/// <summary>
	/// For each whole update interval since lastTensionTime, subtracts the room's dirt points: with
	/// 2 intervals, DirtyPoint(1) and DirtyPoint(0) are summed, and without a room controller the
	/// sum stays 0. lastTensionTime then moves to now and a new request is drawn.
	/// </summary>
	void UpdateTension() {
		TimeSpan diff = DateTime.Now - mStatus.lastTensionTime;
		int hour = (int)diff.TotalHours;
		int interval = hour / GameParameter.MonsterTensionUpdateIntervalTime;
		if (interval > 0) {
			int dirtyPoint = 0;
			for (int i = (mRoomCtrl != null) ? interval : 0; i > 0; i--) {
				dirtyPoint += mRoomCtrl.DirtyPoint(i - 1);
			}

			int tension = mStatus.tensionPoint;

			SubTensionPoint(dirtyPoint);
			
			ZDLogger.DebugLog(string.Format("UpdateMonsterTension {0:D} → {1:D}", tension, mStatus.tensionPoint));

			mStatus.lastTensionTime = DateTime.Now;

			if (mRoomCtrl != null) {
				mRoomCtrl.UpdateTension(TensionIconName, Tension, TensionPoint, TENSION_MAX);
			}

			UpdateRequestIndustry();
		}

		// debug
		if (mDebugTensionTime != null) {
			// The debug text shows the time left until the next tension interval.
			DateTime restTime = mStatus.lastTensionTime.AddHours(GameParameter.MonsterTensionUpdateIntervalTime);
			diff = restTime - DateTime.Now;
			mDebugTensionTime.Text = string.Format("Tension: {0:D2}:{1:D2}:{2:D2}", (int)diff.TotalHours, diff.Minutes, diff.Seconds);
		}
	}

	/// <summary>
	/// Walks toward the edge it faces, between -0.4 and half the floor width, and flips on reaching
	/// either edge. The walk is paused during raids, while stopped, and during send-out or
	/// evolution.
	/// </summary>
	void Move () {
		if (isRaid) {
			return;
		}
		if (isMove && !IsProduction()) {
			float right = FloorManager.FloorWidth * 0.5f;	// メインフロアに収まるように
			float left = -0.4f;								// キャラサイズ1個分オフセットされたサイズ

			float target;
			if (IsRight()) {
				target = right;
			} else {
				target = left;
			}

			Vector3 pos = myTransform.localPosition;
			pos.x = Mathf.MoveTowards(pos.x, target, MoveSpeed(Tension) * Time.deltaTime);

			if (pos.x <= left || pos.x >= right) {
				Flip();
			}
			myTransform.localPosition = pos;
		}
	}

	/// <summary>
	/// Speed per tension level, in local units per second; tension 3 walks six times as fast as
	/// tension 0.
	/// </summary>
	float MoveSpeed(int tension) {
		float speed = 0f;
		switch (Tension) {
		case 3: speed = 0.3f; break;
		case 2: speed = 0.2f; break;
		case 1: speed = 0.1f; break;
		case 0: speed = 0.05f; break;
		default:
			break;
		}
		return speed;
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 復帰時：不在中のうんちと幸福度の反映
	/// </summary>
	void Resume() {
		// Replays time spent away one tension interval at a time. Each step adds the droppings
		// spawned up to the step time and removes up to the auto-cleaning count, carrying unused
		// cleaning into the next step. The room is capped at 20, and what remains is added to the
		// dirt total subtracted from tension.
		if (!isResume) {
			return;
		}
		if (mRoomCtrl == null) {
			return;
		}

		int totalDirty = 0;
		int currentCount = mRoomCtrl.CountFeces();
		int fecesCount = currentCount;
		TimeSpan diff = DateTime.Now - mStatus.lastTensionTime;
		int hour = (int)diff.TotalHours;
		int interval = hour / GameParameter.MonsterTensionUpdateIntervalTime;
		int spawnCount = 0;
		int cleaningCount = mRoomCtrl.AutoCleaningCount;
		DateTime stepTime = mStatus.lastTensionTime;
		// For example, with 3 droppings present, cleaning 5 and 4 spawned in the first step, 7-5
		// leaves 2, the cleaning is used up, and 2 dirt is added.
		for (int i = 0; i < interval; i++) {
			stepTime = stepTime.AddHours(GameParameter.MonsterTensionUpdateIntervalTime);
			diff = stepTime - mStatus.lastSpawnTime;
			spawnCount = (int)(diff.TotalMinutes / mBaseData.spawnMinute);
			fecesCount += spawnCount;
			if (cleaningCount > 0) {
				fecesCount -= cleaningCount;
			}
			ZDLogger.DebugLog("Feces Count: " + fecesCount);
			if (fecesCount < 0) {
				// 掃除しきれなかった分は持ち越す
				cleaningCount = Mathf.Abs(fecesCount);
				fecesCount = 0;
			} else {
				cleaningCount = 0;
				if (fecesCount > 20) {
					fecesCount = 20;
				}
				totalDirty += fecesCount;
			}
			// Advancing both times to the step time makes the next step count only its own spawns,
			// and leaves the partial interval to UpdateTension.
			mStatus.lastSpawnTime = stepTime;
			mStatus.lastTensionTime = stepTime;
		}
		mRoomCtrl.AutoCleaningCount = cleaningCount;
		ZDLogger.DebugLog("AutoCleaningCount: " + cleaningCount);
		ZDLogger.DebugLog(string.Format("Resume Name: {0:S} Total DirtyPoint: {1:D}", MonsterName, totalDirty));
		SubTensionPoint(totalDirty);

		// 増えた分だけうんちを配置
		if (fecesCount > currentCount) {
			// Only the net increase is placed, at most 20 at once.
			spawnCount = fecesCount - currentCount;
			if (spawnCount > 20) {
				spawnCount = 20;
			}
			for (int i = 0; i < spawnCount; i++) {
				int type = LotteryFeces();
				mRoomCtrl.PlacementFeces(type);
			}
		}
		isResume = false;
	}

	//  @brief 進化判定
    // @note 図鑑用に候補を受け取ります
	public MonsterData EvolutionLogic(ref int candIdx) {
		// Chooses the evolution destination and sets candIdx to its candidate slot. At rank 5 and
		// above, except the special id, the only destination is the final monster, and only when
		// the database allows it. If that flag is set but the data is missing, the normal rules
		// below apply.
		if (mBaseData.rank >= 5 && mBaseData.id != Constants.Monster.ValkyrieId) {
			bool finalMonsterEvolvable = CrazyTowerDatabaseHelper.Instance.IsFinalMonsterEvolvable();
			if (finalMonsterEvolvable) {
				int id = Constants.Monster.FinalMonsterId;
				MonsterData data = MonsterLibrary.GetData(id);
				if (data != null) {
					candIdx = Constants.Monster.FinalMonsterCandidateIndex;
					return data;
				}
			} else {
				candIdx = -1;
				return null;
			}
		}

		bool isPossible = false;
		MonsterData data_ = null;
		int evolId = 0;
		// コピー生成判定
		evolId = mBaseData.evolCandidates[4];
		// Slot 4 wins whenever it holds valid data and the monster has answered at most one
		// request.
		data_ = MonsterLibrary.GetData(evolId);
		if (data_ != null) {
			if (RequestHelpCount <= 1) {
				candIdx = 4;
				return data_;
			}
		}
		// 進化判定
		if (!isPossible) {
			int evolType = -1;
			int evolPoint = 0;
			// The strictly-greater test keeps the earlier slot on ties, so points {2,5,5,0} choose
			// slot 1. With every point zero no slot is chosen, and slot 5 is used.
			for (int i = 0; i < 4; i++) {
				if (evolPoint < mStatus.evolPoint[i]) {
					evolPoint = mStatus.evolPoint[i];
					evolType = i;
				}
			}
			ZDLogger.DebugLog("EvolutionType: " + evolType);
			if (evolType >= 0) {
				evolId = mBaseData.evolCandidates[evolType];
				data_ = MonsterLibrary.GetData(evolId);
				isPossible = true;
				candIdx = evolType;
			}
		}

		// 突然変異体判定
		if (!isPossible) {
			evolId = mBaseData.evolCandidates[5];
			candIdx = 5;
			data_ = MonsterLibrary.GetData(evolId);
			if (data_ == null) {
				ZDLogger.DebugLog("There is no possible evolution.", ZDLogger.ELog.eError);
			}
		}

		return data_;
	}


	// パラメータ登録
	void UpdateParameter() {
		// Loads the growth table named by the base data and raises each of the four industries as
		// far as its stored growth experience allows.
		string name = mBaseData.GrowthTableName;
		Hashtable hash = LoadExpTable(name);
		if (hash != null) {
			ZDLogger.DebugLog(hash.ToString());
			for (int i = 0; i < 4; i++) {
				LevelupParameter(hash, i, mStatus.industry[i]+1);
			}
		}
	}

	// パラメータ検定
	void LevelupParameter(Hashtable hash, int i, int key) {
		// The table is keyed by the next industry level as a string; each step pays that level's
		// cost from growthExp and recurses to the next level. With growthExp 50 and costs 20 then
		// 40, one level is gained and 30 remains, and keys from 100 up stop the climb.
		string[] values = {"mFood","mEntertainment","mService","mRetail"};
		if (key >= 100) {
			ZDLogger.DebugLog("Max Parameter: " + key);
			return;
		}

		Hashtable tmp = (Hashtable)hash[key.ToString()];
		if (tmp != null) {
			int exp = (int)tmp[values[i]];
			if (exp <= mStatus.growthExp[i]) {
				int prev = mStatus.growthExp[i];
				mStatus.growthExp[i] -= exp;
				mStatus.industry[i]++;
				mLevelUpParameters[i]++;
				ZDLogger.DebugLog("Levelup: " + prev + "→" + mStatus.growthExp[i]);
				// 再帰
				LevelupParameter(hash, i, mStatus.industry[i] + 1);
			} else {
				// 遷移終了
				ZDLogger.DebugLog("None Levelup: " + mStatus.growthExp[i] + "/" + exp);
			}
		} else {
			ZDLogger.DebugLog("Missing Record: " + key, ZDLogger.ELog.eError);
		}
	}

    /// <summary>
    /// Reads Resources/Table/&lt;name&gt; as JSON; returns null when the asset is missing.
    /// </summary>
    Hashtable LoadExpTable(string _name) {
		string path = "Table/" + _name;
		TextAsset tab = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		if (tab != null)
		{
			return BriterenJsonDecoder.JsonDecode(tab.text) as Hashtable;
		} else {
			ZDLogger.DebugLog("Missing File: " + path, ZDLogger.ELog.eWarning);
		}

		return null;
	}


	void UpdateFloorName(int level, string name) {
		if (mRoomCtrl != null) {
			mRoomCtrl.SetFloorName(string.Format("Lv.{0:D} {1:S}", level, name), Color.white);
		}
	}

	// Load
	IEnumerator LoadModel(int id, bool drawErrorDialogFlag = false, bool createObjectFlag = true) {
		// Keeps IsLoading set for the whole load so callers can poll it. Id 0 is loaded as 1, and
		// the bundle name pads the id to two digits, so id 7 becomes P_Monster07. IsModelLoad is
		// set on success even when no object is created.
		IsLoading = true;
		IsModelLoad = false;
		
		if(id == 0){
			id = 1;
		}
		
		string path = string.Format("P_Monster{0:D2}", id);
		BriterenPatchManager.Instance.LoadAssetBundleObject(gameObject, path, false, true);
		// Polls once per frame end until the bundle request finishes.
		while(!BriterenPatchManager.Instance.IsDoneAssetBundleObject(path)) {
			yield return new WaitForEndOfFrame();
		}
		BriterenPatchManager.ResultCode result_code = BriterenPatchManager.Instance.CheckAssetBundleObject(path);
		if(result_code == BriterenPatchManager.ResultCode.Success){
			// 時間のかかる処理
			if (createObjectFlag) {
				GameObject obj = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, path) as GameObject;
				mModelObject = null;
				if(obj){
					mModelObject = Instantiate(obj, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
				}
			if (mModelObject != null) {
					mModelTransform = mModelObject.transform;
					mModelTransform.parent = myTransform;
					mModelTransform.localPosition = Vector3.zero;
					mRootTransform = mModelTransform.Find("root");

					Quaternion quat = mModelTransform.localRotation;
					Vector3 rot = quat.eulerAngles;
					// The facing is read from the model's own rotation: a y angle of 0 means
					// facing right.
					if (rot.y == 0f) {
						mDirection = EDirection.eRight;
					} else {
						mDirection = EDirection.eLeft;
					}

					myAnimation = mModelObject.GetComponent<MonsterAnimation>();
					if (myAnimation == null) {
						myAnimation = mModelObject.AddComponent<MonsterAnimation>();
					}
					if(myAnimation != null){
						myAnimation.SetupController(this);
					}

					mRequestPoint = mModelTransform.Find("RequestPoint");
				}
			}
			IsModelLoad = true;
		} else {
			Debug.LogError("PetDownloadError ");
			if (drawErrorDialogFlag == true) {
				CallPopUpMenu(Constants.PatchPopupState.PPS_PATCH_ERROR);
			}
		}
		// Cleared on success and failure alike, which ends the callers' wait loops.
		IsLoading = false;
	} // coroutine LoadModel()

	// # GET
	public int MonsterId {	get{return mStatus.id;}	}
	public bool IsEgg {	get{return mStatus.isEgg;}	}
	public String RaceName {
		get {
			if (mBaseData != null) {
				return mBaseData.RaceName;
			}
			return string.Empty;
		}
	}
	public int Level {	get{return mStatus.level;}	}
	/// <summary>
	/// Debug-only level change: it skips exp, parameter growth and saving, and stops at MAX_LEVEL.
	/// </summary>
	public void LevelUp () { // ステータス画面でのデバッグメニュー用
		if (mStatus.level < MAX_LEVEL) {
				mStatus.level++;
		}
		UpdateFloorName(mStatus.level, mStatus.name);
	}

	/// <summary>
	/// Debug-only level change that does not go below 1.
	/// </summary>
	public void LevelDown() {
		if (mStatus.level > 1) {
				mStatus.level--;
		}
		UpdateFloorName(mStatus.level, mStatus.name);
	}

	/// <summary>
	/// Each rename refreshes the floor label and saves the status.
	/// </summary>
	public string MonsterName
	{
		get{return mStatus.name;}
		set{
			ZDLogger.DebugLog("MonsterName: " + mStatus.name + " → " + value);
			mStatus.name = value;
			UpdateFloorName(mStatus.level, mStatus.name);

			CrazyTowerDatabaseHelper.Instance.UpdateMonsterStatus(mStatus, mFloorId);
		}
	}
	/// <summary>
	/// 0 without base data; OnApplicationQuit and OnApplicationPause rely on this to skip saving.
	/// </summary>
	public int Rank	{
		get {
			return (mBaseData != null)? mBaseData.rank : 0;
		}
	}
	public int MaxHp {
		get {
			int val = 0;
			if (mBaseData != null) {
				val = mBaseData.baseHp;
			}
			return val;
		}
	}
	
	// フロアバブルに設定するレベルに反映させるパラメータをギスギスさせたのでロジック修正
	public int IndutryValue(int i) {
		// Base value plus grown value, capped at the base data maximum: base 3, grown 5 and max 6
		// give 6. Returns 0 without base data.
		int val = 0;
		if (mBaseData != null) {
			val = mBaseData.baseIndustry[i] + mStatus.industry[i];
			if (val > mBaseData.maxIndustry[i]) {
				val = mBaseData.maxIndustry[i];
			}
		}
		return val;
	}
	/// <summary>
	/// Returns the four capped industry values in slot order.
	/// </summary>
	public int[] IndustryValues() {
		int[] baseValues = new int[4];
		for (int i = 0; i < baseValues.Length; i++) {
			baseValues[i] = IndutryValue(i);
		}

		return baseValues;
	}
	
	public int GrowthIndutryValue(int i) {
		return mStatus.industry[i];
	}

	public int MaxIndutry(int i) {
		return (mBaseData != null)? mBaseData.maxIndustry[i] : 0;
	}
	/// <summary>
	/// Exp 30 of a 120 threshold gives 0.25; returns 0 when there is no positive threshold.
	/// </summary>
	public float ExpRatio {
		get {
			if (mBaseData != null) {
				int nextLevelExp = mBaseData.NextExp(mStatus.level);
				if (nextLevelExp > 0) {
					return (float)mStatus.exp / (float)nextLevelExp;
				}
			}
			return 0f;
		}
	}

	/// <summary>
	/// Experience still missing for the next level.
	/// </summary>
	public int NextLevelExp {
		get{
			if (mBaseData != null) {
				int nextLevelExp = mBaseData.NextExp(mStatus.level);
				return nextLevelExp - mStatus.exp;
			}
			return 0;
		}
	}

	public int NextLevelExpMax {
		get{
			if (mBaseData != null) {
				return mBaseData.NextExp(mStatus.level);
			}
			return 0;
		}
	}

	public int GetNextLevelExpMax(int level) {
		if (mBaseData != null) {
			return mBaseData.NextExp(level);
		}
		return 0;
	}
	
	/// <summary>
	/// One jewel per started 20 minutes of remaining rest. 45 minutes 30 seconds left gives 45/20 =
	/// 2, plus 1 for the remainder, for 3; exactly 40 minutes gives 2, and no rest left gives 0.
	/// </summary>
	public int FitnessJewel {
		get {
			TimeSpan diff = mStatus.restTime - DateTime.Now;
			int remine = (int)diff.TotalMinutes;
			if (remine < 0) {
				remine = 0;
			}
			
			int jewel = remine / 20;
			if ((remine % 20 > 0) || (diff.Seconds > 0)) {
				jewel++;
			}

			return jewel;
		}
	}

	public int TensionPoint
	{
		get{return mStatus.tensionPoint;}
		set{mStatus.tensionPoint = value;}
	}
	public int Tension
	{
		// The thresholds come from Constants.Monster; a point count at or above the high threshold
		// but below the super-high one gives level 2.
		get { // 0 : Low 1 : Normal 2 : High 3 : SuperHigh
			int level = 0;
			if (mStatus.tensionPoint >= Constants.Monster.TensionPointSuperHigh) {
				level = 3;
			} else if (mStatus.tensionPoint >= Constants.Monster.TensionPointHigh) {
				level = 2;
			} else if (mStatus.tensionPoint >= Constants.Monster.TensionPointNormal) {
				level = 1;
			} else {
				level = 0;
			}
			return level;
		}
	}
	public string TensionName
	{
		get {
			string name = string.Empty;
			switch (Tension) {
			case 3: name = "SuperHigh"; break;
			case 2: name = "High"; break;
			case 1: name = "Normal"; break;
			case 0: name = "Low"; break;
			default: break;
			}
			return name;
		}
	}

	public string TensionIconName {
		get {
			return string.Format("tension{0:D}s", Tension);
		}
	}

	/// <summary>
	/// Clamps to 0-300 and refreshes the room: 290 + 20 stores 300, and 5 - 10 stores 0.
	/// </summary>
	public void SetTensionValue(int tension) {
		mStatus.tensionPoint = Math.Min(Math.Max(tension, TENSION_MIN), TENSION_MAX);

		if (mRoomCtrl != null) {
			mRoomCtrl.UpdateTension(TensionIconName, Tension, TensionPoint, TENSION_MAX);
		}
	}
	public void AddTensionPoint(int point)
	{
		if (point == 0) {
			return;
		}
		SetTensionValue(mStatus.tensionPoint + point);
	}
	public void SubTensionPoint(int point)
	{
		if (point == 0) {
			return;
		}
		SetTensionValue(mStatus.tensionPoint - point);
	}

	public int Exp {get{return mStatus.exp;}}
	/// <summary>
	/// totalExp receives the full amount while exp is capped at the current threshold, as in
	/// OnRaidExpGet.
	/// </summary>
	public void AddExp (int value) {
		mStatus.exp += value;
		mStatus.totalExp += value;

		// 端数処理:次のレベルを超えないように
		if (mBaseData != null) {
			int nextLevelExp = mBaseData.NextExp(mStatus.level);
			if (nextLevelExp > 0) {
				if (mStatus.exp > nextLevelExp) {
					mStatus.exp = nextLevelExp;
				}
			}
		}
	}
	/// <summary>
	/// Both counters are floored at zero independently.
	/// </summary>
	public void SubExp (int value) {
		mStatus.exp -= value;
		if (mStatus.exp < 0) {
			mStatus.exp = 0;
		}
		mStatus.totalExp -= value;
		if (mStatus.totalExp < 0) {
			mStatus.totalExp = 0;
		}
	}
	public String Comment {
		get{return (mBaseData != null)? mBaseData.Comment : string.Empty;}
	}
	
	/// <summary>
	/// Returns an empty string for request types outside 1-4.
	/// </summary>
	public string RequestIndustryName
	{
		get{
			string name = string.Empty;
			switch(mStatus.requestIndustryType){
			case 1: name = "食品"; break;
			case 2: name = "エンタメ"; break;
			case 3: name = "サービス"; break;
			case 4: name = "小売り"; break;
			}
			return name;
		}
	}
	public int[] EvolutionPoint {get{return mStatus.evolPoint;}}
	public void AddEvolutionPoint(int index, int value) {
		mStatus.evolPoint[index] += value;
	}
	/// <summary>
	/// Floored at zero.
	/// </summary>
	public void SubEvolutionPoint(int index, int value) {
		mStatus.evolPoint[index] -= value;
		if (mStatus.evolPoint[index] < 0) {
			mStatus.evolPoint[index] = 0;
		}
	}
	public int[] GrowthExp {	get{return mStatus.growthExp;}	}
	public void AddGrowthExp(int index, int value) {
		mStatus.growthExp[index] += value;
		mStatus.totalGrowthExp[index] += value;
	}
	public void SubGrowthExp(int index, int value) {
		mStatus.growthExp[index] -= value;
		if (mStatus.growthExp[index] < 0) {
			mStatus.growthExp[index] = 0;
		}
		mStatus.totalGrowthExp[index] -= value;
		if (mStatus.totalGrowthExp[index] < 0) {
			mStatus.totalGrowthExp[index] = 0;
		}
	}

	public int HelpCount {
		get {
			return mStatus.helpCount;
		}
	}
	
	public void AddHelpCount(int value) {
		mStatus.helpCount += value;
	}
	public void SubHelpCount(int value) {
		mStatus.helpCount -= value;
		if (mStatus.helpCount < 0) {
			mStatus.helpCount = 0;
		}
	}
	
	public int RequestHelpCount {
		get {
			return mStatus.requestHelpCount;
		}
	}
	
	public void AddRequestHelpCount(int value) {
		mStatus.requestHelpCount += value;
	}
	public void SubRequestHelpCount(int value) {
		mStatus.requestHelpCount -= value;
		if (mStatus.requestHelpCount < 0) {
			mStatus.requestHelpCount = 0;
		}
	}
	
	//--------------------------------------------------------------
	public void DisplaySwitch(Transform trans, int layer) {
		// Moves the monster under another transform and layer, such as a menu. Parent, position
		// and layer are saved first, and the whole hierarchy is relayered so every part renders on
		// the new layer. Nothing changes when the object is already on that layer.
		if (gameObject.layer == layer) {
			// 入れ替え不要
			return;
		}
		// === 以前の親情報を保存しておく ===
		mPrePositiont = myTransform.localPosition;
		mPreParent = myTransform.parent;
		mPreLayer = gameObject.layer;
	
		myTransform.parent = trans;
		myTransform.localPosition = new Vector3(0f, 0f, -0.5f);
		if(UIController.Instance.CurrentPanel == "PictureBookMonsterPanel"){
			myTransform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
		}else{
			myTransform.localScale = new Vector3(1f, 1f, 1f);
		}
		MoveToLayer(myTransform, layer);

		// 表示切り替え時は移動を止める
		isPreviousMove = isMove;
		// Works together with the IsMove setter, which refuses movement while the object is on the
		// UI layer.
		isMove = false;
	}

	/// <summary>
	/// Restores the saved parent, local position and layer, then the saved movement flag.
	/// </summary>
	public void UndoDisplay() {
		ZDLogger.DebugLog("UndoDisplay");
		myTransform.parent = mPreParent;
		myTransform.localPosition = mPrePositiont;
		MoveToLayer(myTransform, mPreLayer);

		// 止めた移動を再開
		isMove = isPreviousMove;
	}

	void MoveToLayer(Transform root, int layer) {
		root.gameObject.layer = layer;
		foreach(Transform child in root) {
			MoveToLayer(child, layer);
		}
	}

	//--------------------------------------------------------------
	public bool	IsRight()
	{
		return (mDirection == EDirection.eRight);
	}

	//--------------------------------------------------------------
	public void	Flip(bool isHorizontal = false) {
		// Toggles the root between 0 and 180 degrees about y, updates the direction and swaps the
		// reverse sprites. It also negates every local z under the root, so the depth order of the
		// parts mirrors with the facing; two flips restore it.
		if (mRootTransform != null) {
			Quaternion quat = mRootTransform.localRotation;
			Vector3 rot = quat.eulerAngles;
			if (rot.y <= 0f) {
				rot.y = 180f;
				mDirection = EDirection.eLeft;
			} else {
				rot.y = 0f;
				mDirection = EDirection.eRight;
			}
			quat.eulerAngles = rot;
			mRootTransform.localRotation = quat;

			FlipReserve(mDirection);

			FlipChildren(mRootTransform);
		}
	}

	//--------------------------------------------------------------
	void	FlipChildren(Transform root) {
		Vector3 pos = root.localPosition;
		pos.z *= -1f;
		root.localPosition = pos;
		foreach(Transform child in root) {
			FlipChildren(child);
		}
	}

	//--------------------------------------------------------------
	public void	DisplayColor(Color col) {
		SettingColor(mRootTransform, col);
	}
	
	/// <summary>
	/// Tints every sprite in the hierarchy, recursing through all children.
	/// </summary>
	void	SettingColor(Transform root, Color col) {
		if (root == null) return;

		tk2dSprite sp = root.GetComponent<tk2dSprite>();
		if (sp != null) {
			sp.color = col;
		}
		
		foreach(Transform child in root) {
			SettingColor(child, col);
		}
	}

	/// <summary>
	/// A point just above and in front of the model root; returns zero before the model loads.
	/// </summary>
	public Vector3 QuestionPosition() {
		if (!IsModelLoad) {	return Vector3.zero;	}
		Vector3 pos = mRootTransform.position;
		pos.y += 0.1f;
		pos.z -= 0.5f;
		return pos;
	}

	/// <summary>
	/// Entering turns the monster to face left with the wait_3 loop and stops Move. Leaving plays
	/// wait_0 and puts the monster back on its floor.
	/// </summary>
	public void RaidMode(bool flag) {
		isRaid = flag;
		if (flag) {
			if (myAnimation != null) {
				myAnimation.PlayAnimation("wait_3", UnityEngine.WrapMode.Loop, 1f);
			}
			if (IsRight()) {
				Flip();
			}
		} else {
			if (myAnimation != null) {
				myAnimation.PlayAnimation("wait_0", UnityEngine.WrapMode.Loop, 1f);
			}
			MonsterManager.PlacementFloor(mFloorId, gameObject, IsEgg);
		}
	}

	public void Attack(float attackSpeed) {
		if (myAnimation != null) {
			myAnimation.PlayAnimation("attack", UnityEngine.WrapMode.Once, attackSpeed);
			// The raid manager is notified when the animation reaches the bullet throw, not when
			// the attack starts.
			myAnimation.onThrowBullet = delegate()
			{
				RaidManager.Instance.OnMonsterAttack();
			};
		}
	}

	public void Spell() {
		if (myAnimation != null) {
			myAnimation.PlayAnimation("skill1", UnityEngine.WrapMode.Once, 1f);
			RaidManager.Instance.OnMonsterSpell();
		}
	}

	public void LifeZero() {
		if (myAnimation != null) {
			myAnimation.PlayAnimation("angry", UnityEngine.WrapMode.Loop, 1f);
		}
	}

	public UnityEngine.Animation GetAnimation() {
		return myAnimation.GetAnimation();
	}

	public void AfterRaidMode() {
		StartCoroutine(EndRaidModeProduction());
	}

	/// <summary>
	/// Same closing steps as EndFeedingProduction, run after a raid, with the breeding menu told
	/// when the level-up sequence starts and ends. It does not push a rest time to the room.
	/// </summary>
	IEnumerator EndRaidModeProduction() {
		if (isLevelUp) {
			if (mExpGauge != null) {
				mExpGauge.Value = 1f;
			}

			UpdateFloorName(mStatus.level, mStatus.name);
			UIBreedingModeMenu.Instance.StartLevelUpProduction();
			yield return StartCoroutine("LevelUpProduction");
			UIBreedingModeMenu.Instance.EndLevelUpProduction();
			if(IsReservedSkill()){
				yield return StartCoroutine("SkillSelect");
			}
		} else {
			if (mExpGauge != null) {
				mExpGauge.Value = ExpRatio;
			}
		}

		if (myAnimation != null) {
			string anim_name = string.Format("wait_{0:D}", Tension);
			ZDLogger.DebugLog(anim_name);
			myAnimation.PlayAnimation(anim_name, UnityEngine.WrapMode.Loop, 1f);
		}

		// 進化チェック
		if ((IsEvolution() && isLevelUp) && ((mStatus.level == mBaseData.evolLevel)
			                                     && mStatus.level > 1)) {
			PopUpData popup_data = PopUpLibrary.GetData("OpenEvolution");
			if (popup_data != null) {
				string title = LanguageLibrary.GetText(popup_data.Title);
				string message = string.Format(LanguageLibrary.GetText(popup_data.Text), mStatus.name, mBaseData.evolLevel);
				mPopup = UIController.Instance.CallPopUp(title, message, popup_data.Icon,
				                                         this, false, (int)EPopUp.eCheckEvolution, true, false);
			}
		} else {
			isFeedingProduction = false;
		}

		if ((mRoomCtrl != null) && !TutorialManager.IsFinish("t_BreedingHelp2")) {
			for (int i = 0; i < 20; i++) {
				mRoomCtrl.PlacementFeces(0);
			}
			TutorialManager.Instance.StartTutorial("t_BreedingHelp2");
		}
		
		isLevelUp = false;
		
		yield return null;
	} // coroutine EndRaidModeProduction()

	public Transform RequestPointTransform {
		get {
			return mRequestPoint;
		}
	}

	/// <summary>
	/// A reserved slot holds a skill id when positive; -1 marks an empty slot.
	/// </summary>
	public bool IsReservedSkill() {
		for(int i = 0; i < 5; i++) {
			if (mStatus.reservedSkillIds[i] > 0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// When nothing is cached, the last positive slot wins, so {-1,12,-1,30,-1} gives 30.
	/// </summary>
	public int NewSkillId() {
		if (mNewSkilId <= 0) {
			for (int i = 0; i < 5; i++) {
				if (mStatus.reservedSkillIds[i] > 0) {
					mNewSkilId = mStatus.reservedSkillIds[i];
				}
			}
		}
		return mNewSkilId;
	}

	public MonsterSkill Skill(int index) {
		int id = mStatus.skillIds[index];
		return MonsterSkillLibrary.GetData(id);
	}

	/// <summary>
	/// An index of -1 skips equipping and only clears the reservation. The first reserved slot
	/// holding the cached id is cleared, and the status is saved.
	/// </summary>
	public void LearningSkill(int index, int skillId) {
		// Sill割当時は、index=-1になる
		if ((index >= 0) && (skillId > 0)) {
			mStatus.skillIds[index] = skillId;
		}
		for (int i = 0; i < 5; i++) {
			if (mNewSkilId == mStatus.reservedSkillIds[i]) {
				mStatus.reservedSkillIds[i] = -1;
				break;
			}
		}
		mNewSkilId = -1;

		CrazyTowerDatabaseHelper.Instance.UpdateMonsterStatus(mStatus, mFloorId);
	}

	// スキル開花
	void FlashSkill(int level) {
		// For each of the three flash levels equal to the new level, the matching skill goes into
		// the first empty reserved slot and its flag is set on the base data. With all five slots
		// used, the skill is not reserved.
		ZDLogger.DebugLog("FlashSkill: " + level);
		for (int index = 0; index < 3; index++) {
			if (level == mBaseData.skillFlashLevel[index]) {
				for(int i = 0; i < 5; i++) {
					if (mStatus.reservedSkillIds[i] <= 0) {
						mStatus.reservedSkillIds[i] = mBaseData.skillIds[index];
						ZDLogger.DebugLog("ReservedSkillId: " + mStatus.reservedSkillIds[i]);
                        mBaseData.flags.skill[index] = true;
						break;
					}
				}
			}
		}
	}

	// スキル選択
	public IEnumerator	SkillSelect() {
		// Checks whether the new skill is already equipped, and unlocks it by its index in the
		// base data's skills (the last match, or -1 if none). It then waits for the skill menu or,
		// for a duplicate, returns to the feeding screen. Every reserved slot is cleared
		// afterwards.
		ZDLogger.DebugLog("SkillSelect");

		// finish監視を終了する
		UIController.Instance.CloseFeeding();

		// 現在のスキルと重複チェック
		int[] curSkills = Status.skillIds;
		int newSkillId = NewSkillId();
		for (int i = 0; i < curSkills.Length; i++) {
			if (newSkillId == curSkills[i]) {
				isSkillSelectDuplicated = true;
			}
		}

		// 0~4の何番目のスキルを開花したか確認。
		// UnlockMonsterSkillを使って送り出し画面でのみ解放フラグを立てる。
		int openMonSkillIdx = -1;
		for (int i = 0; i < mBaseData.skillIds.Length; i++) {
			if (mBaseData.skillIds[i] == newSkillId) {
				openMonSkillIdx = i;
			}
		}
		CrazyTowerDatabaseHelper.Instance.UnlockMonsterSkill(Status.id, openMonSkillIdx);

		// スキル重複しているかどうか
		if (!isSkillSelectDuplicated) {
			// スキル装備メニューを表示する
			UIController.Instance.CallMenu("SkillSelectMenuPanel",
			                               mFloorId,
			                               false,
			                               true,
			                               true);
			// Polls each frame until the menu closes.
			while(UIController.IsOpenMenu) {
				yield return null;				
			}
		} else {
			// 現在の装備画面に戻る
			UIController.Instance.FeedingMode(mFloorId, null, this);
		}

		// reservedSkillをクリア
		for (int i = 0; i < Status.reservedSkillIds.Length; i++) {
			Status.reservedSkillIds[i] = -1;
		}
		mNewSkilId = -1;

		isSkillSelectDuplicated = false;
		yield return null;
	}

	public MonsterSkill SupportSkill() {
		int id = mStatus.supportSkillId;
		return MonsterSkillLibrary.GetData(id);
	}

	// 退化
	public bool Degeneration() {
		// Replaces the base data with entry 0 and a fresh status that keeps only the name,
		// tension, tension time, growth experience, skills and industry levels; level, exp and
		// evolution points start over. The room is then re-linked and the model reloaded with
		// walking.
		mBaseData = MonsterLibrary.GetData(0);
		string name = mStatus.name;
		int tension = mStatus.tensionPoint;
		DateTime lastTensionTime = mStatus.lastTensionTime;
		int[] growthExp = mStatus.growthExp;
		int[] skills = mStatus.skillIds;
		int[] industry = mStatus.industry;

		mStatus = new MonsterStatus(mBaseData.id);
		mStatus.supportSkillId = mBaseData.supportSkillId;
		mStatus.name = name;
		mStatus.tensionPoint = tension;
		mStatus.lastTensionTime = lastTensionTime;
		mStatus.growthExp = growthExp;
		mStatus.skillIds = skills;
		mStatus.industry = industry;
		if (mRoomCtrl != null) {
			mRoomCtrl.SettingMonster(this, true);
		}
		ChangeModel(false, true);

		return true;
	}

	// @brief ポップアップメニューを表示します
	public void	CallPopUpMenu(Constants.PatchPopupState popupState) {
	}

	/// <summary>
	/// Adds or removes a text object that shows the time to the next tension update. The debug flag
	/// also lets Feeding proceed without an active floor.
	/// </summary>
	public void DebugMode (bool flag) {
		if (flag) {
			GameObject obj = new GameObject("DebugTensionTime");
			if (obj != null) {
				obj.transform.parent = myTransform;
				obj.transform.localPosition = new Vector3(0f, 0f, -0.1f);
				SpriteText text = obj.AddComponent<SpriteText>();
				if (text != null) {
					text.SetCharacterSize(0.05f);
					text.SetAnchor(SpriteText.Anchor_Pos.Middle_Center);
					mDebugTensionTime = text;
				}
			}
		} else {
			if (mDebugTensionTime != null) {
				Destroy(mDebugTensionTime.gameObject);
			}
		}
		isDebug = flag;
	}
	
	public void DebugSpawnFeces (int color_type) {
		if (mRoomCtrl != null) {
			mRoomCtrl.PlacementFeces(color_type);
		}
	}

	/// <summary>
	/// Applies one tension interval immediately, using DirtyPoint(0).
	/// </summary>
	public void DebugUpdateTension () {
		int dirtyPoint = 0;
		for (int i = 1; i > 0; i--) {
			dirtyPoint += mRoomCtrl.DirtyPoint(i - 1);
		}
		
		int tension = mStatus.tensionPoint;
		
		SubTensionPoint(dirtyPoint);
		
		ZDLogger.DebugLog(string.Format("UpdateMonsterTension {0:D} → {1:D}", tension, mStatus.tensionPoint));
		
		mStatus.lastTensionTime = DateTime.Now;
		
		if (mRoomCtrl != null) {
			mRoomCtrl.UpdateTension(TensionIconName, Tension, TensionPoint, TENSION_MAX);
		}
		
		UpdateRequestIndustry();
	}

	public System.Collections.ArrayList GetAnimationNameList() {
		if (myAnimation != null) {
			return myAnimation.AnimationNameList;
		}
		return null;
	}

	/// <summary>
	/// Makes rest end ten seconds from now.
	/// </summary>
	public void DebugRestTime() {
		DateTime now = DateTime.Now;
		mStatus.restTime = now.AddSeconds(10);
		if (mRoomCtrl != null) {
			mRoomCtrl.SettingRestTime(mStatus.restTime);
		}
	}

	public void SaveMonster() {
		CrazyTowerDatabaseHelper.Instance.UpdateMonsterStatus(mStatus, mFloorId);
	}

	public void SetSkill(int idx, int id) {
		mStatus.skillIds[idx] = id;
	}

	public void SetSupportSkill(int id) {
		mStatus.supportSkillId = id;
	}

	#region REVERSE

	/// <summary>
	/// For each model transform whose name matches a ReversePoint entry and has a sprite, records
	/// its current sprite id and the sprite named at the same index in ReverseSpriteId. Skipped
	/// when the base data does not use reversing.
	/// </summary>
	void SetReverseInfo() {
		if (mBaseData == null || mModelObject == null) {
			return;
		}

		if (!mBaseData.IsReverse) { return; } 

		reverseInfoList.Clear();
		var allTransform = mModelObject.transform.GetComponentsInChildren<Transform>();
		if (allTransform == null) {
			return;
		}

		foreach (var pointAllTransform in allTransform) {
			for (int i = 0; i < mBaseData.ReversePoint.Length; i++) {
				if (pointAllTransform.name != mBaseData.ReversePoint[i]) {
					continue;
				}

				var sprite = pointAllTransform.GetComponent<tk2dSprite>();
				if (sprite == null) {
					continue;
				}

				var reserveInfo = new ReverseInfo();

				reserveInfo.sprite = sprite;
				reserveInfo.baseSpriteId = sprite.spriteId;
				reserveInfo.reverseSpriteId = sprite.GetSpriteIdByName(mBaseData.ReverseSpriteId[i]);
				
				reverseInfoList.Add(reserveInfo);
			}
		}
	}

	/// <summary>
	/// Facing right restores the recorded base sprite ids; facing left uses the reverse ones.
	/// </summary>
	void FlipReserve(EDirection direction) {
		if (mBaseData == null || mModelObject == null) {
			return;
		}

		if (!mBaseData.IsReverse) { return; } 

		foreach (var pointFlip in reverseInfoList) {
			if (direction == EDirection.eRight) {
				pointFlip.sprite.spriteId = pointFlip.baseSpriteId;
			} else {
				pointFlip.sprite.spriteId = pointFlip.reverseSpriteId;
			}
		}
	}
	#endregion

}
