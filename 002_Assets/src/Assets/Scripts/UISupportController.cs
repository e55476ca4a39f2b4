/*
 * Builds the support menu's scroll list of link, jewel box, notice, save file, terms and help
 * buttons, and runs the popups and web requests behind them. Each list button names a method on
 * this controller by string; link buttons store a URL in targetUrl and open it only when the
 * popup's next button is tapped. The jewel box path first commits any locally stored gift, then
 * fetches a new one, stores it and shows its message; a "null" reply switches to an avatar parts
 * request whose messages are queued and shown one popup at a time. The number in popup.No decides
 * what the next, back and close handlers do. Shared flags carry state between the coroutines and
 * those handlers, and the nested CoroutineManager lets a dropped request's reply be ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using LitJson;

public class UISupportController : UISubController
{
    private const int DB_KEY_EXIST = 1;
    private const int DB_KEY_NOT_EXIST = 0;

    public UIScrollList uiScrollList;
    public SpriteText titleLabel;
    public SpriteText versionLabel;
    /// <summary>
    /// Shared scroll view camera taken from UIController in Init; it is enabled while this panel
    /// shows and disabled in Close.
    /// </summary>
    private Camera viewCamera;
    /// <summary>
    /// Set by the link menus and by nothing else here; read by TapPopUpNextButton when the popup
    /// number equals popupNumOpenUrl.
    /// </summary>
    private string targetUrl = string.Empty;

    /// <summary>
    /// Jewel amount parsed from the last fetched gift; CommitJewelValue adds it to the app data and
    /// resets it to 0.
    /// </summary>
    private int JewelGiven;
    /// <summary>
    /// Blocks repeated taps on the jewel box button while a request is in flight; popup handlers
    /// and error paths set it back to true.
    /// </summary>
    private bool IsJewelActivityPressable = true;
    /// <summary>
    /// Result of the verify step: JewelBoxCoroutine fetches a new gift only when this is true, and
    /// CommitJewelValue reads it to decide whether to add jewels.
    /// </summary>
    private bool isJewelReceivable = false;
    /// <summary>
    /// True while the verify step runs before a fetch; a failed commit then shows the network
    /// error, otherwise it only clears isJewelReceivable.
    /// </summary>
    private bool isPreVerify = true;
   
    private readonly int popupNumNetworkError = 1;
    /// <summary>
    /// With no initializer this is 0, the same number the link menus put in popup.No, so the next
    /// button on those popups opens targetUrl.
    /// </summary>
    private readonly int popupNumOpenUrl;
    private readonly int popupNumDNSaveFile = 3;
    private CoroutineManager coroutineManager;
    /// <summary>
    /// Kept across list rebuilds and created only once, so CheckNoticeBoxButton can update the same
    /// item's exclamation animation.
    /// </summary>
    private GameObject NoticeBoxObj;

    /// <summary>
    /// Set true when a gift message is shown and false again in CloseJewelBox.
    /// </summary>
    public static bool IsJewelBoxOpen = false;

	/// <summary>
	/// Holds the gift fields read from the server reply as strings; requestId is the key later used
	/// to commit the gift and delete its local copy.
	/// </summary>
	public class JewelBoxObject{
		public string requestId;
		public string jewelType;
		public string message;
		public string jewelValue;
	}

    /// <summary>
    /// Set by the first Init that has a scroll list; later instances do not replace it.
    /// </summary>
    public static UISupportController Instance;
    
	public override void Init ()
	{
        if (uiScrollList == null) return;
        if (Instance == null) Instance = this;

        // The viewport rect starts at 0.17 of the screen height and is 0.62 tall, so the list is
        // drawn between 17% and 79% of the screen.
        viewCamera = UIController.Instance.UIScrollViewCamera;
		if(viewCamera != null)
		{
            viewCamera.orthographicSize = 0.62f;
            viewCamera.rect = new Rect(0.0f, 0.17f, 1.0f, 0.62f);
            uiScrollList.renderCamera = viewCamera;
			titleLabel.Text = LanguageLibrary.GetText ("SupportLabel");

			// Close clears the list, so reopening rebuilds it, while a second Init on a filled
			// list adds no duplicate buttons.
			if(uiScrollList.Count < 1){
				CreateSupportList();
			}
		}

		if(versionLabel != null){
            versionLabel.Text = LanguageLibrary.GetText("VersionLabel") + " " + CrazyTowerDatabaseHelper.ApplicationVersion;
		}

		viewCamera.enabled = true;
	}

    /// <summary>
    /// Called by name from the how-to-play list button.
    /// </summary>
    private void CallHelpPanel()
    {
        UIController.Instance.CallMenu("HelpListPanel", 0, true, false, true);
    }

	/// <summary>
	/// Each item is a prefab instance whose child "Label" gets localized text and whose button is
	/// wired to a method by name; items appear in the order of the AddItem calls.
	/// </summary>
	private void CreateSupportList()
	{
        GameObject obj;
		UIListButton listButton;

		//for official site.
        obj = Instantiate(Resources.Load("UIRes/HelpItem")) as GameObject;
		if(obj != null){
			listButton = obj.GetComponent<UIListButton>();
			obj.transform.Find ("Label").GetComponent<SpriteText>().Text = LanguageLibrary.GetText("OfficialSiteLabel");
            listButton.scriptWithMethodToInvoke = this;
            // This string must match a method name on this class for the button to reach it.
            listButton.methodToInvoke = "GoToOfficialSite";
		}

		uiScrollList.AddItem(obj);

        //	for FAQ
        obj = Instantiate(Resources.Load("UIRes/HelpItem")) as GameObject;
        if(obj != null){
            listButton = obj.GetComponent<UIListButton>();
            obj.transform.Find ("Label").GetComponent<SpriteText>().Text = LanguageLibrary.GetText("FAQLabel");
            listButton.scriptWithMethodToInvoke = this;
            listButton.methodToInvoke = "GoToFAQ";
        }
        
        uiScrollList.AddItem(obj);
		
		//	for contact.
		obj = Instantiate(Resources.Load("UIRes/HelpItem")) as GameObject;
		if(obj != null){
			listButton = obj.GetComponent<UIListButton>();
			obj.transform.Find ("Label").GetComponent<SpriteText>().Text = LanguageLibrary.GetText("ContactLabel");
			listButton.scriptWithMethodToInvoke = this;
			listButton.methodToInvoke = "GoToContact";
		}	


        uiScrollList.AddItem(obj);

		//for JEWEL BOX.
        obj = Instantiate(Resources.Load("UIRes/HelpItem")) as GameObject;
		if(obj != null){
			listButton = obj.GetComponent<UIListButton>();
			obj.transform.Find ("Label").GetComponent<SpriteText>().Text = LanguageLibrary.GetText("JewelBoxLabel");
			listButton.scriptWithMethodToInvoke = this;
			listButton.methodToInvoke = "StartJewelBoxActivity";
		}		
        
        uiScrollList.AddItem(obj);

        // Created on the first build only; later builds reuse the same notice item.
        if (NoticeBoxObj == null)
        {
            NoticeBoxObj = Instantiate(Resources.Load("UIRes/NoticeItem")) as GameObject;
        }
        
        if (NoticeBoxObj != null)
        {
            UIListButton noticeListButton = NoticeBoxObj.GetComponent<UIListButton>();
            UINoticeItem noticeItem = NoticeBoxObj.GetComponent<UINoticeItem>();
            // A stored value of 1 turns the exclamation animation on; any other value, or no
            // stored value (default 0), turns it off.
            bool isActNotice = PlayerPrefs.GetInt("PublicNotice", 0) == 1 ? true : false;
            if (noticeItem != null) noticeItem.SetExclamAnim(isActNotice);
            NoticeBoxObj.transform.Find("Label").GetComponent<SpriteText>().Text = LanguageLibrary.GetText("NoticeBoxTitle");
            noticeListButton.scriptWithMethodToInvoke = this;
            noticeListButton.methodToInvoke = "OpenNoticeBox";
        }
        uiScrollList.AddItem(NoticeBoxObj);

        //_/_/_/_/_/_/_/_/_/_/_/_/_/
        //	Data Assist Item
        //_/_/_/_/_/_/_/_/_/_/_/_/_/

        obj = Instantiate(Resources.Load("UIRes/HelpItem")) as GameObject;
        if (obj != null)
        {
            listButton = obj.GetComponent<UIListButton>();
            obj.transform.Find("Label").GetComponent<SpriteText>().Text = LanguageLibrary.GetText("DNSaveFileLabel");
            listButton.scriptWithMethodToInvoke = this;
            listButton.methodToInvoke = "ReplaceSaveFile";
        }
        uiScrollList.AddItem(obj);

        obj = Instantiate(Resources.Load("UIRes/HelpItem")) as GameObject;
        if(obj != null)
        {
            listButton = obj.GetComponent<UIListButton>();
            obj.transform.Find("Label").GetComponent<SpriteText>().Text = LanguageLibrary.GetText("TermsTitle");
            listButton.scriptWithMethodToInvoke = this;
            listButton.methodToInvoke = "TermsCondition";
        }
        uiScrollList.AddItem(obj);


        // how to play
        obj = Instantiate(Resources.Load("UIRes/HelpItem")) as GameObject;
        if (obj != null)
        {
            listButton = obj.GetComponent<UIListButton>();
            obj.transform.Find("Label").GetComponent<SpriteText>().Text = LanguageLibrary.GetText("HowToPlayLabel");
            listButton.scriptWithMethodToInvoke = this;
            listButton.methodToInvoke = "CallHelpPanel";
        }
        uiScrollList.AddItem(obj);

    }

    /// <summary>
    /// Disables the camera and empties the list; the empty list makes the next Init call
    /// CreateSupportList again.
    /// </summary>
    public override void Close ()
	{
		if(viewCamera != null){
			viewCamera.enabled = false;
		}
		
		if(uiScrollList != null){
			uiScrollList.ClearList(true);
		}

		isInit = false;
	}
	
	/// <summary>
	/// Ending the panel does the same work as closing it.
	/// </summary>
	public override void End ()
	{
		Close();
	}

    public override void Enable()
    {
        
    }

    public override void Disable()
    {
       
    }

    /// <summary>
    /// Picks the link by language and shows a popup with number 0; the URL is opened only if the
    /// user taps next.
    /// </summary>
    private void GoToOfficialSite()
    {
		string msg = LanguageLibrary.GetText ("OffSiteMsg");
		if(LibraryManager.IsJapaneseLanguage()){
            targetUrl = "http://mobile.publisher.example/news/tower/update/";
		}else{
			targetUrl = "http://www.publisher-online.example/games/freak-tower/";
		}
		popup.Setup (string.Empty, msg, null, this, true);
		popup.No = 0;
		popup.Hide (false);
    }

    private void GoToFAQ()
    {
		string msg = LanguageLibrary.GetText ("FAQMsg");
        if(LibraryManager.IsJapaneseLanguage()){
            targetUrl = "http://www.publisher.example/tower/faq.html";
        }else{
            targetUrl = "http://www.publisher.example/tower/en/faq.html";
        }
        popup.No = 0;
        popup.Setup (string.Empty, msg, null, this, true);
        popup.Hide (false);
    
    }

    private void GoToContact()
    {
		string msg = LanguageLibrary.GetText ("ContactMsg");
		if(LibraryManager.IsJapaneseLanguage()){
			targetUrl = "http://mobile.publisher.example/news/tower/help/index.html";
		}else{
			targetUrl = "http://www.publisher-online.example/games/freak-tower/";
		}

		popup.Setup (string.Empty, msg, null, this, true);
		popup.No = 0;
		popup.Hide (false);
    }

	/// <summary>
	/// Clears IsJewelActivityPressable at once so further taps are ignored until a handler or error
	/// path restores it.
	/// </summary>
	private void StartJewelBoxActivity()
	{
		if(!IsJewelActivityPressable) return;

		IsJewelActivityPressable = false;

		// A blank popup is shown while the loading indicator runs.
		popup.Setup(string.Empty, string.Empty, null, this, false);
		popup.Hide(false);

		if(!UILoadingIndicator.Instance.IsPlaying()){
			UILoadingIndicator.Instance.Play();
		}

        // Uses the cached GUID, then the one stored in the database; if both are empty, the
        // network error popup is shown and no request starts.
        string gUid = CrazyTowerDatabaseHelper.UserGUID;

        if (string.IsNullOrEmpty(gUid))
        {
            gUid = CrazyTowerDatabaseHelper.Instance.SelectGUID();
            if (string.IsNullOrEmpty(gUid))
            {
                if (UILoadingIndicator.Instance.IsPlaying())
                {
                    UILoadingIndicator.Instance.Stop();
                }
                ShowNetworkError();
                return;
            }
        }

		StartCoroutine(JewelBoxCoroutine(gUid));
	}

	/// <summary>
	/// Runs verify, then the gift fetch: a failed verify stops here, a "null" reply goes to
	/// AvatarAssistActivity, and a gift reply is stored locally and shown.
	/// </summary>
	IEnumerator JewelBoxCoroutine(string userGuid)
	{
        // isPreVerify is true only while verifying, so a commit failure in this step shows the
        // network error.
        isPreVerify = true;
		yield return StartCoroutine(VerifyCommitJewelBox());
        isPreVerify = false;

		if(!isJewelReceivable){
			yield break;
		}

		if(coroutineManager == null){
			coroutineManager = new CoroutineManager();
		}

		// ActivateCoroutine returns false when this id is already in the map, so a second fetch
		// while the first is tracked stops here.
		if(!coroutineManager.ActivateCoroutine(CoroutineManager.CRT_ID_JWL_BOX)){
			yield break;
		}

        string jewelBoxUrl = Constants.URLs.jewel_box_get_url + userGuid;		
		
		WWW request = new WWW(jewelBoxUrl);
		yield return request;

		

		// If a popup handler dropped the request while it waited, the reply is discarded; in both
		// cases the map entry is removed.
		if(!coroutineManager.IsCoroutineRunning()){
			coroutineManager.FinalizeCoroutine();
			yield break;
		}

		coroutineManager.FinalizeCoroutine();

        string requestStatus = string.Empty;

        if (SaveFileManager.Instance != null)
        {
            // An empty parse result is treated as a network failure: an error popup with number 1,
            // the button re-enabled and the indicator stopped.
            requestStatus = SaveFileManager.Instance.TryParseToStr(request);
        }
        
        if (string.IsNullOrEmpty(requestStatus))
        {
            popup.Hide(true);
			string mes = LanguageLibrary.GetText("NetworkErrorMsg");
			popup = UIController.Instance.CallPopUp(string.Empty, mes, string.Empty, this, false, 0, true, false);
			popup.No = popupNumNetworkError;
			popup.Hide(false);

            IsJewelActivityPressable = true;

            if(UILoadingIndicator.Instance.IsPlaying()){
                UILoadingIndicator.Instance.Stop();
            }

			yield break;
		}



		// The literal reply "null" means no gift is waiting, so the avatar assist request runs
		// instead.
		if(request.text == "null"){

			yield return StartCoroutine(AvatarAssistActivity(userGuid));
			yield break;
		}

		if(request.error == null)
		{
			JewelBoxObject jwObj = new JewelBoxObject();

			// Walks the tokens; when a token equals a key name, the next Read yields its value.
			// For {"_id":"a1","gift_type":"g","message":"hi","point":"30"} this gives requestId
			// "a1" and jewelValue "30".
			JsonReader reader = new JsonReader(request.text);
			
			while(reader.Read())
			{
				
				string jsonValue = reader.Value != null ? reader.Value.ToString() : string.Empty;
				if(jsonValue.Equals("_id")){
					reader.Read();
					jwObj.requestId = reader.Value.ToString();
				}
				
				if(jsonValue.Equals("gift_type")){
					reader.Read();
					jwObj.jewelType = reader.Value.ToString();
				}
				
				if(jsonValue.Equals("message")){
					reader.Read();
					jwObj.message = reader.Value.ToString();
				}
				
				if(jsonValue.Equals("point")){
					reader.Read();
					jwObj.jewelValue = reader.Value.ToString();
				}
			}

            // Stored locally before the message is shown, so the next verify step can commit it to
            // the server.
            CrazyTowerDatabaseHelper.Instance.InsertJewelBoxObject(jwObj);

            popup.Hide(true);

            IsJewelBoxOpen = true;

            popup.Setup(string.Empty, jwObj.message, null, this, false);
            popup.Hide(false);
            // Number 1 makes the back button call CommitJewelValue, which adds JewelGiven to the
            // player's jewels.
            popup.No = popupNumNetworkError;

            if(UILoadingIndicator.Instance.IsPlaying()){
                UILoadingIndicator.Instance.Stop();
            }

            int jewelValue = 0;
            // "30" parses to 30 and is kept for CommitJewelValue; a non-numeric value leaves
            // JewelGiven unchanged and re-enables the button.
            if(int.TryParse(jwObj.jewelValue, out jewelValue))
            {
                JewelGiven = jewelValue;
            }else{
                IsJewelActivityPressable = true;
            }
        }
        else{
		
			string mes = LanguageLibrary.GetText("NetworkErrorMsg");
			popup = UIController.Instance.CallPopUp(string.Empty, mes, string.Empty, this, false, 0, true, false);
			popup.No = popupNumNetworkError;

            if(UILoadingIndicator.Instance.IsPlaying()){
                UILoadingIndicator.Instance.Stop();
            }
		}
	}

   

	/// <summary>
	/// With no stored gift the player may receive a new one at once; otherwise the stored gift is
	/// committed first and the commit sets isJewelReceivable.
	/// </summary>
	IEnumerator VerifyCommitJewelBox()
	{
        JewelBoxObject jwbObject = CrazyTowerDatabaseHelper.Instance.SelectJewelBoxObject();
        
		if(jwbObject == null){
			isJewelReceivable = true;
			yield return null;
		}else{
			yield return StartCoroutine(CommitJewelBoxObejct(jwbObject.requestId));
		}
	}

	/// <summary>
	/// Confirms a stored gift with the server using the user GUID and the gift's id, then deletes
	/// the local copy on "success".
	/// </summary>
	IEnumerator CommitJewelBoxObejct(string requestId)
	{
        string userGuid = CrazyTowerDatabaseHelper.UserGUID;

        // Without a GUID or a request id nothing is sent, the button is re-enabled and
        // isJewelReceivable is cleared.
        if (string.IsNullOrEmpty(userGuid))
        {
            userGuid = CrazyTowerDatabaseHelper.Instance.SelectGUID();
            if (string.IsNullOrEmpty(userGuid))
            {
                IsJewelActivityPressable = true;
                if (UILoadingIndicator.Instance.IsPlaying())
                {
                    UILoadingIndicator.Instance.Stop();
                }

                isJewelReceivable = false;
                yield break;
            }
        }
        
        
		if(string.IsNullOrEmpty(requestId)){
			IsJewelActivityPressable = true;
			if(UILoadingIndicator.Instance.IsPlaying()){
				UILoadingIndicator.Instance.Stop();
			}

			isJewelReceivable = false;

			yield break;
		}

        string jewelBoxCommitUrl = Constants.URLs.jewel_box_commit_url + userGuid + "&dbid=" + requestId;
		
		// A new manager is only created here; an existing one with a running request makes this
		// commit stop without changing isJewelReceivable.
		if(coroutineManager == null){
			coroutineManager = new CoroutineManager();
		}else{
			if(coroutineManager.IsCoroutineRunning()){
                yield break;
            }
			coroutineManager.ActivateCoroutine(CoroutineManager.CRT_ID_JWL_COMMIT);
		}
		
		WWW request = new WWW(jewelBoxCommitUrl);
		yield return request;

        string resultStr = string.Empty;

        if (SaveFileManager.Instance != null)
        {
            resultStr = SaveFileManager.Instance.TryParseToStr(request);
        }
        
		// An empty reply during the verify step shows the network error and stops.
		if(string.IsNullOrEmpty(resultStr) && isPreVerify){
            ShowNetworkError();
			yield break;
		}

        JsonReader reader = new JsonReader(resultStr);
        string requestResult = string.Empty;
        
        // Only the "status" value is read; any other key is skipped.
        while (reader.Read())
        {
            string jsonValue = reader.Value != null ? reader.Value.ToString() : string.Empty;
            if (jsonValue.Equals("status"))
            {
                reader.Read();
                requestResult = reader.Value.ToString();
            }
        }			

		// On "success" the local copy is deleted and a new gift may be fetched; on any other
		// status the verify step shows the error, otherwise isJewelReceivable is cleared.
		if(requestResult.Equals("success")){
            CrazyTowerDatabaseHelper.Instance.DeleteJewelBoxObect(requestId);

            isJewelReceivable = true;
        }
        else{
			if(isPreVerify){
                ShowNetworkError();
			}else{
				isJewelReceivable = false;
			}

            yield break;
        }
	}

    /// <summary>
    /// Hides any open popup, shows a blank one with the indicator, and starts the first, intro
    /// phase of the save file request.
    /// </summary>
    private void ReplaceSaveFile()
    {
        if(!popup.IsHidden){
            popup.Hide(true);
        }

        popup.Setup(string.Empty, string.Empty, null, this, false);
        popup.Hide(false);

        if (!UILoadingIndicator.Instance.IsPlaying())
        {
            UILoadingIndicator.Instance.Play();
        }

        StartCoroutine(ReplaceSaveFileCoroutine(true));
    }

    /// <summary>
    /// Two phases: the intro request sends only the current tower code and asks the user to
    /// confirm; after next is tapped on popup 3, the second request adds target_fcode and replaces
    /// the save file with the reply.
    /// </summary>
    IEnumerator ReplaceSaveFileCoroutine(bool isIntro = false)
    {

        string tCode = CrazyTowerDatabaseHelper.UserTowerCode;

        // Without a tower code no request is made.
        if (string.IsNullOrEmpty(tCode))
        {
            yield break;
        }
        
        string errorReason = string.Empty;
        string requestPostfix = string.Empty;

        //  Only after a overwrite request received.
        if(!isIntro){
            if(string.IsNullOrEmpty(targetTowerCode)){
                ShowNetworkError();
                yield break;
            }
            requestPostfix = "&target_fcode=" + targetTowerCode;
        }

        string replaceSaveFileUrl = Constants.URLs.account_renew_url + tCode + requestPostfix;
        
        WWW request = new WWW(replaceSaveFileUrl);
        yield return request;

        //  Case request for intro.
        if (isIntro)
        {
            bool isServerWork = true;
            JsonReader reader = null;
            try{
                reader = new JsonReader(request.text);
            }catch(System.Exception){
                isServerWork = false;
            }


            // Reads now_fcode, target_fcode and status from the intro reply; a now_fcode that
            // differs from the local tower code shows the network error.
            while (reader.Read())
            {
                string jsonValue = reader.Value != null ? reader.Value.ToString() : string.Empty;

                if (jsonValue.Equals("now_fcode"))
                {
                    reader.Read();
                    string curTCode = reader.Value.ToString();

                    if (curTCode != tCode)
                    {
                        ShowNetworkError();
                        yield break;
                    }
                }

                if (jsonValue.Equals("target_fcode"))
                {
                    reader.Read();
                    targetTowerCode = reader.Value.ToString();
                }

                if (jsonValue.Equals("status"))
                {
                    reader.Read();
                    errorReason = reader.Value.ToString();
                }
            }

            popup.Hide(true);

            // A non-empty status gives an info popup numbered popupNumOpenUrl; an empty status
            // asks for confirmation with popup 3, whose next button starts the second phase.
            if (!string.IsNullOrEmpty(errorReason))
            {
                if(!isServerWork){
                    ShowNetworkError();
                }else{
                    string mes = LanguageLibrary.GetText("DNSaveFileInfo");
                    popup = UIController.Instance.CallPopUp(string.Empty, mes, string.Empty, this, false, 0, true, false);
                    popup.No = popupNumOpenUrl;
                }
            }else
            {
                // The target tower code fills the localized text's first placeholder.
                string mes = string.Format(LanguageLibrary.GetText("DNSaveFileMsg"), targetTowerCode);
                popup = UIController.Instance.CallPopUp(string.Empty, mes, string.Empty, this, true, 0, true, false);
                popup.No = popupNumDNSaveFile;
            }
            
            popup.Hide(false);

            if (UILoadingIndicator.Instance.IsPlaying())
            {
                UILoadingIndicator.Instance.Stop();
            }
        }
        else
        {
            //  Case request for save.
            if(string.IsNullOrEmpty(request.text)){
                ShowNetworkError();
                yield break;
            }

            if (SaveFileManager.Instance != null)
            {
                if (SaveFileManager.Instance.TryToParseJson(request.text) == -1)
                {
                    SaveFileManager.Instance.ReplaceSavedFile(request);

                }else{
                    ShowNetworkError();
                }

            }
            
        }
    }

	/// <summary>
	/// Works like the other link menus: sets targetUrl and shows popup 0, whose next button opens
	/// it.
	/// </summary>
	private void TermsCondition()
	{
		string msg = LanguageLibrary.GetText ("OffSiteMsg");
		if(LibraryManager.IsJapaneseLanguage()){
            targetUrl = "http://mobile.publisher.example/reg/rules/je.html";
		}else{
            targetUrl = "http://mobile.publisher.example/reg/rules/je.html";
		}
		
		popup.Setup (string.Empty, msg, null, this, true);
		popup.No = 0;
		popup.Hide (false);
	}

    /// <summary>
    /// Called by name from the notice list button.
    /// </summary>
    void OpenNoticeBox()
    {
        UIController.Instance.CallMenu("NoticeBoxPanel", 0, true, false, true);
    }

    /// <summary>
    /// A count above 0 turns the notice item's exclamation animation on; 0 or a negative count
    /// turns it off.
    /// </summary>
    public void CheckNoticeBoxButton(int actNoticeCnt)
    {
        if(NoticeBoxObj != null){
            UINoticeItem noticeItem = NoticeBoxObj.GetComponent<UINoticeItem>();
            if (noticeItem != null)
            {
                if (actNoticeCnt > 0) noticeItem.SetExclamAnim(true);
                else noticeItem.SetExclamAnim(false);
            }
        }
    }

    /// <summary>
    /// Replaces the current popup with an error popup numbered 1, stops the indicator, re-enables
    /// the jewel box button and marks the tracked request dropped.
    /// </summary>
    void ShowNetworkError()
    {
        popup.Hide(true);
        
        string mes = LanguageLibrary.GetText("NetworkErrorMsg");
        popup = UIController.Instance.CallPopUp(string.Empty, mes, string.Empty, this, false, 0, true, false);
        popup.No = popupNumNetworkError;
        popup.Hide(false);

        if(UILoadingIndicator.Instance.IsPlaying()){
            UILoadingIndicator.Instance.Stop();
        }

        IsJewelActivityPressable = true;

        // With this cleared, the back tap on this popup reaches CommitJewelValue, which only sets
        // the flag back to true and adds no jewels.
        isJewelReceivable = false;
        
        if(coroutineManager != null){
            coroutineManager.DropCoroutine();
        }
    }

	/// <summary>
	/// Next on popup 0 opens targetUrl and drops the tracked request; next on popup 3 starts the
	/// second save file phase.
	/// </summary>
	protected override void TapPopUpNextButton ()
	{
		popup.Hide (true);
        Debug.Log("pop no/:: " + popup.No);
		viewCamera.enabled = true;
		
		IsJewelActivityPressable = true;

		if(popup.No == popupNumOpenUrl){

			Application.OpenURL(targetUrl);
			
			//	activity aborted temporary. plz re-run.
			if(coroutineManager != null){
				coroutineManager.DropCoroutine();
			}
			
		}else if(popup.No == popupNumDNSaveFile){
            StartCoroutine(ReplaceSaveFileCoroutine(false));
        }
		
	}
	
	/// <summary>
	/// Back drops the tracked request and stops the indicator; popup 1 then commits the gift's
	/// jewels and popup 2 shows the next queued message.
	/// </summary>
	protected override void TapPopUpBackButton ()
	{
		popup.Hide(true);
		viewCamera.enabled = true;
		IsJewelActivityPressable = true;

		if(coroutineManager != null){
			coroutineManager.DropCoroutine();
		}
		
        if (UILoadingIndicator.Instance.IsPlaying())
        {
            UILoadingIndicator.Instance.Stop();
        }

		//	request to commit JEWEL to the save data.
		if(popup.No == popupNumNetworkError){
			CommitJewelValue();
		}else if(popup.No == 2){
			DisplayMessageQueue();
		}
	}

    /// <summary>
    /// Runs the back handler, then shows one more queued message if the popup number is still 2.
    /// </summary>
    protected override void TapPopUpCloseButton()
    {
        TapPopUpBackButton();
        if(popup.No == 2){
            DisplayMessageQueue();
        }
    }
	
    //	for close button.
	public void CloseJewelBox()
	{
		TapPopUpBackButton();
		IsJewelBoxOpen = false;
	}
    
	/// <summary>
	/// After an error isJewelReceivable is false, so this only restores the flag. Otherwise it
	/// starts the verify step, which commits the stored gift to the server, and adds JewelGiven:
	/// with 30 the player gains 30 and JewelGiven goes back to 0.
	/// </summary>
	private void CommitJewelValue()
	{
		if(!isJewelReceivable){
			isJewelReceivable = true;
			return;
		}

		StartCoroutine(VerifyCommitJewelBox());
		isPreVerify = true;
       
        ApplicationDataManager.AppData.AddJewel(JewelGiven, -50, true, true);
        JewelGiven = 0;
	}

    /// <summary>
    /// Shows one message per call with popup number 2, so each back tap shows the next one; with
    /// three messages the fourth call finds the queue empty and sets it to null.
    /// </summary>
    private void DisplayMessageQueue()
    {
        if (messageQueue != null)
        {
            if (messageQueue.Count > 0)
            {
                string msgStr = messageQueue.Dequeue();
                popup.Hide(true);
                popup.Setup(string.Empty, msgStr, null, this, false);
                popup.No = 2;
                popup.Hide(false);
            }
            else
            {
                messageQueue = null;
            }
        }
    }
                

    /// <summary>
    /// Grants avatar parts from the assist reply and queues one message per new entry; with no new
    /// entries an empty jewel box message is shown.
    /// </summary>
    IEnumerator AvatarAssistActivity(string userGuid)
    {
        if(string.IsNullOrEmpty(userGuid)){
            yield break;
        }

        string assistURL = Constants.URLs.assist_avatar_url + userGuid;

        WWW request = new WWW(assistURL);
        yield return request;

        if (request.error == null)
        {
            if(string.IsNullOrEmpty(request.text)){
                ShowNetworkError();
                yield break;
            }

            string message = LanguageLibrary.GetText("EmptyJewelBox");
            string dbKey = string.Empty;
            
            JsonData jData = new JsonData();

            // A reply starting with '{' is not a list, so it is handled as having no entries.
            if (request.text[0] == '{')
            {
                jData = null;
            }
            else
            {
                string requstStr = request.text;

                // Wraps the list as an object, so [{"_id":"x"}] becomes {"assist":[{"_id":"x"}]}
                // and the entries are read through jData["assist"].
                requstStr = "{\"assist\":" + requstStr + "}";
                jData = JsonMapper.ToObject(requstStr);
            }

            if (jData != null)
            {
                messageQueue = null;

                for (int j = 0; j < jData["assist"].Count; j++)
                {
                    JsonData curJData = jData["assist"][j];

                    dbKey = curJData["_id"].ToString();

                    // The entry's id is a PlayerPrefs key: 0 or unset means not yet granted; after
                    // granting it is set to 1 and saved, so each entry is applied once on this
                    // device.
                    int dVerifier = PlayerPrefs.GetInt(dbKey, 0);

                    if (dVerifier == 0)
                    {
                        for (int i = 0; i < curJData["parts_ids"].Count; i++)
                        {
                            string partStr = curJData["parts_ids"][i].ToString();
                            AvatarPartsManager.Instance.BuyParts(partStr, false, false, true);
                        }
                        message = curJData["message"].ToString();

                        PlayerPrefs.SetInt(dbKey, 1);
                        PlayerPrefs.Save();
                        if (messageQueue == null)
                        {
                            messageQueue = new Queue<string>();
                        }

                        messageQueue.Enqueue(message);
                    }

                    if (UILoadingIndicator.Instance.IsPlaying())
                    {
                        UILoadingIndicator.Instance.Stop();
                    }
                }

                // A null queue means no entry was new, so the empty jewel box message is shown and
                // the button is re-enabled.
                if (messageQueue != null)
                {
                    if (messageQueue.Count > 0)
                    {
                        DisplayMessageQueue();
                    }
                }
                else
                {
                    message = LanguageLibrary.GetText("EmptyJewelBox");
                    popup.Hide(true);
                    popup.Setup(string.Empty, message, null, this, false);
                    popup.No = 2;
                    popup.Hide(false);
                    IsJewelActivityPressable = true;

                    if (UILoadingIndicator.Instance.IsPlaying())
                    {
                        UILoadingIndicator.Instance.Stop();
                    }
                }

            }
            else
            {
                message = LanguageLibrary.GetText("EmptyJewelBox");
                popup.Hide(true);
                popup.Setup(string.Empty, message, null, this, false);
                popup.No = 2;
                popup.Hide(false);
                IsJewelActivityPressable = true;

                if (UILoadingIndicator.Instance.IsPlaying())
                {
                    UILoadingIndicator.Instance.Stop();
                }
            }

        }
        else
        {
            ShowNetworkError();
        }

        yield return null;

    }

	/// <summary>
	/// Tracks one current request id in coroutineId and maps ids to running (1) or suspended (2)
	/// states.
	/// </summary>
	public class CoroutineManager
	{
		public const int CRT_ID_DO_NOTHING 	= 0;
		public const int CRT_ID_JWL_BOX 	= 1;
		public const int CRT_ID_JWL_COMMIT 	= 2;
	
        private readonly int CRD_STATUS_RUNNING = 1;
        private readonly int CRD_STATUS_SUSPEND = 2;

		private Dictionary<int, int> CoroutineMap;
		private int coroutineId;

		public CoroutineManager ()
		{
            CoroutineMap = new Dictionary<int, int>();
			coroutineId = 0;
		}

		//	related with requests.
		public bool ActivateCoroutine(int id)
		{
			if(CoroutineMap == null) CoroutineMap = new Dictionary<int, int>();

			if(CoroutineMap.ContainsKey(id)){
				return false;
			}else{
				coroutineId = id;
				CoroutineMap.Add(coroutineId, CRD_STATUS_RUNNING);
				return true;
			}
		}

		/// <summary>
		/// Marks the current request as suspended; the entry stays, so ActivateCoroutine with that
		/// id still returns false until it is finalized.
		/// </summary>
		public void DropCoroutine()
		{
			if(CoroutineMap == null) CoroutineMap = new Dictionary<int, int>();

			if(CoroutineMap.ContainsKey(coroutineId)){
	
				if(CoroutineMap[coroutineId] == CRD_STATUS_RUNNING){
		            CoroutineMap[coroutineId] = CRD_STATUS_SUSPEND;
				}
			}
		}

		/// <summary>
		/// Removes the current entry and resets the current id to 0.
		/// </summary>
		public void FinalizeCoroutine()
		{
			if(CoroutineMap != null){
				if(CoroutineMap.ContainsKey(coroutineId)){
					CoroutineMap.Remove(coroutineId);
				}
			}
			coroutineId = 0;
		}

		/// <summary>
		/// True only when the current id is in the map with the running state; a dropped request
		/// reports false.
		/// </summary>
		public bool IsCoroutineRunning()
		{
			if(CoroutineMap != null){
				if(CoroutineMap.ContainsKey(coroutineId) && (CoroutineMap[coroutineId] == CRD_STATUS_RUNNING)){
					return true;
				}
			}

			return false;
		}
	}
    
    /// <summary>
    /// Null when no assist messages are waiting; DisplayMessageQueue sets it to null once it is
    /// empty.
    /// </summary>
    Queue<string> messageQueue;
	/// <summary>
	/// Taken from the intro reply's target_fcode and sent as target_fcode in the second save file
	/// request.
	/// </summary>
	private string targetTowerCode = string.Empty;

}
