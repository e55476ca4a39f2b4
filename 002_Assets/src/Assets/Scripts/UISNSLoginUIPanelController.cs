/*
 * Runs the social-login panel. It sets up the Twitter and Facebook login buttons, links to
 * official pages after an off-site warning, and handles an account overwrite for a given SNS ID.
 * Each popup it opens gets a number in popup.No: 0 for the account overwrite, 1 for the update-app
 * prompt and 2 for opening a web page, and the Next and Back handlers branch on that number.
 * AlertSwitchSNS stores which network and ID to use. Agreeing or declining then sends a request
 * built from the user GUID and that ID, and the coroutine either replaces the saved file with the
 * response or shows a result message.
 */
using UnityEngine;
using System.Collections;

public class UISNSLoginUIPanelController : UISubController 
{
	public UISNSLoginButton TwitterButton;
	public UISNSLoginButton FacebookButton;
	
	public UIButton TwitterOfficialBtn;
	public UIButton FacebookOfficialBtn;
	public SpriteText TwitterOfficialText;
	public SpriteText FacebookOfficialText;
	
	/// <summary>
	/// Set by the first instance to run Awake; later instances leave it unchanged.
	/// </summary>
	public static UISNSLoginUIPanelController Instance;
    private readonly int popUpNoForOverwrite = 0;
	private bool isFacebook = true;
	private string targetSNSId = string.Empty;
	private readonly int popUpnoForUpdateApp = 1;
	private readonly int popUpNoForOpenWeb = 2;
	private string targetURL = string.Empty;
	/// <summary>
	/// Responses smaller than this many bytes are checked as JSON before being treated as save
	/// data.
	/// </summary>
	private readonly int MaxTextSize = 100;
	protected override void Awake()
	{
    	if(Instance == null)
    	{
        	Instance = this;
    	}
	}
	
	void Start()
	{
        FacebookAndroid.init();
	}
	
	public override void Init()
    {
        TwitterButton.InitSetting((int)UISNSLoginButton.SNSType.eTwitter);
        FacebookButton.InitSetting((int)UISNSLoginButton.SNSType.eFacebook);
		
		// Officialページへのリンクボタン
		if(TwitterOfficialBtn != null)
		{
			TwitterOfficialBtn.scriptWithMethodToInvoke = this;
			TwitterOfficialBtn.methodToInvoke = "GoToTwitterOfficial";
		}
		if(FacebookOfficialBtn != null)
		{
			FacebookOfficialBtn.scriptWithMethodToInvoke = this;
			FacebookOfficialBtn.methodToInvoke = "GoToFacebookOfficial";
		}
		if(TwitterOfficialText != null)
		{
			TwitterOfficialText.Text = LanguageLibrary.GetText("TwitterOfficialLabel");
		}
		if(FacebookOfficialText != null)
		{
			FacebookOfficialText.Text = LanguageLibrary.GetText("FacebookOfficialLabel");
		}
	}

    /// <summary>
    /// Asks the player to confirm the overwrite for the given SNS ID; if the OverwriteAccountMsg
    /// popup data is missing, it returns before opening a popup or storing the ID.
    /// </summary>
    public void AlertSwitchSNS(bool isFb, string SNSId)
    {
		if(isFb)
		{
            isFacebook = true;
		}
		else
		{
			isFacebook = false;
		}
        PopUpData Data = PopUpLibrary.GetData("OverwriteAccountMsg");
        if (Data == null)
        {
            return;
        }
        string title = LanguageLibrary.GetText(Data.Title);
        string mes   = LanguageLibrary.GetText(Data.Text);
        popup = UIController.Instance.CallPopUp(title, mes, Data.Icon, this, true, 0, true, false);	
        popup.No = popUpNoForOverwrite;
		targetSNSId = SNSId;
    }
	private void GoToTwitterOfficial()
	{
		string mes   = LanguageLibrary.GetText("OffSiteMsg");
		// The official page address depends only on whether the game language is Japanese, and the
		// link opens only after the player confirms popup number 2.
		if(LibraryManager.IsJapaneseLanguage())
		{
			targetURL = "https://twitter.example/tower_official_jp/";
		}
		else
		{
			targetURL = "https://twitter.example/tower_official_en/";
		}
        popup = UIController.Instance.CallPopUp(string.Empty, mes, null, this, true, 0, true, false);	
        popup.No = popUpNoForOpenWeb;
	}
	private void GoToFacebookOfficial()
	{
		string mes   = LanguageLibrary.GetText("OffSiteMsg");
		if(LibraryManager.IsJapaneseLanguage())
		{
			targetURL = "https://facebook.example/tower_official_jp/";
		}
		else
		{
			targetURL = "https://facebook.example/tower_official_en/";
		}
        popup = UIController.Instance.CallPopUp(string.Empty, mes, null, this, true, 0, true, false);	
        popup.No = popUpNoForOpenWeb;
	}
	
	/// <summary>
	/// Builds the account-change request. It uses the cached user GUID, falling back to the
	/// database, and sends nothing when either the GUID or targetSNSId is empty.
	/// </summary>
	private void UpdateSNSAcountInfo(bool doAgree)
	{
		string guid = CrazyTowerDatabaseHelper.UserGUID;
		if(string.IsNullOrEmpty(guid))
		{	// ない場合
			// ユーザGUIDを取得にいく
			guid = CrazyTowerDatabaseHelper.Instance.SelectGUID();
			if(string.IsNullOrEmpty(guid))
			{	// それでも取れないなら処理無し
				return;
			}
		}
		
		if(string.IsNullOrEmpty(targetSNSId))
		{	// ターゲットとなるSNSIdがない
			return;
		}
		
		// バージョン情報
		string version = "&agree=yes&version="+CrazyTowerDatabaseHelper.ApplicationVersion;
		if(doAgree == false)
		{
			version = "&agree=no";
		}		
		
	    string updateUrl = string.Empty;
		if(isFacebook)
		{
			updateUrl = Constants.URLs.account_change_url+guid+"&fbid="+targetSNSId+version;
		}
		else
		{
			updateUrl = Constants.URLs.account_change_url+guid+"&twid="+targetSNSId+version;
		}
		
		StartCoroutine(UpdateSNSAcountInfoCoroutine(updateUrl, doAgree));
	}
	
	/// <summary>
	/// Sends the request and waits for it; only an agreed, error-free response can replace the
	/// saved file.
	/// </summary>
	private IEnumerator UpdateSNSAcountInfoCoroutine(string updateUrl, bool doAgree)
	{
		WWW request = new WWW(updateUrl);
		yield return request;
		
		string message = string.Empty;
		
		// エラーかどうかの確認
		int isJsonText = -1;
		if(request.error == null)
		{	// エラー無し。HttPの踏み処理には成功
			if(doAgree)
			{	// 引き継ぐ
				// Responses of 100 bytes or more skip the parse and keep isJsonText at -1, so they
				// are treated as save data; a short response that parses to 0 or 1 means the app
				// must be updated.
				if(request.size < MaxTextSize)
				{
                	isJsonText = SaveFileManager.Instance.TryToParseJson(request.text);			
				}
				
				if(isJsonText == 0 ||
				   isJsonText == 1
				)
				{	// バージョンアップしてください
					// ポップアップ
		            popup.Setup(string.Empty, LanguageLibrary.GetText("AlertMsgUpdateApp2"), null, this, true, 0, false);
		            // The update prompt reuses popup but shows its NextButton, and number 1 makes
		            // the Next tap open the app update.
		            popup.transform.Find("Base/Button/NextButton").GetComponent<UIButton>().Hide(false);
					popup.No = popUpnoForUpdateApp;
		            UILoadingIndicator.Instance.Stop();
					yield break;
				}
				else
				{
                	message = LanguageLibrary.GetText("OverwriteAccountSuccessMsg");
					
					// 引き継ぐ
					SaveFileManager.Instance.ReplaceSavedFile(request);
				}
			}
		}
		else
		{	// エラー有り
			// Agreeing reports a failed overwrite and declining reports a network error; a
			// declined request that succeeds leaves message empty.
			if(doAgree)
			{
				message = LanguageLibrary.GetText("OverwriteAccountFailMsg");
			}
			else
			{	// 繋がらない時に洩れてくる
				message = LanguageLibrary.GetText("NetworkErrorMsg");
			}
		}
		
		// ポップアップ
		popup.Setup(string.Empty, message, string.Empty, this, true, 0, false);		
	}

	// ポップアップNEXTボタン
	protected override void TapPopUpNextButton()
	{
		// ポップアップMENUの非表示
        popup.Hide(true);
		// The popup number set when the popup was opened decides the action: 0 agrees to the
		// overwrite, 1 opens the app update, and 2 opens targetURL if one is set.
		if(popup.No == popUpNoForOverwrite)
		{	// 同意しました
			UpdateSNSAcountInfo(true);
		}
		else if(popup.No == popUpnoForUpdateApp)
		{	// MyPageへ誘導
			CrazyTower.OpenURL_UpdateApp();
		}
		else if(popup.No == popUpNoForOpenWeb)
		{	// 公式サイトへ
			if(!string.IsNullOrEmpty(targetURL))
			{
				Application.OpenURL(targetURL);
			}
		}
	}
	// ポップアップBackボタン
	protected override void TapPopUpBackButton()
	{
		// ポップアップMENUの非表示
		popup.Hide(true);
		// Only declining the overwrite popup sends a request, with agree=no; other popups just
		// close.
		if(popup.No == popUpNoForOverwrite)
		{	// 同意しません
			UpdateSNSAcountInfo(false);
		}
	}
}
