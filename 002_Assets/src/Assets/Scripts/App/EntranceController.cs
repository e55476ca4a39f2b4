/*
 * Drives the entrance floor: the slot machine, the visitors it produces, and their handoff to the
 * elevator. A spin is allowed only when no menu is open, the tower has a floor besides the
 * entrance, and no visitor or elevator trip is in progress. After a spin, AddVisitor collects
 * visitor types and CallVisitorCoroutine spawns them with target floors. Update then waits until
 * the tracked avatar stands on the elevator, hands it to ElevatorController through ElvRide and
 * Go, and resets the slot once the elevator is idle. Auto play repeats spins from Update while
 * AutoPlaySlotCount stays above zero.
 */
using UnityEngine;
using System.Collections;

public class EntranceController : FloorController 
{
	static EntranceController self;

	public ElevatorController elvCtrl;
	public Transform[] appearancePoint;
	Slot slot;
	public tk2dSprite	lineLockUp;							// ライン解放ロック表示（上）
	public tk2dSprite	lineLockDown;						// ライン解放ロック表示（下）
	public tk2dSprite	frontL;
	public tk2dSprite	frontR;

	GameObject avatarObject;
	AvatarController avatarCtrl;
	int visitorCount;
	/// <summary>
	/// These hold at most ten visitors per spin. An eleventh AddVisitor throws
	/// IndexOutOfRangeException.
	/// </summary>
	int[] vipTypeList = new int[10];
	int[] floorList = new int[10];
	bool isCallVisitor;
	bool isResetSlot;
	int preSlotLevel;
	public bool isAutoPlay;

	public static readonly float FocusPosY = 0.7f;

	#region base method
	public static EntranceController Instance
	{
		get {
			return self;
		}
	}

	public GameObject SlotObject
	{
		get {
			return slot.gameObject;
		}
	}
	
	override protected void Awake()
	{
		// The static slot is set before base.Awake, so Instance is usable during the base setup.
		// OnDestroy clears it.
		if (self == null) {
			self = this;
		}
		base.Awake();
	}

	void OnDestroy()
	{
		self = null;
	}
	
	#endregion

	void Start()
	{
		if (elvCtrl == null) {
			// When no controller is assigned, the slash in the name limits the search to a root
			// object.
			GameObject elv = GameObject.Find("/ElevatorController");
			if (elv != null) {
				elvCtrl = elv.GetComponent<ElevatorController>();
			}
		}

		if (slot == null) {
			GameObject mySlot = Instantiate(Resources.Load("Slot")) as GameObject;
			if (mySlot != null) {
				mySlot.transform.parent = myTransform;
				mySlot.transform.localPosition = new Vector3(0f, 0.42f, 0.1f);
				slot = mySlot.GetComponent<Slot>();
				slot.Setup(this);
			}
		}
		InitSprite(false);
		GetSpriteSize();
		InitButton(width, height);
		preSlotLevel = 0;
		UpdateLineLock(myAppData.SlotLevel);
		elvCtrl.Hide(true);
		// The elevator stays hidden until t_Sellstart is done. During t_Slothowto it is shown but
		// the slot is not played, and the tutorial points at the slot.
		if (TutorialManager.IsFinish("t_Sellstart")) {
			if (TutorialManager.IsFinish("t_Slothowto")) {
				slot.Play();
				elvCtrl.Hide(false);
			}
			else {
				elvCtrl.Hide(false);
				TutorialManager.Instance.StartTutorial("t_Slothowto", slot.gameObject);
			}
		}

		if( floorName != null )
		{
			floorName.Text	= LanguageLibrary.GetText("EntranceLabel");
		}
	}
	
	void Update()
	{
		// Runs before the friend-tower return, so lock sprites stay current while visiting too.
		UpdateLineLock(myAppData.SlotLevel);
		if(isFriendTower)
		{
			return;
		}

		// Recomputed every frame, so a spin request is only honoured when the conditions hold
		// right now.
		myAppData.IsPlaySlot = CheckPlaySlot();
		UpdateFloorButton();

		//バトル・レイドモードの時には処理させない
		if(myAppData.IsBattleMode() || myAppData.IsRaidMode()) {
			return;
		}

		//ユーザーが押したor裏モードの時	スロットを回す
		if(myAppData.IsPlaySlot && isAutoPlay && myAppData.AutoPlaySlotCount > 0) {
			// For example, a count of 3 gives three spins, each on a later frame where spinning is
			// allowed. Reaching 0 turns auto play off.
			PlaySlot ();
			
			//スロットを回すカウント
			myAppData.AutoPlaySlotCount--;

			//規定回数スロットを回したら裏モード解除
			if(myAppData.AutoPlaySlotCount <= 0) {
				isAutoPlay = false;
			}
		}
		
		if (isCallVisitor && visitorCount > 0) {
			//avatarCtrl.IsInElevator　＝　エレベーターの上に乗っているか？
			if (avatarCtrl != null) {
				//エレベーターの上に乗っているかどうかのチェック
				if ( avatarCtrl.IsInElevator ) {
					// A target floor of 0 means the visitor does not ride. The tracked avatar is
					// still released, so the slot can reset.
					if ( floorList[0] != 0 )
					{
						elvCtrl.ElvRide(avatarObject, floorList[0], vipTypeList[0]);
						elvCtrl.Go(isAutoPlay);
					}
					avatarObject = null;
				} else {
					// アイテム落とす前に消えた
					if (avatarObject == null) {
						return;
					}
					// 消えてたらアイテム落とす処理はすっ飛ばす
					if (!avatarObject.active) {
						// An avatar deactivated before boarding is dropped without a ride, and
						// that may start the t_VIPWithout help.
						avatarObject = null;
						if (!TutorialManager.IsFinish("t_VIPWithout")) {
							if (!TutorialManager.IsFinish("t_LuckyTime3") || TutorialManager.IsFinish("t_LuckyTime4")) {
								TutorialManager.Instance.StartTutorial("t_VIPWithout");
							}
						}
					}
				}
			}
			// Releasing the tracked avatar ends the visitor phase. The slot then resets only after
			// the elevator stops moving.
			if (avatarObject == null) {
				isCallVisitor = false;
				isResetSlot = true;
			}
		}
		if (slot != null && !elvCtrl.IsMove && !isCallVisitor && slot.IsStart && isResetSlot) {
			slot.Reset();
		}
	}

	void UpdateLineLock(int level)
	{
		// Lock sprites change only when the level changes. Level 2 hides the upper lock, level 3
		// hides both, and any other level shows both.
		if( lineLockUp != null && lineLockDown != null && preSlotLevel != level)
		{
			if(level == 2)
			{
				lineLockUp.Hide(true);
				lineLockDown.Hide(false);
			}
			else if(level == 3)
			{
				lineLockUp.Hide(true);
				lineLockDown.Hide(true);
			}
			else
			{
				lineLockUp.Hide(false);
				lineLockDown.Hide(false);
			}
			preSlotLevel = level;
			ZDLogger.DebugLog("Slot Level: " + level, ZDLogger.ELog.eNormal);
		}
	}
	
	#region tap floor button

	public override void TapFloorButton()
	{
		//バトルモードの時にはスロットタップさせない
		if(myAppData.IsBattleMode()) {
			return;
		}
		//レイドモードの時にはスロットタップさせない
		if(myAppData.IsRaidMode()) {
			return;
		}

		// While the slot how-to is pending, only a tap during that help counts. It finishes the
		// help and the tap goes on to spin. Other taps are ignored.
		if (!TutorialManager.IsFinish ("t_Slothowto")) {
			if (TutorialManager.Instance.IsCurrentHelp ("t_Slothowto")) {
				TutorialManager.Finish ("t_Slothowto"); 
				elvCtrl.Hide (false);
			} else {
				return;
			}
		}

		// After a successful spin the camera is stopped and moved to FocusPosY, so the slot stays
		// in view.
		if (PlaySlot()) {
			if(InputManipulation.Instance != null)
			{
				InputManipulation.Instance.stopCameraAndResetVariable();
			}
			InputManipulation.Instance.CompulsionMovePosition( FocusPosY );
		}
	}

	bool PlaySlot()
	{
		if (myAppData.IsPlaySlot) {
			isCallVisitor = false;
			if (slot != null) {
				// The slot level picks how many lines the spin uses, through GameParameter.
				int ejectNum = myAppData.SlotLevel;
				int effLine	= GameParameter.Instance.GetSlotEffectiveLine( ejectNum );
				slot.Spin(effLine);
				// Clearing the count makes the next AddVisitor calls fill the lists from index 0.
				visitorCount = 0;
				isResetSlot = false;

				CrazyTowerDatabaseHelper.Instance.PlaySlot();
			}
			myAppData.IsPlaySlot = false;
			return true;
		}
		return false;
	}

	bool CheckPlaySlot()
	{
		if (UIController.IsOpenMenu) {
			return false;
		}

		int floorCount = FloorManager.FloorCount;	// normal floor count
		if (floorCount <= 1) {						// only entrance
			return false;
		}

		if (isCallVisitor) {
			return false;
		}

		if (elvCtrl.IsMove) {
			return false;
		}
		
		if (slot.IsStart) {
			return false;
		}
		
		return true;
	}
	#endregion

	#region call visitor

	public void AddVisitor(int type)
	{
		// visitorCount is both the next free slot and the number of visitors queued.
		vipTypeList[visitorCount] = type;
		visitorCount++;
	}

	public void CallVisitor()
	{
		StartCoroutine("CallVisitorCoroutine");
	}
	
	public IEnumerator CallVisitorCoroutine()
	{
		// Polls every 0.1 s until avatar assets are loaded. If no asset object exists, it spawns
		// nothing and leaves isCallVisitor unchanged.
		while (AvatarManager.IsLoading) {
			yield return new WaitForSeconds (0.1f);
		}
		if (AvatarManager.assetObject == null) {
			yield break;
		}
		int floorNo = 0;
		avatarCtrl = null;
		// Walking from the last entry to the first leaves avatarObject and avatarCtrl on entry 0,
		// which is the visitor Update waits for and rides with floorList[0]. A cat entry ends the
		// loop, so it and every earlier entry get no visitor.
		for (int i = visitorCount - 1; i >= 0; --i) {
			int type = vipTypeList [i];
			if (type == 8)		// Cat
				break;

			// Type 2 is remapped here, so the Doctor branches in FloorLottery and CreateVisitor
			// never receive it from this loop.
			if (type == 2)		// Doctor
				type = 0;		// Normal Customer
		
			floorNo = FloorLottery (type);
			avatarObject = CreateVisitor (type, floorNo);
			floorList [i] = floorNo; 
			AnalyticManager.Instance.StoreVIPType (type); 
		}
		
		isCallVisitor = true;
	}
	
	int FloorLottery(int type)
	{
		int cnt = FloorManager.FloorCount;
		int floorNo = 0;
		switch (type) {
		case 0:		//	Normal Customer
		case 1:		//	Jewelry Customer
			// Random.Range with ints excludes the upper bound. With FloorCount 5 the floor is 1–4,
			// and the entrance is never chosen. Until the resident and staff tutorials are done,
			// the floor is forced to 1.
			floorNo = Random.Range (1, cnt);
			if (!TutorialManager.IsFinish("t_Slotresident") 
			    || !TutorialManager.IsFinish("t_Staff1")
			    || !TutorialManager.IsFinish("t_Staff2")
			    || !TutorialManager.IsFinish("t_Staff3")) {
				floorNo = 1;		// 住居１階
			}
			break;
		case 2:		//	Doctor
			floorNo = -1;	
			break;
		case 3:		//	Wholesaler
			floorNo = FloorManager.SearchMaxDeliveringTimeFloor();
			break;
		case 4:		//	Celebrity
			floorNo = FloorManager.SearchMaxStockFloor();
			break;
		case 5:		//	Real Estate Agent
			floorNo = FloorManager.SearchLeastStayFloor();
			break;
		case 6:		//	Thanks VIP
			floorNo = FloorManager.SearchLeastBuildingTimeFloor();
			break;
		case 7:		//	Trendy
			floorNo = FloorManager.SearchMaxTotalStockFloor();
			break;
		case 8:		//	Cat
			break;
		default:
			Debug.LogError("None VipType: " + type);
			break;
		}
		return floorNo;
	}
	
	GameObject CreateVisitor(int type, int floorNo)
	{
		// Visitors with a real target floor spawn at appearancePoint[0] and get the flag passed to
		// CreateVIP. Others use appearancePoint[1].
		bool black = floorNo > 0;
		
		GameObject visitor = null;
		//左の列が不透過左側(=true)
		switch (type) {
		case 0:		//	Normal Customer
			visitor = AvatarManager.CreateAvatar(true, 0);
			break;
		case 1:		//	Jewelry Customer
			visitor = AvatarManager.CreateVIP("Jeweler",black);
			break;
		case 2:		//	Doctor
			floorNo = -1;
			black = true;
			visitor = AvatarManager.CreateVIP("Doctor",black);
			break;
		case 3:		//	Wholesaler
			visitor = AvatarManager.CreateVIP("Cardboard",black);
			break;
		case 4:		//	Celebrity
			visitor = AvatarManager.CreateVIP("Celebrity",black);
			break;
		case 5:		//	Real Estate Agent
			visitor = AvatarManager.CreateVIP("Realtor",black);
			break;
		case 6:		//	Thanks VIP
			visitor = AvatarManager.CreateVIP("WorkCloth",black);
			break;
		case 7:		//	Trendy
			visitor = AvatarManager.CreateVIP("Reviewer",black);
			break;
		case 8:		//	Cat
			visitor = Instantiate(Resources.Load("AvatarRes/Cat")) as GameObject;
			break;
			
		default:
			Debug.LogError("Missing VIPType: " + type);
			break;
		}
		avatarCtrl = visitor != null ? visitor.GetComponent<AvatarController>() : null;
		if (visitor != null) {
			int idx = 0;
			if (!black) {
				idx = 1;
			}
			visitor.transform.position = appearancePoint[idx].position;
		}

		return visitor;
	}
	
	#endregion

	IEnumerator Focus()
	{
		// Waits for the tutorial window to close, then locks input while the camera eases to
		// FocusPosY.
		while (!TutorialManager.Instance.IsHiddenWindow) {
			yield return new WaitForSeconds(0.1f);
		}
		InfMobileInputManager.Instance.Disable();
		float targetY = FocusPosY;
		float yVelocity = 0f;
		Transform trans = Camera.main.gameObject.transform;
		if (trans != null) {
			while (true) {
				Vector3	pos	= trans.position;
				pos.y = Mathf.SmoothDamp(pos.y, targetY, ref yVelocity, 0.1f);
				trans.position = pos;
				// SmoothDamp with a 0.1 s smooth time runs until the vertical speed falls inside
				// ±0.025, and then input is re-enabled.
				if (yVelocity > -0.025f && yVelocity < 0.025f) {
					break;
				}
				yield return null;
			}
		}
		InfMobileInputManager.Instance.Enable();
		yield return null;
	}

	public GameObject StartTutorial()
	{
		slot.Play();
		StartCoroutine(Focus());
		return slot.gameObject;
	}
	
	public override void UpdateRank(int rank)
	{
		if(elvSpaceSprite != null)
		{
			// Rank 0 hides the elevator space sprite. Otherwise sprites are chosen by name, so
			// rank 2 uses "e_2", "left_2" and "right_2".
			if(rank == 0)
			{
				elvSpaceSprite.Hide(true);
			}
			else
			{
				elvSpaceSprite.spriteId = elvSpaceSprite.GetSpriteIdByName( "e_" + rank );
				elvSpaceSprite.Hide(false);
			}
		}
		
		if (frontL != null && frontR != null) {
			frontL.spriteId = frontL.GetSpriteIdByName( "left_" + rank );
			frontR.spriteId = frontR.GetSpriteIdByName( "right_" + rank );
		}
	}

	protected override void UpdateFloorButton()
	{
		if (mFloorButton != null) {
			if (myAppData.IsBattleMode()) {
				mFloorButton.Hide(true);
			}
			else if(myAppData.IsRaidMode()) {
				mFloorButton.Hide(true);
			}
			else {
				mFloorButton.Hide(false);
			}

			// Visibility is still set in feeding mode, but whether the button takes input is left
			// as it was.
			if (myAppData.IsFeedingMode()) {
				return;
			}
			// The button takes taps only while its culling point is on screen and no menu is open.
			if (cullingPoint.IsVisible() && !UIController.IsOpenMenu) {
				mFloorButton.controlIsEnabled = true;
			}
			else {
				mFloorButton.controlIsEnabled = false;
			}
		}
	}

	//エレベーターに乗っているお客のみを削除
	public void RemoveElvVisitor()
	{
		if( avatarObject != null )
		{
			Destroy( avatarObject );
		}
	}
}
