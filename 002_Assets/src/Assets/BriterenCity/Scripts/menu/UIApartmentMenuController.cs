/*
 * Apartment floor menu that shows each resident slot and lets the player open an avatar, add one,
 * delete the building or move it. Init casts the current floor's data to ResidentialFloorData and
 * fills slot items by position from stayList. DeleteButton and MoveButton set popup.No, and
 * TapPopUpNextButton uses it to pick an action: 0 deletes the building, 2 opens the jewel shop,
 * and 1, the error notice, only hides the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIApartmentMenuController : UISubController {
	public UIAvatarItemMenu[] items;
	
	public SpriteText		label;			// 店名表示ラベル
	
	// 操作ボタン
	public UISpriteGroupButton deleteGroup;
	public UISpriteGroupButton moveGroup;
	
	int mFloor;			// フロアID
	ResidentialFloorData rfd;
	/// <summary>
	/// Jewels needed to move the building.
	/// </summary>
	readonly int floorMovePrice = 1;
	
	// サウンド
	public AudioClip seButton;		// タッチ

	protected override void CheckTutorial() {
		if (TutorialManager.IsFinish("t_ResidentcallA") == false) {
			TutorialManager.Finish("t_ResidentcallA");
		}
		if (TutorialManager.IsFinish("t_ResidentcallB") == false) {
			TutorialManager.Instance.StartTutorial("t_ResidentcallB", markObject, false, null);
		}
		if (TutorialManager.IsFinish("t_ResidentcallD") == false && AvatarManager.IsNormalAvatar()) {
			TutorialManager.Instance.StartTutorial("t_ResidentcallD", UIController.Instance.CloseButtonObject, false, null);
		}
		// t_JewelB が終わっている、という条件で、強制的にt_Neet を始める
		if (TutorialManager.IsFinish("t_JewelB")) {
			// Once t_JewelB is finished, t_Neet starts, ending t_BuildRestaurantB first if it is
			// the current help.
			if (TutorialManager.Instance.IsCurrentHelp("t_BuildRestaurantB")) {
				TutorialManager.Instance.EndTutorial();
			}
			TutorialManager.Instance.StartTutorial("t_Neet", markObject, false, null);
		}

		if(!TutorialManager.IsFinishBusinessTutorial()){
			deleteGroup.button.controlIsEnabled = false;
		}
		if (TutorialManager.IsFinish("t_FullStaff") && !TutorialManager.IsFinish("t_FullStaff2")) {
			TutorialManager.Finish("t_FullStaff2");
		}
	}

	public override void Init() {
		mFloor = UIController.Instance.CurrentID;
		
		FloorData mFd = FloorManager.GetFloorData(mFloor);
		// With no floor data the cast gives null and Init stops early.
		rfd = (ResidentialFloorData)mFd;
		// 集計テーブルを作る際に削除したケースのため
		if(rfd == null) return;
		
		ShopData sd = ShopLibrary.GetData(mFd.FloorId);
		
		// 建物名
		if (label != null) {
			label.Text = sd.GetName(MoveTowerDimension.Instance.CurrentDimension);
		}
		
		markObject = null;
		int cnt = 0;
		
		// NEET チュートリアルではスロット一つしか入手しないので、指差しを止める
		bool isIgnoreEmptySlots = (TutorialManager.IsFinish("t_ResidentcallC") && TutorialManager.IsFinish("t_Slotresident") == false);
		
		foreach (UIAvatarItemMenu item in items) {
			if (item != null) {
				// cnt also counts null items, so each item stays aligned with its stayList
				// position.
				string avatarId = rfd.stayList[cnt];
				item.Setting(cnt, this, avatarId, mFloor, true);
				// チュートリアル中のみ、空きスロットをタップ不可にする
				if (isIgnoreEmptySlots == true && string.IsNullOrEmpty(avatarId)) {
					item.Disable();
				}
			
				// The first non-null item becomes the tutorial pointer target.
				if (markObject == null) {
					markObject = item.gameObject;
				}
			}
			
			++cnt;
		}
		
		// 建物削除ボタンの表示
		if(deleteGroup != null){
			deleteGroup.button.scriptWithMethodToInvoke = this;
			deleteGroup.button.methodToInvoke = "DeleteButton";
			deleteGroup.button.Text = LanguageLibrary.GetText("FloorDelete");
			// The delete button is enabled only when the shop data allows deletion.
			if(sd.isDelete){
				deleteGroup.button.controlIsEnabled =  true;
			}else{
				deleteGroup.button.controlIsEnabled =  false;
			}
			
		}
		// 建物移動ボタンの表示
		if(moveGroup != null){
			moveGroup.button.scriptWithMethodToInvoke = this;
			moveGroup.button.methodToInvoke = "MoveButton";
			moveGroup.button.Text = LanguageLibrary.GetText("MoveFloorTitle");
		}
	}
	
	public override void Close() {
		foreach (UIAvatarItemMenu item in items) {
			if (item != null) {
				item.DestroyAvatar();
			}
		}
		if (popup != null) {
			popup.Hide(true);
		}
		if (TutorialManager.Instance != null) {
			TutorialManager.Instance.HideMark(true);
			if (TutorialManager.Instance.IsCurrentHelp("t_ResidentcallD")) {
				TutorialManager.Instance.EndTutorial();
			}	
		}
		// The label is cleared and deleted whenever the menu closes.
		label.Text = string.Empty;
		label.Delete();
	}
	
	public override void End(){
		Close();
	}
	
	public IEnumerator SelectListItem(int index) {
		// アバタースロットのタップ時
		Close();
		
		string avatarId = rfd.stayList[index];
		
		UIController.Instance.AvatarId = avatarId;
		UIController.Instance.CallMenu("AvatarMenuPanel", 0, true, false, true, null);
		
		yield return null;
	}
	
	public void AddAvatar() {
		Close();
		UIController.Instance.CallMenu("AddAvatarPanel", mFloor, true, false, true, null);
	}
	
	public override void Reset() {
	}
	
	// 削除ボタンの処理
	private void DeleteButton(){
		// popup を出す前に 建物を開き直すとエラーになるのを未然に防ぐ
		if(!popup.IsHidden){
			return;
		}
		
		// 全アバターが無職かどうかをチェック.
		bool isAllAvatarJobless = true;
		// An empty slot yields no avatar data and counts as jobless, so deletion is blocked only
		// by an avatar that has a job.
		for (int i = 0, n = rfd.ParticipantNumber; i < n; ++i) {
			AvatarData avatarData = AvatarManager.GetAvatarData(rfd.stayList[i]);
			if (avatarData != null && !avatarData.IsJobless()) {
				isAllAvatarJobless = false;
				break;
			}
		}
		
		// ポップアップの表示
		bool hideBackButton = true;
		PopUpData pf = null;
		int popUpNo = 0;
		if (isAllAvatarJobless) {
			// 削除できる場合
			pf = PopUpLibrary.GetData("DeleteApartment");
			popUpNo = 0;
		} else {
			// 削除できない場合
			pf = PopUpLibrary.GetData("DeleteApartmentError");
			popUpNo = 1;
			// The error popup keeps its back button.
			hideBackButton = false;
		}
		if(pf!= null){
			string title = LanguageLibrary.GetText(pf.Title);
			string message = LanguageLibrary.GetText(pf.Text);
			popup.Setup(title, message, pf.Icon, this, hideBackButton, 0, false);
			popup.No = popUpNo;
			popup.Hide(false);
		}
	
		BriterenSoundManager.playSe(seButton,1.0f,1.0f,false,SeDuckBus.IDDuck);
	}

	// 決定ボタンで呼ばれるメソッド
	protected override void TapPopUpNextButton(){
		// popup を隠す
		popup.Hide(true);
		
		switch(popup.No) {

		case 0:
			// 建物削除
			FloorController fc = FloorManager.GetFloorController(mFloor);
			if(fc != null){
				fc.DeleteShop();
			}
			// アパート表示終了
			EndMenu(-1);
			break;
			
		case 2:
			// ジュエルショップ表示
			UIController.Instance.CallMenu("JewelMenuPanel", 0, true, false, true, null);
			break;
		}
	}
	// キャンセルボタンで呼ばれるメソッド
	protected override void TapPopUpBackButton(){
		// popup を隠す
		popup.Hide(true);
	}
	
	// 移動ボタンの処理
	private void MoveButton(){
		// ジュエル所持チェック
		ApplicationData appData = ApplicationDataManager.AppData;
		// Only checks that floorMovePrice jewels are available; this method deducts none.
		if (true == appData.IsSubJewel(this.floorMovePrice)){
			// 移動実行関数呼び出し
			FloorController fc = FloorManager.GetFloorController(mFloor);
			if(fc != null){
				UIController.GenerateMoveFloor(fc.DispFloor);
				// アパートマンションの表示を終了
				EndMenu(-1);
			}
		}else{
			popup = UIController.InsufficientJewel(
				PopUpLibrary.PopUpConst.BackButtonMode_NoAction, this);
			popup.Hide(false);
			// Popup number 2 makes the confirm button open the jewel shop.
			popup.No = 2;
		}
	}
}
