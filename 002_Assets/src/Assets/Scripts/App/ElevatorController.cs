/*
 * Moves one rider up to a target floor, applies that rider's reward or effect on arrival, then
 * brings the empty car back down to the entrance. A caller first hands over the avatar and its
 * target with ElvRide and then calls Go, which picks a frame-by-frame or an instant coroutine from
 * the elevator level. Both coroutines call ElvGetDown at the top, which runs vipEffect to grant
 * coins, jewels or floor effects, shows the arrival marquee and gives the avatar to the floor.
 * IsMove and MoveDirection expose the trip's progress, and CancelElevatorActivity can abort a trip
 * and suppress its reward.
 */
using UnityEngine;
using System.Collections;

public class ElevatorController : MonoBehaviour
{
	public static ElevatorController self;
	public Elevator elevator;
	GameObject avatarObject;
	int itemIndex = -1;
	public int vipType;
	int targetFloorNo;
	bool isMove;
	/// <summary>
	/// During unloading at the top floor, the coroutines also set this to 3.
	/// </summary>
	int moveDirection;	// 0:none 1:up 2:down
	ApplicationData myAppData;
	int	mGetJewel;
	/// <summary>
	/// Once set, a trip no longer focuses the camera on the car. It is set by a touch or by leaving
	/// normal mode.
	/// </summary>
	bool	isEndFocus;							// エレベーターフォーカス解除

	/// <summary>
	/// 強制的にエレベーター動作を停止する場合に使用する
	/// </summary>
	bool	forceToCancelElevator	= false;

	public static ElevatorController Instance
	{
		get {return self;}
	}

	public bool IsMove {
		get{ return isMove; }
	}

	public int MoveDirection {
		get { return moveDirection; }
	}
	
	public void Hide(bool _isHidden)
	{
		if (elevator) {
			elevator.Hide(_isHidden);
		}
	}

	/// <summary>
	/// エレベーターをアップグレードする関数
	/// </summary>
	/// <param name="level">サーバーから送られてきたエレベーターのレベル</param>
	public void UpgradeElevator(int level)
	{
		if (elevator != null) {
			elevator.UpgradeElevator(level);
		}
	}

	void Awake()
	{
		// The first instance to wake keeps the static slot, and later instances do not replace it.
		if (self == null) {
			self = this;
		}
		
		myAppData = ApplicationDataManager.AppData;
	}

	void Start()
	{
		if (elevator != null) {
			elevator.InitSetting(ApplicationDataManager.AppData.ElvLevel);
		}
	}

	void Update()
	{
		if (isMove && elevator != null) {
			// While a trip runs, a touch or leaving normal mode hands the camera back to the
			// player for the rest of that trip.
			if (InputManipulation.Instance.IsTouch || !myAppData.IsNormalMode()) {
				elevator.IsFocusCamera	= false;
				isEndFocus	= true;
			}
		}
	}
	
	/// <summary>
	/// ElvRide must run first, because this method starts moving toward targetFloorNo and needs
	/// elevator to be assigned.
	/// </summary>
	public void Go(bool isAutoPlay)
	{
		moveDirection = 0;
		isMove = true;
		if( !isAutoPlay )
		{
			isEndFocus	= false;
		}
		if (InputManipulation.Instance.IsTouch || !myAppData.IsNormalMode()) {
			isEndFocus	= true;
		}
		
		// Levels below 7 animate the car every frame. Level 7 and above use the instant variant.
		// Starting Move by name is what lets StopMoveCoroutine and CancelElevatorActivity stop it
		// with StopCoroutine("Move").
		if (elevator.mLevel < 7) {
			StartCoroutine("Move");
		} else {
			StartCoroutine(MoveInstantly());
		}
		
	}

	#region for friend
	
	public void SetFriendDisp()
	{
		elevator.Reset();
	}

	public void StopMoveCoroutine()
	{
		StopCoroutine("Move");
	}

	#endregion

	IEnumerator MoveInstantly()
	{
		if (elevator != null) {
			moveDirection = 1;
			// SetupMove returns the target height, and MoveUpInstantly uses it for the ascent.
			float targetY = elevator.SetupMove(targetFloorNo);
			if (!isEndFocus) {
				elevator.IsFocusCamera	= true;					// 移動時にフォーカスを掛ける（エレベータを最優先でフォーカスを掛ける）
			}

			//エレベータ移動中はバトル画面は出さない
			if(!myAppData.IsBattleMode() && !myAppData.IsRaidMode()) {
				// In battle or raid mode the ascent animation is skipped, but the rider still gets
				// off and the rewards still apply.
				yield return StartCoroutine(elevator.MoveUpInstantly(targetY));
			}

			moveDirection = 3;
			ElvGetDown();
			float waitTime = elevator.WaitTime;
			yield return new WaitForSeconds (0.7f);
			moveDirection = 2;

			elevator.SetupMove(0);
			if(!myAppData.IsBattleMode() && !myAppData.IsRaidMode()) {
				yield return StartCoroutine(elevator.MoveDownInstantly());
			}
			elevator.Reset();
		}
		moveDirection = 0;
		isMove = false;
		
		yield return null;
	}

	IEnumerator Move()
	{
		if (elevator != null) {
			//	上昇
			moveDirection = 1;
			elevator.SetupMove(targetFloorNo);
			if (!isEndFocus) {
				elevator.IsFocusCamera	= true;				// 移動時にフォーカスを掛ける（エレベータを最優先でフォーカスを掛ける）
			}

			// Elevator.IsMove stays true until the car reaches the height set by SetupMove. Each
			// frame advances the car one step, except during battle or raid, when the loop just
			// waits.
			while (elevator.IsMove) {
				//エレベータ移動中はバトル画面は出さない
				if(!myAppData.IsBattleMode() && !myAppData.IsRaidMode()) {
					elevator.Move();
				}
				yield return null;
			}
			
			//	着地
			moveDirection = 3;
			// Unloading happens before the wait, so the reward and the floor handover occur as
			// soon as the car arrives.
			ElvGetDown();
			float waitTime = elevator.WaitTime;
			yield return new WaitForSeconds (waitTime);
			moveDirection = 2;
			//	降下
			elevator.SetupMove(0);

			while (elevator.IsMove) {
				//エレベータ移動中はバトル画面は出さない
				if(!myAppData.IsBattleMode() && !myAppData.IsRaidMode()) {
					elevator.Move();
				}
				yield return null;
			}
			elevator.Reset();
		}
		moveDirection = 0;
		isMove = false;
		
		yield return null;
	}

	// エレベーターオブジェクト登録処理
	public void ElvRide(GameObject obj, int floorNo, int type)
	{
		if (obj == null) {
			return;
		}
		// The avatar is reparented to the car so it moves with it. The z of 0.1 keeps it drawn in
		// front of the elevator.
		avatarObject = obj;
		avatarObject.transform.parent = elevator.transform;
		Vector3	localPos = avatarObject.transform.localPosition;
		localPos.z = 0.1f;		// エレベータ前面に表示する為の調整
		avatarObject.transform.localPosition = localPos;
		targetFloorNo = floorNo;
		vipType = type;
	}

	// エレベーターオブジェクト登録解除処理
	void ElvGetDown()
	{
		// A cancel flag is used up by exactly one arrival. That arrival then grants nothing and
		// moves no avatar.
		if (forceToCancelElevator) {
			forceToCancelElevator = false;
			return;
		}

		// Rewards are applied here, even when the avatar has already been destroyed.
		bool isStayFloor = vipEffect(vipType);

		if (avatarObject == null ) {
			return;
		}
		FloorManager.Instance.LiveFloor(avatarObject, targetFloorNo, avatarObject.transform.position, true, isStayFloor, MoveTowerDimension.Instance.CurrentDimension);
		AvatarController avatarCtrl = avatarObject.GetComponent<AvatarController>();
		if (avatarCtrl != null) {
			avatarCtrl.PlayAnimation("getdown", false, 1.0f, WrapMode.Once);
			if (!isStayFloor) {
				//　エレベーターで移動してきたアバターがフロアに滞在しない場合のみコインエフェクト出す
				avatarCtrl.CoinEffect();
			}
		}
		avatarObject = null;
	}

	/// <summary>
	/// Returns false only for a normal customer, which does not stay on the floor and triggers the
	/// coin effect. Every other type, including unknown ones, returns true.
	/// </summary>
	bool vipEffect(int type)
	{
		bool isMove = true;
		ApplicationData myAppData = ApplicationDataManager.AppData;
		string	helpId = string.Empty;
		bool	isActive = true;				// お金を配置するかどうか

		switch (type) {
		case 0:		//	Normal Customer
			isMove = false;
			isActive = false;
			// Floor data ids are the floor number plus 10, so floor 3 reads id 13.
			int floorId = 10 + targetFloorNo;
			FloorData fd = FloorManager.GetFloorData (floorId);
			if (fd == null) {
				return false;
			}
			if (fd.IsResidential()) {
				ResidentialFloorData rfd = (ResidentialFloorData) fd;
				if (rfd.IsStay()){
					isActive = true;
				}
			}
			
			if (!TutorialManager.IsFinish ("t_Slotresident")) {
				TutorialManager.Instance.StartTutorial ("t_Slotresident");
			}
			if (!TutorialManager.IsFinish ("t_Staff2")) {
				TutorialManager.Finish ("t_Staff2");
			} else {
				if (!TutorialManager.IsFinish ("t_Staff3")) {
					TutorialManager.Finish ("t_Staff3");
				}
			}
			// A normal customer who does not stay pays per floor climbed. Floor 4, for example,
			// gives 4 × ElevatorCoin. A customer who stays on a residential floor gives no coins
			// and gets the arrival message instead.
			if (!isActive) {
				var coinAmount = targetFloorNo * GameParameter.ElevatorCoin;
				myAppData.AddCoin(coinAmount);			// 通常客を降ろしたら、落下低階分のゲーム内通貨を得られる
			}
			break;
		case 1:		//	Jewelry Customer
			// Integer division after adding 5: floor 0 gives 1 jewel, floor 4 gives 1 (9/5 = 1.8),
			// and floor 7 gives 2 (12/5 = 2.4).
			mGetJewel	= (int)((targetFloorNo + 5) / (float)5);
			myAppData.AddJewel(mGetJewel, -20);
			helpId = "t_VIPJewel";
			break;
		case 2:		//	Police
			break;
		case 3:		//	Wholesaler
			itemIndex = FloorManager.QuickMaxDelivering(targetFloorNo);
			helpId = "t_VIPWholesaler";
			break;
		case 4:		//	Celebrity
			itemIndex = FloorManager.QuickSellItem(targetFloorNo);
			helpId = "t_VIPCeleb";
			break;
		case 5:		//	Real Estate Agent
		{
			int vacant = FloorManager.Instance.GetBlankBed(targetFloorNo);
			// Each blank bed on the target floor gets a newly created resident, so the floor
			// becomes full.
			for (int i = 0; i < vacant; ++i) {
				GameObject visitor = AvatarManager.CreateAvatar(false, 0);
				FloorManager.Instance.LiveFloor(visitor, targetFloorNo, Vector3.zero, false, false, MoveTowerDimension.Instance.CurrentDimension);
			}
			helpId = "t_VIPRealEstate";
			break;
		}
		case 6:		//	Thanks VIP
			FloorManager.ShorteningBuild(targetFloorNo);
			helpId = "t_VIPBuilding";
			break;
		case 7:		//	Trendy
			FloorManager.QuickSelling(targetFloorNo);
			helpId = "t_VIPCharisma";
			break;
		case 8:		//	Cat
			isActive = false;
			break;
		default:
			isActive = false;
			Debug.LogError("VipEffect None VipType: " + type);
			break;
		}
		if (isActive) {
			ArrivalMessage(type);
		}
		// The type's help tutorial is suppressed only in the window where t_LuckyTime3 is finished
		// but t_LuckyTime4 is not.
		if (!TutorialManager.IsFinish(helpId) && !string.IsNullOrEmpty(helpId)) {
			if (!TutorialManager.IsFinish("t_LuckyTime3") || TutorialManager.IsFinish("t_LuckyTime4")) {
				TutorialManager.Instance.StartTutorial(helpId);
			}
		}
		// This is cleared only after ArrivalMessage has formatted the jewel count.
		mGetJewel = 0;
		return isMove;
	}

	public void ArrivalMessage(int type)
	{
		// The displayed floor is the index plus one, so targetFloorNo 3 shows as floor 4 in the
		// text.
		int floorId = 10 + targetFloorNo;
		FloorData fd = FloorManager.GetFloorData (floorId);
		if (fd == null) {
			return;
		}
		string messageFormat = string.Empty;
		int floorName = targetFloorNo + 1;

		ShopData sd = ShopLibrary.GetData (fd.FloorId);
		string sName = sd.GetName (MoveTowerDimension.Instance.CurrentDimension);
		// itemIndex keeps its last value (initially -1) until a wholesaler or celebrity arrival
		// updates it, and only those two messages use it.
		string complete = sd.GetItemName(itemIndex);
		switch (type) {
		case 0:		//	Normal Customer
			messageFormat = LanguageLibrary.GetText("Elv_Normal");
			messageFormat = string.Format(messageFormat, floorName, sName);
			break;
		case 1:		//	Jewelry Customer
			messageFormat = LanguageLibrary.GetText("Elv_Jewel");
			messageFormat = string.Format(messageFormat, mGetJewel);
			break;
		case 2:		//	Police
			messageFormat = LanguageLibrary.GetText("Elv_Police");
			break;
		case 3:		//	Wholesaler
			messageFormat = LanguageLibrary.GetText("Elv_Wholesaler");
			messageFormat = string.Format(messageFormat, sName, complete);
			break;
		case 4:		//	Celebrity
			messageFormat = LanguageLibrary.GetText ("Elv_Celeb");
			messageFormat = string.Format(messageFormat, sName, complete);
			break;
		case 5:		//	Real Estate Agent
			messageFormat = LanguageLibrary.GetText("Elv_RealEstate");
			messageFormat = string.Format(messageFormat, sName);
			break;
		case 6:		//	Thanks VIP
			messageFormat = LanguageLibrary.GetText("Elv_Building");
			messageFormat = string.Format(messageFormat, floorName);
			break;
		case 7:		//	Trendy
			messageFormat = LanguageLibrary.GetText("Elv_Charisma");
			messageFormat = string.Format(messageFormat, sName);
			break;
		case 8:		//	Cat
			break;
		default:
			Debug.LogError("VipEffect None VipType: " + type);
			break;
		}
		// Police text has no placeholders. A cat or an unknown type leaves the text empty, and
		// then no marquee appears.
		if (messageFormat != string.Empty) {
			UIController.Instance.SetMarquee(messageFormat);
		}
	}

	public void Focus()
	{
		if (elevator != null) {
			elevator.Focus();
		}
	}
	//ゲームスタート時のResetなどの時
	public void Reload()
	{
		// Start is rerun to reapply the saved elevator level, and any pending cancel is cleared.
		Start();
		forceToCancelElevator = false;
	}
	public void CancelElevatorActivity()
	{
		// The flag makes the next ElvGetDown skip rewards, even for a trip that finishes after
		// this call.
		forceToCancelElevator = true;
		if (avatarObject != null) {
			Destroy (avatarObject);
		}
		moveDirection = 0;
		isMove = false;
		StopCoroutine("Move");
	}
	// エレベーターの状態を見てエレベーターを再起動
	public void RecheckElvLevel()
	{
		Start();
	}
}
