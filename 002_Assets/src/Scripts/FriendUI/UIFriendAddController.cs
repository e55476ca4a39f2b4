/*
 * Lists friend candidates found through the player's linked Twitter or Facebook accounts and sends
 * friend requests to them. Init wires the SNS buttons, sets up the scroll camera and calls
 * CreateCandidateList. That method reads stored SNS ids from the local database, and
 * CreateSNSCandidate posts them to the server and parses the reply into a per-network list.
 * DisplayCandidates then builds one scroll item per entry. isFacebookShown decides which id list,
 * request type, candidate list and tab button state each step uses, so switching networks reloads
 * the list. Tapping an item leads to CreateFriendRequest, whose result is shown in popups handled
 * by the popup button overrides.
 */
using GameTables;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

//! 塔コードから友達リクエスト UIController
public class UIFrinedAddController : UISubController
{
    /// <summary>
    /// Error reasons are compared exactly with the "info" value the friend request endpoint
    /// returns; a reason not listed here gets the user-not-found popup.
    /// </summary>
    private const string statusErrorDuplicate = "Duplicate request";
    private const string statusErrorIdExist = "User ID error";
    private const string statusErrorAlreadyFriend = "Friend already";

    /// <summary>
    /// Shown only when the active network has no candidates and the player isn't logged into it;
    /// DisplaySNSWindows hides it again on every call.
    /// </summary>
    public UISNSLoginButton loginButton;
    public UIScrollList uiScrollList;

    public UISpriteGroupButton twitter;
    public UISpriteGroupButton facebook;
    public UISpriteGroupButton code;
    public UISpriteGroupButton next;
    public UISpriteGroupButton back;

    /// <summary>
    /// Both lists stay null until the first successful response for that network; DisplayCandidates
    /// treats null as zero items.
    /// </summary>
    private List<FriendTowerData> twitterCandidateList;
    private List<FriendTowerData> facebookCandidateList;

    /// <summary>
    /// Shared scroll camera; it is turned off while loading or while the login button is up, so the
    /// scroll list is out of view, and turned on again once items are shown.
    /// </summary>
    private Camera viewCamera;

    /// <summary>
    /// Starts false, so Twitter candidates load first; this flag picks the id list, the snstype
    /// sent, the list TapListener indexes and which tab button is disabled.
    /// </summary>
    private bool isFacebookShown;
    private bool isTwitterLoggedIn;
    private bool isFacebookLoggedIn;

    public AudioClip tapSE;

    /// <summary>
    /// Called by the code button through the method name set in Init; opens the separate friend
    /// code menu.
    /// </summary>
    private void OpenFriendCodePanel()
    {
        UIController.Instance.CallMenu("FriendCodePanel", 0, true, false, true, null);
    }

    public override void Init()
    {
        var title = gameObject.transform.Find("Base/Title/AddFriendLabel").GetComponent<SpriteText>();
        title.Text = LanguageLibrary.GetText("AddFriendTitle");
        // Page buttons start hidden; this call only applies their localized labels.
        HidePageButton(true);
        if (twitter != null)
        {
            twitter.button.scriptWithMethodToInvoke = this;
            twitter.button.methodToInvoke = "ShowTwitterCandidate";
        }
        if (facebook != null)
        {
            facebook.button.scriptWithMethodToInvoke = this;
            facebook.button.methodToInvoke = "ShowFacebookCandidate";
        }
        if (code != null)
        {
            code.button.scriptWithMethodToInvoke = this;
            code.button.methodToInvoke = "OpenFriendCodePanel";
            code.button.Text = LanguageLibrary.GetText("FriendCode");
        }
        // Without a scroll list, Init stops here, so the camera isn't set up and no candidates are
        // requested.
        if (uiScrollList == null)
        {
            return;
        }
        viewCamera = UIController.Instance.UIScrollViewCamera;
        if (viewCamera != null)
        {
            // The camera covers the screen band from 17% to 79% of its height, with the same 0.62
            // used as the orthographic size.
            viewCamera.orthographicSize = 0.62f;
            viewCamera.rect = new Rect(0, 0.17f, 1, 0.62f);
            uiScrollList.renderCamera = viewCamera;
        }
        // Stays off until DisplayCandidates has items to show.
        viewCamera.enabled = false;
        if (loginButton != null)
        {
            loginButton.Hide(true);
        }
        // Loads the default network's list, which is Twitter because isFacebookShown starts false.
        CreateCandidateList();
    }

    /// <summary>
    /// Hides the scroll view, destroys the list items and stops any spinner left from a pending
    /// load.
    /// </summary>
    public override void Close()
    {
        if (viewCamera != null)
        {
            viewCamera.enabled = false;
        }
        if (uiScrollList != null)
        {
            uiScrollList.ClearList(true);
        }
        if (UILoadingIndicator.Instance.IsPlaying())
        {
            UILoadingIndicator.Instance.Stop();
        }
    }

    public override void End()
    {
        Close();
    }

    /// <summary>
    /// index must be a position in the list of the network currently shown, like the i that
    /// DisplayCandidates passes to InitSetting; the request uses that entry's tower code.
    /// </summary>
    private IEnumerator TapListener(int index)
    {
        if (isFacebookShown)
        {
            StartCoroutine(CreateFriendRequest(facebookCandidateList[index].TowerCode));
        }
        else
        {
            StartCoroutine(CreateFriendRequest(twitterCandidateList[index].TowerCode));
        }

        yield return null;
    }

    /// <summary>
    /// Popup「次へ」ボタンタップ時処理
    /// </summary>
    protected override void TapPopUpNextButton()
    {
        popup.Hide(true);
        // The camera is turned on here, then CreateCandidateList turns it off again until the new
        // results arrive.
        viewCamera.enabled = true;
        CreateCandidateList();
    }

    /// <summary>
    /// Popup「戻る」ボタンタップ時処理
    /// </summary>
    protected override void TapPopUpBackButton()
    {
        popup.Hide(true);
        // Back only brings the scroll view back and keeps the list already shown.
        viewCamera.enabled = true;
    }

    /// <summary>
    /// Every call sends a new server request. The spinner started here is stopped by
    /// DisplayCandidates or by either error path in CreateSNSCandidate.
    /// </summary>
    private void CreateCandidateList()
    {
        if (viewCamera != null)
        {
            viewCamera.enabled = false;
        }
        if (!UILoadingIndicator.Instance.IsPlaying())
        {
            UILoadingIndicator.Instance.Play();
        }
        if (isFacebookShown)
        {
            var siaqDBController = CrazyTowerDatabaseHelper.Instance;
            List<string> idList = siaqDBController.SelectFacebookIdlist();
            StartCoroutine(CreateSNSFriendCandidateList(idList));
        }
        else
        {
            var siaqDBController = CrazyTowerDatabaseHelper.Instance;
            List<string> idList = siaqDBController.SelectTwitterIdlist();
            StartCoroutine(CreateSNSFriendCandidateList(idList));
        }
    }

    /// <summary>
    /// A null or empty id list skips the request and goes straight to DisplayCandidates. That shows
    /// whatever list is already held for the network (null on the first load, so zero items) and
    /// possibly the login button.
    /// </summary>
    private IEnumerator CreateSNSFriendCandidateList(List<string> snsIdList)
    {
        if (snsIdList == null)
        {
            DisplayCandidates();
            yield break;
        }
        if (snsIdList.Count < 1)
        {
            DisplayCandidates();
            yield break;
        }
        if (isFacebookShown)
        {
            // yield return on StartCoroutine waits until the nested request coroutine finishes.
            yield return StartCoroutine(CreateSNSCandidate(snsIdList, true));
        }
        else
        {
            yield return StartCoroutine(CreateSNSCandidate(snsIdList, false));
        }
    }

    private IEnumerator CreateSNSCandidate(List<string> snsIdList, bool isFacebook)
    {
        // Example body: Twitter ids ["111", "", "222"] give {"ctid":<user
        // GUID>,"snstype":"Twitter","idlist":["111","222"]}. Null or empty ids are skipped.
        StringBuilder sb = new StringBuilder();
        LitJson.JsonWriter jWriter = new LitJson.JsonWriter(sb);
        jWriter.WriteObjectStart();

        jWriter.WritePropertyName("ctid");
        jWriter.Write(CrazyTowerDatabaseHelper.UserGUID);

        jWriter.WritePropertyName("snstype");
        if (isFacebook)
        {
            jWriter.Write("Facebook");
        }
        else
        {
            jWriter.Write("Twitter");
        }

        jWriter.WritePropertyName("idlist");
        jWriter.WriteArrayStart();
        for (int i = 0; i < snsIdList.Count; i++)
        {
            if (string.IsNullOrEmpty(snsIdList[i]))
            {
                continue;
            }
            jWriter.Write(snsIdList[i]);
        }
        jWriter.WriteArrayEnd();

        jWriter.WriteObjectEnd();

        WWWForm form = new WWWForm();
        // The JSON travels as form field "f" in a POST.
        form.AddField("f", sb.ToString());
        WWW request = new WWW(Constants.URLs.sns_friend_request_url, form);

        yield return request;

        // On a transport error the spinner stops, an error popup opens and both candidate lists
        // keep their old contents.
        if (request.error != null)
        {
            if (UILoadingIndicator.Instance.IsPlaying())
            {
                UILoadingIndicator.Instance.Stop();
            }
            popup = UIController.Instance.CallPopUp("NetworkErrorMsg", this);
            yield break;
        }

        FriendTowerData ftData = null;
        string responsStatus = string.Empty;
        List<FriendTowerData> tempList = new List<FriendTowerData>();

        // Token-walk parse. The extra reader.Read() after ObjectStart or ObjectEnd moves to the
        // next token, and the property checks further down still examine that token in the same
        // pass, so a property name right after a brace isn't lost.
        LitJson.JsonReader reader = new LitJson.JsonReader(request.text);
        while (reader.Read())
        {
            if (reader.Value == null && reader.Token.ToString().Equals("ObjectStart"))
            {
                reader.Read();
                ftData = new FriendTowerData();
            }
            // Each ObjectEnd reached here tags the current record with the queried network,
            // appends it to tempList and starts a fresh record.
            if (reader.Value == null && reader.Token.ToString().Equals("ObjectEnd"))
            {
                reader.Read();
                if (isFacebook)
                {
                    ftData.FriendType = "Facebook";
                }
                else
                {
                    ftData.FriendType = "Twitter";
                }
                tempList.Add(ftData);
                ftData = new FriendTowerData();
            }
            // Properties are matched by exact name. ctid, fcode, ctname, floor and snsname call
            // ToString on their value directly, while fb, fbname, tw, twname and status turn a
            // null value into an empty string.
            if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("ctid"))
            {
                reader.Read();
                ftData.FriendUid = reader.Value.ToString();
            }
            else if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("fcode"))
            {
                reader.Read();
                ftData.TowerCode = reader.Value.ToString();
            }
            else if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("ctname"))
            {
                reader.Read();
                ftData.FriendName = reader.Value.ToString();
            }
            else if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("floor"))
            {
                reader.Read();
                // floor must be integer text for int.Parse.
                ftData.FloorNum = int.Parse(reader.Value.ToString());
            }
            else if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("fb"))
            {
                reader.Read();
                ftData.FacebookId = reader.Value == null ? string.Empty : reader.Value.ToString();
            }
            else if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("fbname"))
            {
                reader.Read();
                ftData.FacebookName = reader.Value == null ? string.Empty : reader.Value.ToString();
            }
            else if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("tw"))
            {
                reader.Read();
                ftData.TwitterId = reader.Value == null ? string.Empty : reader.Value.ToString();
            }
            else if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("twname"))
            {
                reader.Read();
                ftData.TwitterName = reader.Value == null ? string.Empty : reader.Value.ToString();
            }
            else if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("snsname"))
            {
                // snsname fills the name field of the network being queried. It overwrites an
                // fbname or twname read earlier in the same object, so whichever comes last wins.
                reader.Read();
                if (isFacebook)
                {
                    ftData.FacebookName = reader.Value.ToString();
                }
                else
                {
                    ftData.TwitterName = reader.Value.ToString();
                }
            }
            else if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("status"))
            {
                reader.Read();
                responsStatus = reader.Value == null ? string.Empty : reader.Value.ToString();
            }
        }

        // Only the literal status "error" aborts, and the previous list for this network stays in
        // place. Any other status, or none, keeps the parsed records.
        if (responsStatus == "error")
        {
            popup = UIController.Instance.CallPopUp("NetworkErrorMsg", this);
            if (UILoadingIndicator.Instance.IsPlaying())
            {
                UILoadingIndicator.Instance.Stop();
            }
            yield break;
        }

        // The whole list is replaced, so results from an earlier request aren't merged in.
        if (isFacebook)
        {
            facebookCandidateList = tempList;
        }
        else
        {
            twitterCandidateList = tempList;
        }
        DisplayCandidates();

        yield return null;
    }

    /// <summary>
    /// The argument is the candidate's tower code. The request type follows the network currently
    /// shown, and the values are joined into the query string as they are.
    /// </summary>
    private IEnumerator CreateFriendRequest(string friendGuid)
    {
        string guid = CrazyTowerDatabaseHelper.UserGUID;
        string request_url = Constants.URLs.friend_request_url + "ctid=" + guid + "&fcode=" + friendGuid;
        if (isFacebookShown)
        {
            request_url += "&type=Facebook";
        }
        else
        {
            request_url += "&type=Twitter";
        }
        WWW request = new WWW(request_url);

        yield return request;

        if (request.error != null)
        {
            popup = UIController.Instance.CallPopUp("NetworkErrorMsg", this);
            yield break;
        }

        var reader = new LitJson.JsonReader(request.text);
        string requestStatus = string.Empty;
        string errorReason = string.Empty;
        while (reader.Read())
        {
            // Any token whose text is "status" or "info", whether a name or a value, makes the
            // loop read the next token's value into that field.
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
        if (requestStatus.Equals("error"))
        {
            // Unknown reasons fall back to the user-not-found popup. Any status other than
            // "error", including a missing one, shows the success popup.
            if (errorReason.Equals(statusErrorDuplicate))
            {
                popup = UIController.Instance.CallPopUp("TowerCodeErrorDuplicateRequest", this);
            }
            else if (errorReason.Equals(statusErrorIdExist))
            {
                popup = UIController.Instance.CallPopUp("TowerCodeErrorUserNotExist", this);
            }
            else if (errorReason.Equals(statusErrorAlreadyFriend))
            {
                popup = UIController.Instance.CallPopUp("TowerCodeErrorFriendAlready", this);
            }
            else
            {
                popup = UIController.Instance.CallPopUp("TowerCodeErrorUserNotExist", this);
            }
        }
        else
        {
            popup = UIController.Instance.CallPopUp("SendFriendRequestSuccess", this);
        }
    }

    /// <summary>
    /// Tapping the tab that is already active only resets the button states. Otherwise the flag
    /// switches and the list reloads, and DisplayCandidates sets the tab buttons when loading
    /// finishes.
    /// </summary>
    private void ShowTwitterCandidate()
    {
        if (!isFacebookShown)
        {
            CheckSNSButtonState();
            return;
        }
        isFacebookShown = false;

        BriterenSoundManager.playSe(tapSE, 1, 1, false, 1);

        CreateCandidateList();
    }

    private void ShowFacebookCandidate()
    {
        if (isFacebookShown)
        {
            CheckSNSButtonState();
            return;
        }
        isFacebookShown = true;
        CheckSNSButtonState();

        BriterenSoundManager.playSe(tapSE, 1, 1, false, 1);

        CreateCandidateList();
    }

    /// <summary>
    /// 候補タワーのリストを表示する
    /// </summary>
    private void DisplayCandidates()
    {
        // Old items are destroyed before the new ones are built.
        uiScrollList.ClearList(true);
        viewCamera.enabled = true;

        List<FriendTowerData> friendList = null;

        // The shown network's tab is disabled so it can't be tapped again, and the other tab is
        // enabled.
        if (isFacebookShown)
        {
            facebook.button.controlIsEnabled = false;
            twitter.button.controlIsEnabled = true;
        }
        else
        {
            facebook.button.controlIsEnabled = true;
            twitter.button.controlIsEnabled = false;
        }

        int listCount = 0;
        if (isFacebookShown)
        {
            friendList = facebookCandidateList;
            if (facebookCandidateList != null)
            {
                listCount = facebookCandidateList.Count;
            }
        }
        else
        {
            friendList = twitterCandidateList;
            if (twitterCandidateList != null)
            {
                listCount = twitterCandidateList.Count;
            }
        }

        // One FriendTower prefab is loaded from Resources per entry. For example, three candidates
        // give items 0, 1 and 2 in list order, the same indexes TapListener uses.
        for (int i = 0; i < listCount; ++i)
        {
            GameObject go = Instantiate(Resources.Load("FriendTower")) as GameObject;
            FriendTowerController ctrl = go.GetComponent<FriendTowerController>();
            if (ctrl != null)
            {
                ctrl.InitSetting(i, friendList[i], this);
            }
            uiScrollList.AddItem(go);
        }

        viewCamera.enabled = true;

        // Runs after the items are built and may turn the camera off again to make room for the
        // login prompt.
        DisplaySNSWindows(listCount);

        if (UILoadingIndicator.Instance.IsPlaying())
        {
            UILoadingIndicator.Instance.Stop();
        }
    }

    /// <summary>
    /// With candidates, the camera is turned on. With none, the login button appears (0 for
    /// Twitter, 1 for Facebook) only if the shown network's session isn't active; a logged-in
    /// player with no candidates sees an empty list.
    /// </summary>
    private void DisplaySNSWindows(int candidateNum)
    {
        isTwitterLoggedIn = TwitterAndroid.isLoggedIn();
        isFacebookLoggedIn = FacebookAndroid.isSessionValid();
        if (loginButton != null)
        {
            loginButton.Hide(true);
        }
        if (candidateNum == 0)
        {
            if (!isFacebookShown)
            {
                if (!isTwitterLoggedIn)
                {
                    if (loginButton != null)
                    {
                        loginButton.InitSetting(0);
                        viewCamera.enabled = false;
                    }
                    HidePageButton(true);
                }
            }
            else
            {
                if (!isFacebookLoggedIn)
                {
                    if (loginButton != null)
                    {
                        loginButton.InitSetting(1);
                        viewCamera.enabled = false;
                    }
                    HidePageButton(true);
                }
            }
        }
        else
        {
            viewCamera.enabled = true;
        }
    }

    /// <summary>
    /// Labels are set on every call, hidden or not.
    /// </summary>
    private void HidePageButton(bool isHidden)
    {
        if (next != null)
        {
            next.button.Text = LanguageLibrary.GetText("Next");
            next.Hide(isHidden);
        }
        if (back != null)
        {
            back.button.Text = LanguageLibrary.GetText("Back");
            back.Hide(isHidden);
        }
    }

    /// <summary>
    /// Uses the same tab rule as DisplayCandidates, for taps that don't trigger a reload.
    /// </summary>
    private void CheckSNSButtonState()
    {
        if (isFacebookShown)
        {
            facebook.button.controlIsEnabled = false;
            twitter.button.controlIsEnabled = true;
        }
        else
        {
            facebook.button.controlIsEnabled = true;
            twitter.button.controlIsEnabled = false;
        }
    }
}
