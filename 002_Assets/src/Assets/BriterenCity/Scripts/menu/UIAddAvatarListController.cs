/*
 * Shows a paged, scrollable list of the player's Facebook friends or Twitter followers, and lets
 * the player spend jewels to add one of them as an avatar on the current floor. Init wires the
 * buttons by method name, sets up the scroll camera and starts an SNS transaction for the selected
 * tab. The public BeginToDisplay methods mark that tab's request as made and call
 * CreateAvatarList, which copies the shared BriterenSNSConst dictionaries into index-aligned lists
 * and starts DisplayAvatarList. DisplayAvatarList builds empty frames for the current page, then
 * shows the login button, the empty message or another request, or else loads the thumbnails one
 * at a time. Close clears the shared dictionaries and resets isInited so that the next Init runs
 * in full.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIAddAvatarListController : UISubController {

	public UISNSLoginButton loginButton;
	private UIScrollList uiScrollList;
	public UISpriteGroupButton twitter;
	public UISpriteGroupButton facebook;
	public UISpriteGroupButton next;
	public UISpriteGroupButton prev;
	
	// 表示用リストに必要なデータ配列
	private List<FriendTowerData> twitterAvatarList = null;
	/// <summary>
	/// Position i in each list matches key i in the matching index-to-id dictionary, so a tapped
	/// row index can be turned back into an SNS id.
	/// </summary>
	private List<FriendTowerData> facebookAvatarList = null;
	
	// 表示用カメラ
	private Camera viewCamera = null;
	// 現在のオブジェクトの表示が Facebook 用なら true
	private bool isFacebookShown = false;
	// Twitter にログインしている かどうか
	private bool isTwitterLoggedIn = false;
	// Facebook にログインしている かどうか
	private bool isFacebookLoggedIn = false;

	/// <summary>
	/// Floor ID taken from UIController.CurrentID at the end of Init; it is passed to AddAvatar and
	/// EndMenu.
	/// </summary>
	private int curFloor = 0;
	/// <summary>
	/// Zero-based page; page p covers elements p*maxPerPage up to, but not including,
	/// (p+1)*maxPerPage.
	/// </summary>
	private int curPage = 0;
	
	// ページあたりの表示人数設定
	public int maxPerPage = 10;

	public AudioClip tapSE;
	
	// FacebookFriendIndexとfacebookIdを紐付ける。
	Dictionary<int,string> facebookFriendIndexWithIdList;
	// TwitterFriendIndexとtwitterIdを紐付ける。
	Dictionary<int,string> twitterFriendIndexWithIdList;

	/// <summary>
	/// Only the first instance to run Awake is stored; later instances leave it unchanged.
	/// </summary>
	public static UIAddAvatarListController Instance;

	/// <summary>
	/// Once a request flag is true, an empty page shows the "NoneFriendLabel" text instead of
	/// starting another transaction.
	/// </summary>
	private bool isFacebookRequested;
	private bool isTwitterRequested;
	private bool isInited;
	/// <summary>
	/// Set while a tap is being handled so that repeated taps are ignored; twitterAdd and
	/// facebookAdd clear it on every path that returns normally.
	/// </summary>
	private bool insertingAvatar;

	override protected void Awake(){
		if(Instance == null){
			Instance = this;
		}
		this.isInited = false;

	}
	
	public override void Init(){
		// Init does nothing until Close resets isInited.
		if(this.isInited) return; 
	
		this.uiScrollList = base.gameObject.transform.Find("UIListView/FriendList").GetComponent<UIScrollList>();
		this.loginButton = base.gameObject.transform.Find("Base/SNSLoginButton").GetComponent<UISNSLoginButton>();

		// 表示する文字列をクリアしておく
		base.gameObject.transform.Find("UIListView/NoFriendLabel").gameObject.GetComponent<SpriteText>().Text = String.Empty;

		this.isFacebookRequested =  false;
		this.isTwitterRequested =  false;
		
		base.gameObject.transform.Find("Base/Title/AddFriendLabel").GetComponent<SpriteText>().Text 
			= LanguageLibrary.GetText("ChooseTenantTitle");
		// The starting tab comes from the shared SNSController.IsFacebookSelected flag rather than
		// from this object's earlier state.
		this.isFacebookShown = SNSController.IsFacebookSelected;
		if(twitter != null){
			twitter.button.scriptWithMethodToInvoke = this;
			twitter.button.methodToInvoke = "ShowTwitterAvatar";
		}

		if(facebook != null){
			facebook.button.scriptWithMethodToInvoke = this;
			facebook.button.methodToInvoke = "ShowFacebookAvatar";
		}
		
		if(next != null){
			next.button.Text = LanguageLibrary.GetText("Next");
			next.button.scriptWithMethodToInvoke = this;
			next.button.methodToInvoke = "GoNextPage";
		}
		if(prev != null){
			prev.button.Text = LanguageLibrary.GetText("Back");
			prev.button.scriptWithMethodToInvoke = this;
			prev.button.methodToInvoke = "GoPrevPage";
		}
		
		// 初期表示時は next、prev ボタンを隠しておく
		HidePageButton(true);
	
		// 必要な UIController 機能の取得
		if(this.uiScrollList == null){
			// Returning here leaves isInited false, so the next Init call repeats the whole setup.
			return;
		}
		
		// 表示用カメラを UIController から取得
		viewCamera = UIController.Instance.UIScrollViewCamera;
		if(viewCamera != null){
			viewCamera.orthographicSize = 0.62f;
			// The viewport starts 17% up from the bottom of the screen and is 62% of the screen
			// tall, matching the orthographic size of 0.62.
			viewCamera.rect = new Rect(0, 0.17f, 1, 0.62f);
			this.uiScrollList.renderCamera = viewCamera;
			this.uiScrollList.activateWhenAdding = false;
		}

		if(this.isFacebookShown == true){
			SNSController.Instance.StartFacebookTransaction(0);
		}
		else{
			//	フラグを強制リセットしておく(多重通信を防ぐ)
			SNSController.Instance.IsTwitterTransactioning = false;
			SNSController.Instance.StartTwitterTransaction(0);
		}
		
		// カメラをスクロールモードに切替
		viewCamera.enabled = true;
		
		// ほかの StartCoroutine メソッドの前にログインボタンを先に Init しておくこと
		if(loginButton != null){
			loginButton.Hide(true);
		}

		// sns の ログイン 状態を取得
		this.isTwitterLoggedIn = TwitterAndroid.isLoggedIn();
		this.isFacebookLoggedIn = FacebookAndroid.isSessionValid();
		
		// オブジェクトリストと下ボタンの初期化表示
		RefreshFriendList();
		
		CheckSNSButtonState();
		
		curFloor = UIController.Instance.CurrentID;

		isInited = true;
	}
	
	public override void Close(){
		// 表示用カメラを UIController から取得
		if(viewCamera != null){
			viewCamera.enabled = false;
		}	
		
		// 表示リストをクリア
		if(this.uiScrollList != null) {
			uiScrollList.ClearList(true);
		}

		// 読み込み終了描画OFF
		if (UILoadingIndicator.Instance.IsPlaying() == true) {
			UILoadingIndicator.Instance.Stop();
		}
	
		//　共通フラグを解消しておく
		BriterenSNSConst.TwitterFollowers.Clear();
		BriterenSNSConst.FacebookFriends.Clear();
		
		this.isInited = false;
	}
	
	// 終了処理
	public override void End(){
		this.Close();
	}
	

	// 選択されたアバター追加処理
	private IEnumerator TapListener(int index) {

		// Ignores taps that arrive while an earlier add is still being handled.
		if(insertingAvatar) yield break;
		insertingAvatar = true;

		if(this.isFacebookShown)
		{
			facebookAdd(index);
		}
		else{
			twitterAdd(index);
		}
		yield return null;

	}	
	
	// popup の「決定」ボタンが押された時の処理
	protected override void TapPopUpNextButton() {
		// Every popup number closes this list; only number 0 also goes on to the jewel menu, and
		// the alerts numbered 1 just close.
		popup.Hide(true);
		
		// スクロールカメラを再開
		viewCamera.enabled = true;

		this.Close();

		switch(popup.No) {
		case 0:	// ジュエル購入シーンへ遷移
			UIController.Instance.CallMenu("JewelMenuPanel", 0, true, false, true, null);
			break;
		}
	}

	// popup の「戻る」ボタンが押された時の処理
	protected override void TapPopUpBackButton() {
		popup.Hide(true);
		
		// スクロールカメラを再開
		viewCamera.enabled = true;
	}
	
	/// <summary>
	/// Each collection is cleared only if it exists, so this is safe before the first build.
	/// </summary>
	private void ResetLists(){

		if(this.facebookAvatarList != null) this.facebookAvatarList.Clear();
		if(this.twitterAvatarList != null) this.twitterAvatarList.Clear();

		if(this.facebookFriendIndexWithIdList != null) this.facebookFriendIndexWithIdList.Clear();
		if(this.twitterFriendIndexWithIdList != null) this.twitterFriendIndexWithIdList.Clear();
	}

	private void CreateAvatarList(){

		// フレンドリストが空なら復旧をかけておく
		BriterenSNSConst.ResoreSNSFriends();	

		// ログインボタンを隠しておく
		this.loginButton.Hide(true);
	
		// Running row index for each list; it restarts at 0 for the Twitter loop.
		int index = 0;
		
		ResetLists();
		this.facebookAvatarList = new List<FriendTowerData>();
		this.twitterAvatarList = new List<FriendTowerData>();
		
		this.facebookFriendIndexWithIdList = new Dictionary<int, string>();
		this.twitterFriendIndexWithIdList = new Dictionary<int, string>();

		// The order of the Keys enumeration fixes which friend has which row index.
		foreach (string key in BriterenSNSConst.FacebookFriends.Keys){
			FriendTowerData fd = new FriendTowerData();
			fd.FacebookId =  key;
			fd.FacebookName = BriterenSNSConst.FacebookFriends[key];

			facebookAvatarList.Add(fd);
			facebookFriendIndexWithIdList.Add(index,key);
			index++;
		}

		index = 0;
		foreach (string key in BriterenSNSConst.TwitterFollowers.Keys){
			FriendTowerData fd = new FriendTowerData();
			fd.TwitterId = key;
			fd.TwitterName =  BriterenSNSConst.TwitterFollowers[key];

			twitterAvatarList.Add(fd);
			twitterFriendIndexWithIdList.Add(index,key);
			index++;
		}

		// ScrollList の初期化
		StartCoroutine(DisplayAvatarList());

	}
	
	// Twitter ボタンをタップした際の処理
	private void ShowTwitterAvatar() {

		// Tapping the tab that is already shown only reapplies the button states.
		if(!isFacebookShown){
			CheckSNSButtonState();
			return;
		}

		isFacebookShown = false;
	
		curPage = 0;
	
		BriterenSoundManager.playSe(this.tapSE,1.0f,1.0f,false,SeDuckBus.IDDuck);

		if (UILoadingIndicator.Instance.IsPlaying() == true) {
			UILoadingIndicator.Instance.StopForThumbnailPlay();
		}

		CheckSNSButtonState();	

		// Rebuilds both lists from the shared dictionaries without making a new request.
		CreateAvatarList();
	}	
	
	// Facebook ボタンをタップした際の処理
	private void ShowFacebookAvatar() {

		if(isFacebookShown) {
			CheckSNSButtonState();
			return;
		}
		
		isFacebookShown = true;

		curPage = 0;
		
		BriterenSoundManager.playSe(this.tapSE,1.0f,1.0f,false,SeDuckBus.IDDuck);
		// 読み込み終了描画OFF
		if (UILoadingIndicator.Instance.IsPlaying() == true) {
			UILoadingIndicator.Instance.StopForThumbnailPlay(); // StopForFixedTime は、サムネイルが表示されない場合あり
		}

		CheckSNSButtonState();	

		CreateAvatarList();

	}

	/// <summary>
	/// Frames are added first so that the page appears at once, and the thumbnails are filled in
	/// afterwards.
	/// </summary>
	private IEnumerator DisplayAvatarList(){
		
		// スクロールカメラを再開
		if (!viewCamera.enabled){
			viewCamera.enabled = true;
		}

		HidePageButton(true);

		// 追加用リストを初期化
		uiScrollList.ClearList(true);

		List<FriendTowerData> tempList = null;

		int firstElementIndex = curPage * maxPerPage;
		// Example: curPage 2, maxPerPage 10, 25 entries gives first 20 and last 30, which is
		// clamped to 25, so 5 frames are built.
		int lastElementIndex = firstElementIndex + maxPerPage;

		if(this.isFacebookShown){
			tempList = this.facebookAvatarList;
			if(tempList != null && lastElementIndex > this.facebookAvatarList.Count){
				lastElementIndex = this.facebookAvatarList.Count;
			}
		}
		else{
			tempList = this.twitterAvatarList;
			if(tempList != null && lastElementIndex > this.twitterAvatarList.Count){
				lastElementIndex = this.twitterAvatarList.Count;
			}
		}
	
		// AvatarControllerを格納する
		List<FriendTowerController> friendTowerControllerList = new List<FriendTowerController>();
		// 先に通信せずに枠だけを読み込む
		for (int index = firstElementIndex; index < lastElementIndex; ++index) {

			// オーナー情報取得
			GameObject friendTower = Instantiate(Resources.Load("FriendTower")) 
				as GameObject;
			// The thumbnail stays black until SettingAvatarThumbnail loads the image.
			friendTower.transform.Find("Thumbnail").GetComponent<MeshRenderer>().material.color = Color.black;

			FriendTowerController friendTowerCtrl = friendTower.GetComponent<FriendTowerController>();
			if(friendTowerCtrl != null){
				friendTowerCtrl.SettingAvatar(index,tempList[index],this);
			}
			friendTowerControllerList.Add(friendTowerCtrl);
			uiScrollList.AddItem(friendTower);
	
		}
		
		base.gameObject.transform.Find("UIListView/NoFriendLabel").gameObject.GetComponent<SpriteText>().Text = String.Empty;

		if(this.isFacebookShown){
			// Without a login, the scroll camera is turned off so that only the login button for
			// this tab is visible.
			if (!this.isFacebookLoggedIn){
				loginButton.Hide(false);
				loginButton.InitSetting(UISNSLoginButton.FACEBOOK);

				viewCamera.enabled = false;
				yield break;
			}
			// An empty page after a request shows the no-friends text; before any request it
			// starts one instead.
			if(uiScrollList.Count < 1){
				if(this.isFacebookRequested) {
					string message = LanguageLibrary.GetText("NoneFriendLabel");
					base.gameObject.transform.Find("UIListView/NoFriendLabel").gameObject.GetComponent<SpriteText>().Text = message;

				} else {
					BriterenSNSConst.IsFromAvatarAddition = true;
					SNSController.Instance.StartFacebookTransaction(0);
				}
				yield break;
			}
			
		} else {
			if (!this.isTwitterLoggedIn){
				loginButton.Hide(false);
				loginButton.InitSetting(UISNSLoginButton.TWITTER);

				viewCamera.enabled = false;
				yield break;
			}
			
			if(uiScrollList.Count < 1) {
				
			if(this.isTwitterRequested)	{
				string message = LanguageLibrary.GetText("NoneFriendLabel");
				base.gameObject.transform.Find("UIListView/NoFriendLabel").gameObject.GetComponent<SpriteText>().Text = message;

			} else { 
				BriterenSNSConst.IsFromAvatarAddition = true;
				SNSController.Instance.StartTwitterTransaction(0); // twitter
			}
				yield break;
			}	
		}
		
		// スクロールバーをトップに
		uiScrollList.ScrollPosition = 0.0f;
		
		// ロード画面を終了
		UILoadingIndicator.Instance.Stop();
		
		CheckPrevAndNextButtonVisibility();
		int controllerIndex = 0;
		// Each thumbnail coroutine is awaited before the next one starts; controllerIndex walks
		// the frame list in step with index.
		for (int index = firstElementIndex; index < lastElementIndex; ++index) {
			FriendTowerController friendTowerCtrl = friendTowerControllerList[controllerIndex];
			if (isFacebookShown){
				yield return StartCoroutine(friendTowerCtrl.SettingAvatarThumbnail(index,tempList[index].FacebookId));
			}
			else{
				yield return StartCoroutine(friendTowerCtrl.SettingAvatarThumbnail(index,tempList[index].TwitterId));
			}
			controllerIndex++;
		}
		
		// ローディング終了
		UILoadingIndicator.Instance.StopForThumbnailPlay();

		//Tweeter用共有フラグ強制解消
		SNSController.Instance.IsTwitterTransactioning = false;
	}


	
	
	// 選択されたアバターを追加するメソッド Twitter 用
	private void twitterAdd(int index) {
		// A row index missing from the dictionary makes the indexer throw KeyNotFoundException.
		string id = twitterFriendIndexWithIdList[index];
		if(string.IsNullOrEmpty(id)){
			insertingAvatar = false;
			return;
		}

		if(isTwitterLoggedIn) {
			
			// Adding an SNS friend costs 2 jewels.
			int price = 2;
			if(BriterenSNSConst.GetTwitterFollowersNum() > 0) {
				ApplicationData appData = ApplicationDataManager.AppData;
				// The avatar is added only when IsSubJewel(price) is true; otherwise the
				// insufficient-jewel popup is shown.
				if (true == appData.IsSubJewel(price)){
					// アバター追加
					SNSController.IsFacebookSelected = false;
					
					if (AvatarManager.Instance.AddAvatar(curFloor, true, false, id)) {

						// profileImageURL を 保存しておく.
						if ( SNSController.Instance.TwitterProfileImageURLs.ContainsKey(id) ){
							string profileImageURL= SNSController.Instance.TwitterProfileImageURLs[id];
							// The profile image URL is stored in PlayerPrefs under "twt" followed
							// by the Twitter id.
							PlayerPrefs.SetString("twt"+id,profileImageURL);
							PlayerPrefs.Save();
						}

						// Jewels are deducted only after AddAvatar has succeeded.
						appData.AddJewel(-price, 62, true, true);
						RefreshFriendList();
					
						UIController.Instance.EndMenu(curFloor, true);
					}else{
						// 追加できなかったならなにもしない
					}
				}
				else{
					popup = UIController.InsufficientJewel(PopUpLibrary.PopUpConst.BackButtonMode_NoAction, this);
					popup.Hide(false);
				}
			}
			else{
				PopUpData pf = PopUpLibrary.GetData("NoMoreTwitterFriend");
				if(pf!= null){
					string title = LanguageLibrary.GetText(pf.Title);
					string message = LanguageLibrary.GetText(pf.Text);
					popup.Setup(title, message, pf.Icon, this, false, 0, false);
					popup.No = 1; // 単なるアラートとして扱う
					popup.Hide(false);
				}
			}
		}else{
			// The flag is set before the login call starts the external Twitter login.
			InitController.DoNotSuspendForSNS = true;
			SNSTwitterController.LoginTwitter();
		}
		insertingAvatar = false;
	}
		
	// 選択されたアバターを追加するメソッド Facebook 用
	private void facebookAdd(int index) {
		// Works like twitterAdd, but uses the Facebook count and popup key and stores no profile
		// URL.
		String id = facebookFriendIndexWithIdList[index];
		if(string.IsNullOrEmpty(id)){
			insertingAvatar = false;
			return;
		}
	
		if(isFacebookLoggedIn) {
			int price = 2;
			if(BriterenSNSConst.GetFacebookFriendsNum() > 0) {
				ApplicationData appData = ApplicationDataManager.AppData;
				if (true == appData.IsSubJewel(price)){
					// アバター追加
					SNSController.IsFacebookSelected = true;
					if (AvatarManager.Instance.AddAvatar(curFloor, true, false, id)) {
						appData.AddJewel(-price, 61, true, true);
						RefreshFriendList();
						UIController.Instance.EndMenu(curFloor, true);
					}else{
						// 追加できなかったならなにもしない
					}
				}else{
					popup = UIController.InsufficientJewel(
						PopUpLibrary.PopUpConst.BackButtonMode_NoAction, this);
					popup.Hide(false);
				}
			}
			else{
				PopUpData pf = PopUpLibrary.GetData("NoMoreFaceBoockFriend");
				if(pf!= null){
					string title = LanguageLibrary.GetText(pf.Title);
					string message = LanguageLibrary.GetText(pf.Text);
					popup.Setup(title, message, pf.Icon, this, false, 0, false);
					popup.No = 1; // 単なるアラートとして扱う
					popup.Hide(false);
				}
			}
		}else{
			InitController.DoNotSuspendForSNS = true;
			SNSFaceBookController.LoginFacebook();	// 未ログインだった場合処理を終了する
		}
		insertingAvatar = false;
	}
	
	// オブジェクトリストと下ボタンの初期化表示
	private void RefreshFriendList() {
		curPage = 0;
		ResetLists();
	}
	
	private void HidePageButton(bool isHidden) {
		if(next != null)
			next.Hide(isHidden);
		if(prev != null)
			prev.Hide(isHidden);
	}

	/// <summary>
	/// Facebook lists are already complete, so they are shown directly; a Twitter page is shown
	/// only if it is fully loaded or if every usable follower is already loaded. Otherwise a
	/// transaction is started for that page. Example: with 10 per page, 15 loaded of 30 and a move
	/// to page 1, 15 &lt; 20 and 15 != 30, so StartTwitterTransaction(1) runs.
	/// </summary>
	private void GoNextPage() {
		
		if(IsLastPage()){
			next.Hide(true);
		}
		curPage++;

		if (UILoadingIndicator.Instance.IsPlaying() == true) {
			UILoadingIndicator.Instance.StopForThumbnailPlay();
		}
		BriterenSoundManager.playSe(this.tapSE,1.0f,1.0f,false,SeDuckBus.IDDuck);
		CheckPrevAndNextButtonVisibility();
		// DisplayAvatarList stops this indicator after the frames are built.
		UILoadingIndicator.Instance.Play();

		if(isFacebookShown == true ){
			StartCoroutine(DisplayAvatarList());
		}else {
			if(twitterAvatarList.Count >= ((curPage+1) * maxPerPage) || 
				twitterAvatarList.Count == BriterenSNSConst.TotalUsableTwitterFollowersNo){
				StartCoroutine(DisplayAvatarList());
			}else{
				BriterenSNSConst.IsFromAvatarAddition = true;
				SNSController.Instance.StartTwitterTransaction(curPage);
			}
		}
		
		if(curPage == 0) {
			prev.Hide(false);
		}
	}
	
	private void GoPrevPage() {
		// Moving from page 1 to page 0 leaves no earlier page, so prev is hidden.
		if(curPage == 1) {
			prev.Hide(true);
		}

		curPage--;
		
		if (UILoadingIndicator.Instance.IsPlaying() == true) {
			UILoadingIndicator.Instance.StopForThumbnailPlay();
		}
		UILoadingIndicator.Instance.Play();

		BriterenSoundManager.playSe(this.tapSE,1.0f,1.0f,false,SeDuckBus.IDDuck);
		
		CheckPrevAndNextButtonVisibility();
		
		StartCoroutine(DisplayAvatarList());
	}
	
	/// <summary>
	/// The last zero-based page is (count - 1) / maxPerPage; for example, 25 entries at 10 per page
	/// gives 24 / 10 = 2. Twitter uses TotalUsableTwitterFollowersNo because its list may be only
	/// partly loaded. A count of 0 gives -1 / 10 = 0 under C# truncation, so page 0 counts as the
	/// last page.
	/// </summary>
	private bool IsLastPage(){
		bool isLastPage = false;
		if(isFacebookShown == true){
			if(facebookAvatarList.Count == 1 ){
				isLastPage = true;
			}else if(((facebookAvatarList.Count -1)/ maxPerPage) == curPage){
				isLastPage = true;
			}
		} else {
			if(twitterAvatarList.Count == 1 ){
				isLastPage = true;
			}else if((BriterenSNSConst.TotalUsableTwitterFollowersNo - 1) / maxPerPage == curPage){
				isLastPage = true;
			}
		}
		return isLastPage;
		
	}

	
	private void CheckPrevAndNextButtonVisibility() {
		if(curPage == 0) {
			prev.Hide(true);
		}
		else {
			prev.Hide(false);
		}
		
		if(IsLastPage()){
			next.Hide(true);
		}
		else {
			next.Hide(false);
		}
		return;
	}
	
	/// <summary>
	/// The button for the tab being shown is disabled, so only the other tab can be tapped.
	/// </summary>
	private void CheckSNSButtonState() {

		if (isFacebookShown) {
			facebook.button.controlIsEnabled = false;
			twitter.button.controlIsEnabled = true;
		} else {
			facebook.button.controlIsEnabled = true;
			twitter.button.controlIsEnabled = false;
		}
		return;
	}			

	/// <summary>
	/// Marks the Facebook request as made, so that an empty result shows the no-friends text.
	/// </summary>
	public void BeginToDisplayFacebookList()
	{
		this.isFacebookRequested =  true;
		CreateAvatarList();
	}
	public void BeginToDisplayTwitterList()
	{
		this.isTwitterRequested =  true;
		CreateAvatarList();
	}
	public void PushNoFriendWindow()
	{
	}

}
