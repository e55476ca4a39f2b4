/*
 * Lets the player see their own tower code, edit their user name, send a friend request by typing
 * another player's tower code, and open a review page for a one-time jewel reward. Init fills
 * labels and fields from the local database and binds field and button callbacks by method name.
 * AddTowerFriend normalizes and checks the typed code, then CreateFriendRequest calls the server
 * and maps the reply to a popup. uiPopUpMenu keeps the latest popup so TapPopUpBackButton can hide
 * it, while initUserName and mMyTowerCode keep the values loaded in Init for later comparison and
 * restoring.
 */
using GameTables;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

//! 塔コードから友達リクエスト UIController
public class UITowerCodeController : UISubController
{
    /// <summary>
    /// Compared exactly with the server's "info" value; reasons not listed here get the
    /// user-not-found popup.
    /// </summary>
    private const string statusErrorDuplicate = "Duplicate request";
    private const string statusErrorIdExist = "User ID error";
    private const string statusErrorAlreadyFriend = "Friend already";
    private const string statusErrorBannedUser = "BAN user";
    private const string statusErrorFriendMax = "MAX friends";
    private const string statusErrorFriendRequestMax = "Request user MAX friends";

    /// <summary>
    /// Required code length: "AB12CD" passes, "AB12C" doesn't.
    /// </summary>
    private const int TOWER_CODE_LENGTH = 6;

    public SpriteText TowerCodeTitle;
    public SpriteText HeaderMessage;

    public UITextField MyTowerCodeField;
    public UITextField UserNameTextField;
    public UITextField TowerCodeTextField;

    public SpriteText reviewTextLabel;

    public UISpriteGroupButton AddButton;
    public UISpriteGroupButton reviewButton;

    private UIPopUpMenu uiPopUpMenu;

    private ApplicationData myAppData;

    public override void Init()
    {
        // App data is fetched once and reused on later Init calls.
        if (myAppData == null)
        {
            myAppData = ApplicationDataManager.AppData;
        }
        TowerCodeTitle.Text = LanguageLibrary.GetText("TowerCodeTitle");

        HeaderMessage.Text = LanguageLibrary.GetText("TowerCodeHeaderMessage");

        // テキストフィールドの初期化
        transform.Find("Base/MyTowerCode/TitleLabel").GetComponent<SpriteText>().Text = LanguageLibrary.GetText("TowerCodeUserLabel");
        transform.Find("Base/MyTowerCode/NameLabel").GetComponent<SpriteText>().Text = LanguageLibrary.GetText("TowerCodeUserNameLabel");

        // ユーザ名
        initUserName = CrazyTowerDatabaseHelper.UserName;
        // An empty stored name falls back to the default name, and the field starts with that
        // value.
        if (string.IsNullOrEmpty(initUserName))
        {
            initUserName = CrazyTowerDatabaseHelper.DefaultUserName;
        }
        if (UserNameTextField != null)
        {
            UserNameTextField.Text = initUserName;
            UserNameTextField.scriptWithMethodToInvoke = this;
            // Callbacks are named by string, so SaveUserName and ResetMyTowerCode must keep these
            // names.
            UserNameTextField.methodToInvoke = "SaveUserName";
            UserNameTextField.customKeyboard = false;
        }

        // 自タワーコード
        mMyTowerCode = CrazyTowerDatabaseHelper.UserTowerCode;

        if (MyTowerCodeField != null)
        {
            // ResetMyTowerCode writes this code back whenever the field's callback fires, so edits
            // to it don't stay.
            MyTowerCodeField.Text = mMyTowerCode;
            MyTowerCodeField.scriptWithMethodToInvoke = this;
            MyTowerCodeField.methodToInvoke = "ResetMyTowerCode";
            MyTowerCodeField.customKeyboard = false;
        }

        TowerCodeTextField.Text = LanguageLibrary.GetText("TowerCodeTextFieldMessage");
        TowerCodeTextField.customKeyboard = false;

        if (AddButton != null)
        {
            AddButton.button.scriptWithMethodToInvoke = this;
            AddButton.button.methodToInvoke = "AddTowerFriend";
        }

        if (reviewButton != null)
        {
            reviewButton.button.scriptWithMethodToInvoke = this;
            reviewButton.button.methodToInvoke = "ReviewButton";
            reviewButton.button.Text = LanguageLibrary.GetText("ReviewLabel");
        }

        if (reviewTextLabel != null)
        {
            string reviewText = string.Empty;
            // Before the review, the jewel reward amount is formatted into the label text.
            if (myAppData.IsReview)
            {
                reviewText = LanguageLibrary.GetText("LaterReviewLabel");
            }
            else
            {
                reviewText = LanguageLibrary.GetText("BeforeReviewLabel");
                reviewText = string.Format(reviewText, GameParameter.Instance.ReviewJewel);
            }
            reviewTextLabel.Text = reviewText;
        }
    }

    // フレンド追加ボタンタップ処理
    private void AddTowerFriend()
    {
        // Lowercase letters are uppercased, so "ab12cd" becomes "AB12CD"; digits and other
        // characters stay as they are.
        string requestCode = TowerCodeTextField.Text;
        //大文字か小文字か判明できない場合があるので、大文字に置き換えてしまう方法をとる
        requestCode = Regex.Replace(requestCode, "[a-z]", m => m.ToString().ToUpper());

        //入力した塔コードが自分の場合はエラーポップ
        if (mMyTowerCode.Equals(requestCode))
        {
            // The own-code check is an exact comparison after uppercasing and runs before the
            // format check.
            uiPopUpMenu = UIController.Instance.CallPopUp("TowerCodeErrorYourself", this);
            return;
        }

        //!入力した塔コードに規定外の文字か存在してないか
        string pattern = @"^[a-zA-Z0-9]+$";
        // After uppercasing, only A-Z and 0-9 can match, and the code must be exactly 6
        // characters; "AB-12C" or "AB12" get the malformed-code popup.
        if (Regex.IsMatch(requestCode, pattern) && requestCode.Length == TOWER_CODE_LENGTH)
        {
            StartCoroutine(CreateFriendRequest(requestCode));
        }
        else
        {
            var text = LanguageLibrary.GetText("MalformTowerCode");
            uiPopUpMenu = UIController.Instance.CallPopUp(string.Empty, text, string.Empty, this, false, 0, true, false);
        }
    }

    private IEnumerator CreateFriendRequest(string friendTowerCode)
    {
        string guid = CrazyTowerDatabaseHelper.UserGUID;
        // Falls back to the GUID stored in the local database when the cached one is empty.
        if (string.IsNullOrEmpty(guid))
        {
            guid = CrazyTowerDatabaseHelper.Instance.SelectGUID();
        }

        // type=towercode marks this request as coming from a typed code.
        string request_url = Constants.URLs.friend_request_url + "ctid=" + guid + "&fcode=" + friendTowerCode + "&type=towercode";
        WWW request = new WWW(request_url);

        yield return request;

        if (!string.IsNullOrEmpty(request.error))
        {
            uiPopUpMenu = UIController.Instance.CallPopUp("NetworkErrorMsg", this);
            yield break;
        }

        var reader = new LitJson.JsonReader(request.text);
        string requestStatus = string.Empty;
        string errorReason = string.Empty;
        while (reader.Read())
        {
            // Any token whose text is "status" or "info" takes the value of the token after it;
            // all other tokens are ignored.
            var jsonValue = reader.Value != null ? reader.Value.ToString() : string.Empty;
            if (jsonValue.Equals("status"))
            {
                reader.Read();
                requestStatus = reader.Value.ToString();
            }
            if (jsonValue.Equals("info"))
            {
                reader.Read();
                errorReason = reader.Value.ToString();
            }
        }

        // エラーハンドル
        string message = string.Empty;
        if (requestStatus.Equals("error"))
        {
            if (errorReason.Equals(statusErrorDuplicate))
            {
                uiPopUpMenu = UIController.Instance.CallPopUp("TowerCodeErrorDuplicateRequest", this);
            }
            else if (errorReason.Equals(statusErrorIdExist))
            {
                uiPopUpMenu = UIController.Instance.CallPopUp("TowerCodeErrorUserNotExist", this);
            }
            else if (errorReason.Equals(statusErrorAlreadyFriend))
            {
                uiPopUpMenu = UIController.Instance.CallPopUp("TowerCodeErrorFriendAlready", this);
            }
            else if (errorReason.Equals(statusErrorBannedUser))
            {
                // These three reasons show fixed English text instead of a localized popup key.
                message = "Banned User";
                uiPopUpMenu = UIController.Instance.CallPopUp(string.Empty, message, string.Empty, this, false, 0, true, false);
            }
            else if (errorReason.Equals(statusErrorFriendMax))
            {
                message = "Too many friends";
                uiPopUpMenu = UIController.Instance.CallPopUp(string.Empty, message, string.Empty, this, false, 0, true, false);
            }
            else if (errorReason.Equals(statusErrorFriendRequestMax))
            {
                message = "Too many requests";
                uiPopUpMenu = UIController.Instance.CallPopUp(string.Empty, message, string.Empty, this, false, 0, true, false);
            }
            else
            {
                uiPopUpMenu = UIController.Instance.CallPopUp("TowerCodeErrorUserNotExist", this);
            }
        }
        else
        {
            uiPopUpMenu = UIController.Instance.CallPopUp("SendFriendRequestSuccess", this);
        }
    }

    /// Popup「戻る」ボタンタップ時処理
    protected override void TapPopUpBackButton()
    {
        //取りあえずここでポップアップを閉じている
        uiPopUpMenu.Hide(true);
    }

    /// <summary>
    /// Holds nothing to release; End relies on it as well.
    /// </summary>
    public override void Close()
    {
    }

    public override void End()
    {
        Close();
    }

    // レビューバナータップ時処理
    private void ReviewButton()
    {
        // Jewels are granted only while IsReview is false. The flag is saved to the database
        // before they are added, and every tap then opens the review page.
        if (!myAppData.IsReview)
        {
            myAppData.IsReview = true;
            CrazyTowerDatabaseHelper.Instance.ChangeReviewStatus(myAppData.IsReview);
            myAppData.AddJewel(GameParameter.Instance.ReviewJewel);
            if (reviewTextLabel != null)
            {
                reviewTextLabel.Text = LanguageLibrary.GetText("LaterReviewLabel");
            }
        }

        // レビュー先を開く
        if (reviewTextLabel != null)
        {
            reviewTextLabel.Text = LanguageLibrary.GetText("LaterReviewLabel");
        }
        CrazyTower.OpenURL_Review();
    }

    private void ResetMyTowerCode()
    {
        // Restores the code loaded in Init and discards whatever was typed.
        MyTowerCodeField.Text = mMyTowerCode;
    }

    private void SaveUserName()
    {
        string userName = UserNameTextField.Text;

        // Saves only non-empty names that differ from the one loaded in Init. initUserName isn't
        // updated here, so later edits are still compared with that first value.
        if (string.IsNullOrEmpty(userName) == false && initUserName.Equals(userName) == false)
        {
            CrazyTowerDatabaseHelper.Instance.UpdateUserName(userName);
        }
    }

    /// <summary>
    /// Both are set in Init before any callback can read them.
    /// </summary>
    private string initUserName = string.Empty;
    private string mMyTowerCode = string.Empty;
}
