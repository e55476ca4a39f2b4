/*
 * Menu for adding a resident to the current floor, either as an NPC bought with jewels or as an
 * SNS friend through the AddAvatarListPanel menu, with optional collaboration panels. Init checks
 * promotion availability only after the business tutorial, binds the buttons to handler names, and
 * caches login state and the floor ID. The Twitter and Facebook handlers set the shared
 * IsFacebookSelected and IsFromAvatarAddition flags before they either open the list panel or
 * start the SNS login. CheckTutorial moves the tutorial steps along and disables both SNS buttons
 * until the business tutorial is finished.
 */
using UnityEngine;

public class UIAddAvatarMenuController : UISubController {
	
	public UIAddAvatarButton NPCButton;
	public UIAddAvatarButton TwitterButton;
	public UIAddAvatarButton FacebookButton;

	public UISpriteGroupButton SpecialPromButton;
	public UISpriteGroupButton QuararixPromButton;

	private bool isTwitterLoggedIn;
	private bool isFacebookLoggedIn;
	
	private int curFloor;

	private bool isSpecialPromAvail;
	private bool isQuararixPromAvail;

	public AudioClip CoworkMainSE;

	/// <summary>
	/// Holds the id of the last collaboration sound; -1 until the first play. It is used to avoid
	/// starting the same sound again while it is still playing.
	/// </summary>
	private int effectId = -1;
	
	protected override void CheckTutorial() {
		if(!TutorialManager.IsFinish("t_ResidentcallB")) {
			TutorialManager.Finish("t_ResidentcallB");
		}
		if(!TutorialManager.IsFinish("t_ResidentcallC")) {
			// Step C points at the NPC button; once C is finished, t_SnsfriendA starts instead.
			TutorialManager.Instance.StartTutorial("t_ResidentcallC", NPCButton.gameObject, false, null);
		} else if (!TutorialManager.IsFinish("t_SnsfriendA")){
			TutorialManager.Instance.StartTutorial("t_SnsfriendA", null, false, null);
		}

		if(!TutorialManager.IsFinishBusinessTutorial()){
			TwitterButton.Disable();
			FacebookButton.Disable();
		}
	}
	
	public override void Init() {

		isSpecialPromAvail = false;
		isQuararixPromAvail = false;

		// Promotions are never offered before the business tutorial is finished.
		if(TutorialManager.IsFinishBusinessTutorial()){
			if(CoworkManager.Instance != null){
				isSpecialPromAvail = CoworkManager.Instance.IsCoworkOpen();
			}
			if(QuararixManager.Instance != null){
				isQuararixPromAvail = QuararixManager.Instance.IsCoworkOpen();
			}
		}

		bool isPromAvail = false;
		if(isSpecialPromAvail || isQuararixPromAvail){
			isPromAvail = true;
		}

		NPCButton.InitSetting(this, "CreateNPC", false);
		// Both SNS buttons receive whether at least one promotion is open.
		TwitterButton.InitSetting(this, "DoTwitter",isPromAvail);
		FacebookButton.InitSetting(this, "DoFacebook",isPromAvail);

		if(SpecialPromButton != null){
			if(isSpecialPromAvail){
				SpecialPromButton.button.scriptWithMethodToInvoke = this;
				SpecialPromButton.button.methodToInvoke = "OpenSpecialPromPanel";
				SpecialPromButton.Hide(false);
			}else{
				SpecialPromButton.Hide(true);
			}
		}
		
		if(QuararixPromButton != null){
			if(isQuararixPromAvail){
				QuararixPromButton.button.scriptWithMethodToInvoke = this;
				QuararixPromButton.button.methodToInvoke = "OpenQuararixPromPanel";
				QuararixPromButton.Hide(false);
			}else{
				QuararixPromButton.Hide(true);
			}
		}

		// 通常営業モードにおいて このモードに入るときのみ、ログイン確認を行う
		this.isTwitterLoggedIn = TwitterAndroid.isLoggedIn();
		this.isFacebookLoggedIn = FacebookAndroid.isSessionValid();
		
		curFloor = UIController.Instance.CurrentID;
		
	}
	
	// 特別店舗利用画面への移動
	private void OpenSpecialPromPanel() {
		if(CoworkMainSE != null){
			// Plays the sound only if the previous play of it has ended.
			if(!BriterenSoundManager.IsPlaySe(effectId)){
				effectId = BriterenSoundManager.playSe(CoworkMainSE,1.0f,1.0f,false,SeDuckBus.IDDuck);
			}
		}
		UIController.Instance.CallMenu("CoworkAvatarPanel", this.curFloor, true, false, true, null);
	}
	
	// うさぶらんちコラボ画面への移動
	private void OpenQuararixPromPanel() {
		
		if(CoworkMainSE != null){
			if(!BriterenSoundManager.IsPlaySe(effectId)){
				effectId = BriterenSoundManager.playSe(CoworkMainSE,1.0f,1.0f,false,SeDuckBus.IDDuck);
			}
		}
		UIController.Instance.CallMenu("QuararixAvatarPanel", curFloor, true, false, true, null);
	}

	
	// モンスターを居住者登録するメソッド
	public void CreateNPC() {
		// チュートリアル中かどうか
		bool isTutorial = false;
		// The first NPC purchase made during step C passes isTutorial to AddAvatar and finishes
		// that step.
		if(!TutorialManager.IsFinish("t_ResidentcallC")) {
			isTutorial = true;
			TutorialManager.Finish("t_ResidentcallC");
		}
		
		int price = NPCButton.Price;	// ボタンから価格を取得
		ApplicationData appData = ApplicationDataManager.AppData;
		if (true == appData.IsSubJewel(price)) {
			// アバター追加
			if (AvatarManager.Instance.AddAvatar(curFloor, false, isTutorial)) {
				// 購入完了 -> メニューを抜ける
				appData.AddJewel(-price, 60, true, true);
				UIController.Instance.CloseMenu();
			}else{
				// 追加できなかったならなにもしない
			}
		}
		else{
			popup = UIController.InsufficientJewel(PopUpLibrary.PopUpConst.BackButtonMode_NoAction, this);
			popup.Hide(false);
		}
	}
	
	// Twitter から追加するメソッド
	public void DoTwitter() {
		SNSController.IsFacebookSelected = false;
		// Marks the SNS request as started from avatar addition.
		BriterenSNSConst.IsFromAvatarAddition = true;
		
		// The indicator is left playing into the next panel or the login flow.
		if (!UILoadingIndicator.Instance.IsPlaying()) {
			UILoadingIndicator.Instance.Play();
		}
		
		if(isTwitterLoggedIn) {
			SNSController.IsFacebookSelected = false;
			UIController.Instance.CallMenu("AddAvatarListPanel", curFloor, true, false, true, null);
		}
		else {
			InitController.DoNotSuspendForSNS = true;
			SNSTwitterController.LoginTwitter();
		}
	}
	
	// Facebook から追加するメソッド
	public void DoFacebook() {
		SNSController.IsFacebookSelected = true;
		BriterenSNSConst.IsFromAvatarAddition = true;
		
		if (!UILoadingIndicator.Instance.IsPlaying()) {
			UILoadingIndicator.Instance.Play();
		}
		
		if(isFacebookLoggedIn) {
			UIController.Instance.CallMenu("AddAvatarListPanel", curFloor, true, false, true, null);
		}else{
			InitController.DoNotSuspendForSNS = true;
			SNSFaceBookController.LoginFacebook();
		}
	}	
	
	// 決定ボタン
	protected override void TapPopUpNextButton(){
		
		// Only popup number 0 opens the jewel menu; every popup is hidden afterwards.
		switch(popup.No) {
		case 0:
			// ジュエル購入画面へ
			UIController.Instance.CallMenu("JewelMenuPanel", 0, true, false, true, null);
			break;
		}
		popup.Hide(true);
	}
	
	// キャンセルボタン
	protected override void TapPopUpBackButton(){
		popup.Hide(true);
	}
	
	// 閉じるボタン
	protected override void TapPopUpCloseButton(){
		popup.Hide(true);
	}

}
