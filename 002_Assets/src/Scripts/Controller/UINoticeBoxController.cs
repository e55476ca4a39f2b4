/*
 * Shows a scrollable list of public notices fetched from a server, lets the player open each one,
 * and pays its jewel and coin reward on the first open. Init sets up the scroll camera and starts
 * CreateNoitceList, which fetches and parses the JSON into the static noticeDataList only while
 * that list is null, so later openings reuse the cached entries. BuildNoticeList merges the server
 * read flag with the local database, counts unread notices into ActiveNotice and stores a flag
 * under the PublicNotice PlayerPrefs key. TapButton shows a notice in a popup, records it as read
 * locally, then clears and rebuilds the list. Close passes ActiveNotice to UISupportController.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class UINoticeBoxController : UISubController {
	public static UINoticeBoxController Instance = null;
	
	#region serialize member
	public UIScrollList uiScrollList;	
	public SpriteText titleLabel;	
	#endregion
	
	#region private members
	private Camera viewCamera;
	/// <summary>
	/// Static, so the fetched notices outlive this controller; null means not yet fetched, or the
	/// last fetch found no user GUID or failed.
	/// </summary>
	public static List<PublicNoticeData> noticeDataList = null;
	private string curNoticeId = "";
	/// <summary>
	/// Count of unread notices, recomputed from zero by every BuildNoticeList call.
	/// </summary>
	public int ActiveNotice = 0;
	private UIPopUpMenu mPopup;
	/// <summary>
	/// Makes TapButton return at once if it is entered again before the current call has finished.
	/// </summary>
	private bool isBtnWorking;
	#endregion
	
	#region const
	/// <summary>
	/// Values written under the PublicNotice PlayerPrefs key.
	/// </summary>
	public const int NOTICE_AVAILABLE = 1;
	public const int NOTICE_NOT_AVAILABLE = 0;
	#endregion
	
	#region structure, enumration
	public struct PublicNoticeData
	{
		public string NoticeId;
		public string NoticeLabel;
		public string NoticeMessage;
		public System.DateTime issueDate;
		public int Jewel;
		public int Coin;
		public string etc0;
		public string etc1;
		public string etc2;
		public bool isRead;
	}
	#endregion
	
	public override void Init()
	{
		// Without a scroll list nothing can be shown, so no fetch is started and Instance stays
		// unset.
		if(uiScrollList == null)
		{
			return;
		}
		
		if(Instance == null)
		{
			Instance = this;
		}
		
		if(titleLabel != null)
		{
			titleLabel.Text = LanguageLibrary.GetText("NoticeBoxTitle");
		}
		
		viewCamera = UIController.Instance.UIScrollViewCamera;		
		if (viewCamera != null)
		{
			viewCamera.orthographicSize = 0.62f;
			// The scroll view spans the full width and from 17% to 79% of the screen height.
			viewCamera.rect = new Rect(0.0f, 0.17f, 1.0f, 0.62f);
			uiScrollList.renderCamera = viewCamera;
		}
		
		if(!UILoadingIndicator.Instance.IsPlaying())
		{
			UILoadingIndicator.Instance.Play();
		}
		
		StartCoroutine(CreateNoitceList());
	}
	
	private IEnumerator CreateNoitceList()
	{
		//public noticeが存在しないか、取得が完了していないとき
		if(noticeDataList == null)
		{
			noticeDataList = new List<PublicNoticeData>();
			// Waits for the fetch; LoadPublicNoticeData sets the field back to null when there is
			// no user GUID or the request fails, which the null check below catches.
			yield return StartCoroutine(LoadPublicNoticeData());
			
		}
		if(UILoadingIndicator.Instance.IsPlaying())
		{
			UILoadingIndicator.Instance.Stop();
		}
		
		if(noticeDataList == null)
		{
			yield break;
		}
		
		// An empty result clears the unread flag without building any items.
		if(noticeDataList.Count < 1)
		{
			PlayerPrefs.SetInt("PublicNotice",0);
			yield break;
		}
		
		BuildNoticeList();
		
		yield return null;
	}
	
	/**１つずつリストの項目を作成*/
	private void BuildNoticeList()
	{
		ActiveNotice = 0;//未読の合図をたてていく
		for (int i = 0; i < noticeDataList.Count; i++)
		{
			
			GameObject noticeItem = Instantiate(Resources.Load("UIRes/NoticeItemDetail")) as GameObject;
			
			UINoticeItem controledNoticeItem = noticeItem.GetComponent<UINoticeItem>();
			
			
			if(controledNoticeItem != null)
			{
				//サーバ側で既読の場合はLocalDatabaseで確認する
				if(noticeDataList[i].isRead)
				{
					// A notice counts as unread if the server says unread, or if the server says
					// read but the local database has no record of it; in that second case the
					// cached entry is switched to unread.
					if(!CrazyTowerDatabaseHelper.Instance.IsNoticeRead(noticeDataList[i].NoticeId))
					{
						// The List indexer returns a copy of the struct, so the entry is copied,
						// changed and written back.
						PublicNoticeData tmpData = new PublicNoticeData();
						tmpData = noticeDataList[i];
						tmpData.isRead = false;
						noticeDataList[i] = tmpData;
						ActiveNotice ++;
					}
					
				}else{//サーバ側で既読でもLocalDataBaseで未読であることがあるのでifをネスト
					ActiveNotice ++;
				}
				
				controledNoticeItem.InitSetting(i, noticeDataList[i], this);
				uiScrollList.AddItem(noticeItem);
			}
		}
		
		//未読チェック
		if(ActiveNotice > 0)
		{
			PlayerPrefs.SetInt("PublicNotice", NOTICE_AVAILABLE);
		}else{
			PlayerPrefs.SetInt("PublicNotice",NOTICE_NOT_AVAILABLE);
		}
	}
	
	/**通知ボタンを押したとき*/
	public void TapButton(int idx)
	{
		if(isBtnWorking)
		{
			return;
		}
		isBtnWorking = true;
		
		string titleMessage = noticeDataList[idx].NoticeLabel;
		string contentMessage = "";
		curNoticeId = noticeDataList[idx].NoticeId;
		
		System.DateTime issueDate = noticeDataList[idx].issueDate;
		contentMessage = issueDate + "\n" + noticeDataList[idx].NoticeMessage;
		
		//受け取り済みチェック
		if(noticeDataList[idx].isRead)
		{
			// Already read: the finished text is appended and no reward is paid.
			contentMessage = contentMessage + "\n\n" + LanguageLibrary.GetText("NoticeBoxFinished");
		}else{
			
			//ジュエル所持チェックしなくていいよね…
			if(noticeDataList[idx].Jewel > 0)
			{
				// Rewards are paid only while the cached entry is unread; after the rebuild below,
				// opening the same notice again takes the finished-text path.
				ApplicationDataManager.AppData.AddJewel(noticeDataList[idx].Jewel, -200, true, true);
			}
			//コイン所持チェックもしなくていいよね…
			if(noticeDataList[idx].Coin > 0)
			{
				ApplicationDataManager.AppData.AddCoin(noticeDataList[idx].Coin, false, true);
			}
		}
		//ポップアップ表示
		mPopup = UIController.Instance.CallPopUp(titleMessage, contentMessage, "",
			this, false, PopupType.YES_NO, true, false);
		
		// BuildNoticeList at the end recounts ActiveNotice from zero and rewrites this flag.
		ActiveNotice --;
		if(ActiveNotice > 0)
		{
			PlayerPrefs.SetInt("PublicNotice",NOTICE_AVAILABLE);
		}else{
			PlayerPrefs.SetInt("PublicNotice",NOTICE_NOT_AVAILABLE);
		}
		//LocalDaseに既読として管理する用した
		CrazyTowerDatabaseHelper.Instance.InsertPublicNoticeId(curNoticeId);
		
		// The local insert and ChangeElementStatus both run before BuildNoticeList, so the rebuilt
		// item shows as read and is not counted again.
		ClearPublicNotice();
		ChangeElementStatus(idx);
		BuildNoticeList();
		isBtnWorking = false;
	}

	/**表示を削除*/
	public void ClearPublicNotice()
	{
		uiScrollList.ClearList(true);
	}
	
	/**はじめにリストの作成のまえに取得*/
	public IEnumerator LoadPublicNoticeData()
	{
		// Without a user GUID no request is made and the list is set to null.
		if(string.IsNullOrEmpty(CrazyTowerDatabaseHelper.UserGUID))
		{
			noticeDataList = null;
			yield break;
		}
		
		// The GUID is appended directly to the base URL as the query value.
		string all_gift_url_with_param = Constants.URLs.all_gift_url + CrazyTowerDatabaseHelper.UserGUID;
		
		WWW request = new WWW(all_gift_url_with_param);
		
		yield return request;
		
		if (request.error == null)
		{	
			if(noticeDataList == null)
			{
				noticeDataList = new List<PublicNoticeData>();
			}
				
			ParseRequest(request.text);
		}
		else
		{
			noticeDataList = null;
		}
		
		yield return null;
	}
	
	/**idが被らないか調べる*/
	private bool IsDataAddable(string noticeId)
	{
		for(int i = 0; i < noticeDataList.Count; i ++)
		{
			
			if(noticeDataList[i].NoticeId == noticeId)
			{
				return false;
			}
		}
		return true;
	}
	
	/**jsonをパース*/
	private void ParseRequest(string jsonRawStr)
	{
		if(string.IsNullOrEmpty(jsonRawStr))
		{
			return;
		}
		// The reader yields tokens one by one; a key is recognised by its text, then one more Read
		// moves to that key's value.
		JsonReader reader = new JsonReader(jsonRawStr);
		
		PublicNoticeData dataTmp = new PublicNoticeData();
		// True here means the notice will be kept; a JSON disable of true sets it to false, so the
		// object is dropped at ObjectEnd.
		bool disabled = true;
		
		while (reader.Read())
		{
			string valStr = reader.Value == null ? "" : reader.Value.ToString();
			string token = reader.Token.ToString();
			
			if(token == "ObjectStart")
			{
				// Each object start resets the pending notice, so fields never carry over from one
				// notice to the next.
				dataTmp = new PublicNoticeData();
				disabled = true;
			}
			
			if(token == "ObjectEnd")
			{
				// Notices whose id is already in noticeDataList are skipped, so parsing the same
				// data twice adds no duplicates.
				if(disabled && IsDataAddable(dataTmp.NoticeId))
				{
					noticeDataList.Add(dataTmp);			
				}
			}
			
			if(valStr.Equals("giftid"))
			{				
				reader.Read();
				dataTmp.NoticeId = reader.Value.ToString();
				
			}else if(valStr.Equals("title")){
				
				reader.Read();
				dataTmp.NoticeLabel = reader.Value.ToString();
				
			}else if(valStr.Equals("msg")){
				
				reader.Read();
				dataTmp.NoticeMessage = reader.Value.ToString();
				
			}else if(valStr.Equals("jewel")){
				
				reader.Read();				
				if(reader.Value != null)
				{
					dataTmp.Jewel = (int)reader.Value;					
				}
				
			}else if(valStr.Equals("coin")){
				
				reader.Read();
				if(reader.Value != null)
				{
					dataTmp.Coin = (int)reader.Value;
				}
				
			}else if(valStr.Equals("etc1")){
				
				reader.Read();
				dataTmp.etc0 = reader.Value.ToString();
				
			}else if(valStr.Equals("etc2")){
				
				reader.Read();
				dataTmp.etc1 = reader.Value.ToString();
			}
			else if(valStr.Equals("etc3")){
				
				reader.Read();
				dataTmp.etc2 = reader.Value.ToString();
			}
			else if(valStr.Equals("done")){
				
				reader.Read();
				if((bool)reader.Value)
				{
					dataTmp.isRead = true;
				}else{
					dataTmp.isRead = false;
				}
			}else if(valStr.Equals("disable")){
				
				reader.Read();
				//表示する場合はdisable=false
				if((bool)reader.Value)
				{
					disabled = false;
				}else{
					disabled = true;
				}				
			}else if(valStr.Equals("created_at_int")){
				
				reader.Read();
				// The timestamp is read as whole seconds in an int and widened to double.
				double unixDate = (int)reader.Value;
				dataTmp.issueDate = UnixTimeStampToDateTime(unixDate);
			}
		}
	}
	
	/**日付型から書き換える*/
	private System.DateTime UnixTimeStampToDateTime( double unixTimeStamp )
	{
			// Unix timestamp is seconds past epoch
			System.DateTime dtDateTime = new System.DateTime(1970,1,1,0,0,0,0);
			// The base DateTime has Unspecified kind, which ToLocalTime treats as UTC; a stamp of
			// 86400 gives one day after the epoch in UTC, shifted to the device's time zone.
			dtDateTime = dtDateTime.AddSeconds( unixTimeStamp ).ToLocalTime();
			return dtDateTime;
	}
	
	/**終了*/
	public override void Close(){
		//バックボタン等で戻ったときだけ呼ばれる
		if(viewCamera != null)
		{
			viewCamera.enabled = false;			
		}
		
		if(uiScrollList != null)
		{
			uiScrollList.ClearList(true);
		}
		// Passes the unread count on to UISupportController.CheckNoticeBoxButton.
		UISupportController.Instance.CheckNoticeBoxButton(ActiveNotice);
	}
	
	public override void End()
	{
		// End runs the same cleanup as Close.
		Close();
	}
	
	public override void Enable() {
				
	}
	
	public override void Disable() {
		
	}
	
	public virtual void TapPopUpNextButton()
	{
		// Both popup buttons, and the close button through TapPopUpBackButton, only call Call on
		// the popup created in TapButton.
		mPopup.Call();
	}
	
	public virtual void TapPopUpBackButton()
	{
		mPopup.Call();
	}
	
	private void ChangeElementStatus(int idx)
	{
		// Same copy, change and write-back as in BuildNoticeList, here setting isRead to true.
		PublicNoticeData tmpData = new PublicNoticeData();
		tmpData = noticeDataList[idx];
		tmpData.isRead = true;
		noticeDataList[idx] = tmpData;
	}
	
	/**閉じるボタンを押したとき=PopUp用に作成*/
	public virtual void TapPopUpCloseButton()
	{
		TapPopUpBackButton();
	}
}
