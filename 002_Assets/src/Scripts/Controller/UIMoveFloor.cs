using UnityEngine;

public class UIMoveFloor : UISubController {
	public static UIMoveFloor Instance = null;
	
	/// <summary>
	/// Stays -1 until Setup is given a floor.
	/// </summary>
	private int mFloor = -1;
	public float maxAlpha = 64;
	public float cursorSpeed = 0.1f;
	public float minFloorCursorAlpha =0.1f;
	public float maxFloorCursorAlpha = 0.6f;
	
	private UISpriteGroupButton upBtn;
	private UISpriteGroupButton dnBtn;
	private UISpriteGroupButton decide;
	private UISpriteGroupButton close;
	/// <summary>
	/// Net accepted steps: +1 per up and -1 per down; CloseButton undoes it and MoveFloorDecide is
	/// passed it.
	/// </summary>
	private int counter;
	private Transform camTransform;
	private Transform targetTransform;
	private UIButton floorCursor;
	
	public UIButton backGround;
	/**現在ミッション開くボタンが表示されているか*/
	private bool IsMissionButtonExits;
	
	/**現在対象となっている[メニューを開いてない]床が動いてるか*/
	public static bool IsFloorMoving;
	private Transform myTransform;
	
	/**ボタンが押されている状態を押され続けている状態かennda,の判定をする用*/
	private int upButtonQueueValue;
	/// <summary>
	/// These count the frames a button has been held in ACTIVE, and any other state resets them to
	/// 0.
	/// </summary>
	private int downButtonQueueValue;
	/**ボタンのコールを間引くためのフレーム数*/
	private int btnCallFreq = 12;
	
	/**初期化*/
	public override void Init(){
		if(Instance == null){
			Instance = this;
		}
		myTransform = transform;
		// Each of the four child buttons must exist under these names.
		upBtn = myTransform.Find("UpButton").GetComponent<UISpriteGroupButton>();
		dnBtn = myTransform.Find("DownButton").GetComponent<UISpriteGroupButton>();
		decide = myTransform.Find("DecideButton").GetComponent<UISpriteGroupButton>();
		close = myTransform.Find("CloseButton").GetComponent<UISpriteGroupButton>();
		camTransform = Camera.main.transform;
		
		upBtn.button.scriptWithMethodToInvoke =  this ;
		upBtn.button.methodToInvoke = "UpButton" ;
		
		dnBtn.button.scriptWithMethodToInvoke =  this ;
		dnBtn.button.methodToInvoke = "DownButton" ;
		
		decide.button.scriptWithMethodToInvoke =  this ;
		decide.button.methodToInvoke = "DecideButton" ;
		
		close.button.scriptWithMethodToInvoke =  this ;
		close.button.methodToInvoke = "CloseButton" ;
		
		ApplicationDataManager.AppData.GameMode = (int)Constants.EGameMode.eMoveFloor;
		InfMobileInputManager.Instance.Disable();
		
		//ミッション開くボタンが表示されているか
		IsMissionButtonExits = UIController.Instance.IsMissionButtonAvailable();
		if(IsMissionButtonExits)
		{
			UIController.Instance.HideMissionButton();
		}
		//Bussiness0.1
		UIController.Instance.HideTodoButton();//To Doボタンを非表示にする
	}
	
	/**終了*/
	public override void Close(){
		if(popup != null)
		{
			popup.Hide(true);
		}
		
		//ミッション開くボタンが表示されているか
		if(IsMissionButtonExits)
		{
			UIController.Instance.ShowMissionButton();
		}
		//Bussiness0.1
		UIController.Instance.ShowTodoButton();
	}
	
	public override void End()
	{
		Close();
	}
	
	public override void Reset()
	{
		// Init rebinds the buttons and sets the mode and input state again.
		Init();
	}
	
	/**ポップアップ-はい*/
	protected override void TapPopUpNextButton(){
		popup.Hide(true);
		floorCursor = null;
		// Passes the original floor and the net offset, then destroys this UI; OnDestroy restores
		// input.
		FloorManager.Instance.MoveFloorDecide(mFloor, counter);
		ApplicationDataManager.AppData.GameMode = (int)Constants.EGameMode.eNormal;
		Destroy(gameObject);
		
		//ミッション開くボタンが表示されているか
		if(IsMissionButtonExits)
		{
			UIController.Instance.ShowMissionButton();
		}
		//Bussiness0.1
		UIController.Instance.ShowTodoButton();//To Doボタンを再表示する
	}
	
	/**ポップアップ-離れる*/
	protected override void TapPopUpBackButton(){
		popup.Hide(true);
		CloseButton();
	}
	
	/**キャラ削除時に確実にUIのタッチ復帰を行う*/
	void OnDestroy(){
		if(InfMobileInputManager.Instance != null)
		{
			InfMobileInputManager.Instance.Enable();
		}
		ApplicationDataManager.AppData.GameMode = (int)Constants.EGameMode.eNormal;
	}
	
	/**UPボタン*/
	private void UpButton(){
		// counter changes only when FloorManager accepts the step.
		if(FloorManager.MoveFloorUp(mFloor,counter)){
			counter ++;
			CameraFocus();
		}
	}
	
	/**DWONボタン*/
	private void DownButton(){
		if(FloorManager.MoveFloorDown(mFloor,counter)){
			counter --;
			CameraFocus();
		}
	}
	
	/**
	 * ボタンが押され続けているフレーム数から、移動を呼ぶかどうかを返す
	 * 遅延処理に使う
	 */
	private bool IsMoveCalled(int btnQue)
	{
		// With btnCallFreq 12 and frames held: 1–11 never; from 12 every 12th frame (12, 24); from
		// 36 every 6th (36, 42); from 60 every 3rd (60, 63, 66); from 84 every frame.
		int ans =  btnQue / btnCallFreq;
		int th = btnQue % btnCallFreq;
		
		if(ans >= 1 && th == 0)
		{
			return true;
			
		}else if(ans >= 3 && th == 6)
		{
			return true;
		}else if(ans >= 5)
		{
			if(th == 3 || th == 9)
			{
				return true;
			}
			
		}
		if(ans >= 7)
		{
			return true;
		}
		return false;
	}
	
	/** クリックしているとき１度だけ移動するように再設定
	 */
	private void Update(){
		if(upBtn == null
			|| dnBtn == null)
		{
			return;
		}
		
		//Up
		switch(upBtn.button.controlState){
		case UIButton.CONTROL_STATE.NORMAL:
			//ボタンの上にもカーソルがない状態
			upButtonQueueValue = 0;
			break;
		case UIButton.CONTROL_STATE.OVER:
			//ボタン上にカーソルがある状態
			upButtonQueueValue = 0;
			break;
		case UIButton.CONTROL_STATE.ACTIVE:
			//ボタン押されている
			upButtonQueueValue ++;			
			if(IsMoveCalled(upButtonQueueValue))
			{
				UpButton();
			}
			break;
		case UIButton.CONTROL_STATE.DISABLED:
			upButtonQueueValue = 0;
			break;
		}
		
		
		//Dw
		switch(dnBtn.button.controlState){
		case UIButton.CONTROL_STATE.NORMAL:
			downButtonQueueValue = 0;
			break;
		case UIButton.CONTROL_STATE.OVER:
			downButtonQueueValue = 0;
			break;
		case UIButton.CONTROL_STATE.ACTIVE:
			downButtonQueueValue ++;
			
			if(IsMoveCalled(downButtonQueueValue))
			{
				DownButton();
			}
			break;
		case UIButton.CONTROL_STATE.DISABLED:
			downButtonQueueValue = 0;
			break;
		}
		
		if(floorCursor != null){
			Color col = floorCursor.Color;
			
			// A negative minimum, or one above the maximum, is reset to 0.
			if(minFloorCursorAlpha < 0 || maxFloorCursorAlpha < minFloorCursorAlpha)
			{//適切な値ではないので初期化
				minFloorCursorAlpha = 0;
			}
			//差
			float delta = maxFloorCursorAlpha - minFloorCursorAlpha;
			// With defaults 0.6 and 0.1 the PingPong range is 1.0, so alpha swings from 0.6 down
			// to -0.4 and back.
			col.a = maxFloorCursorAlpha - Mathf.PingPong(Time.time,delta + 0.5f);
			floorCursor.Color = col;
		}
	}
	
	/**OKボタン*/
	private void DecideButton(){
		string messageText = LanguageLibrary.GetText("MoveFloorUseJewelMsg");
		popup.Setup("",messageText,null,this,true,PopupType.YES_NO,false);
		popup.No = 1;
		popup.Hide(false);
	}
	
	/**キャンセルボタン*/
	public void CloseButton(){
		// Steps back |counter| times toward 0; e.g. counter 3 gives three down calls, and a
		// refused call leaves counter where it is.
		bool isDown = counter > 0;
		int count = Mathf.Abs(counter);
		
		for(int i = 0; i < count; i ++){
			if(isDown){
				if(FloorManager.MoveFloorDown(mFloor,counter)){
					counter --;
				}
			}else{
				if(FloorManager.MoveFloorUp(mFloor,counter)){
					counter ++;
				}
			}
		}
		floorCursor = null;
		ApplicationDataManager.AppData.GameMode = (int)Constants.EGameMode.eNormal;
		Destroy(gameObject);
		
		//ミッション開くボタンが表示されているか
		if(IsMissionButtonExits)
		{
			UIController.Instance.ShowMissionButton();
		}
		//Bussiness0.1
		UIController.Instance.ShowTodoButton();//To Doボタンを再表示する
		
	}
	
	/**UIを開いたとき対象を初期化*/
	public void Setup(int floor){
		Reset();
		mFloor = floor;
		counter = 0;
		
		// With no controller for the floor, targetTransform and floorCursor are not set here.
		FloorController fc = FloorManager.GetDispFloorController(mFloor);
		
		if(fc != null){	
		targetTransform = fc.FloorTransform;
		floorCursor = targetTransform.Find("FloorButton").GetComponent<UIButton>();
		}
		
		CameraFocus();
	}
	
	/**カメラの高さを床の高さに合わせる*/
	private void CameraFocus(){
		// Only the camera's Y changes, matching the floor's world height.
		if(camTransform != null && targetTransform != null){
			Vector3 pos = camTransform.position;
			pos.y = targetTransform.position.y;
			camTransform.position = pos;
		}
	}
}
