/*
 * After a battle, spends the floor level-up tickets won in BattleController and lists the result.
 * Init runs FloorUpgrade for the four ticket types, which upgrades floors, saves them and records
 * UpgradeFloorHistory entries in mHistory, then picks the header text and starts AddItem. AddItem
 * adds one UIFloorUpgradeItem row per entry every half second unless skipped. The next button
 * calls TapButton. In boss battles it opens a popup for an external app, handled by the TapPopUp
 * methods; otherwise the first tap skips the animation and a tap after display ends the menu.
 * Close stops AddItem by name, turns off the scroll camera, clears the list and calls
 * BattleController.BattleEnd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIFloorUpgradeListController : UISubController {
    // ==============================================
    // variables
    // ==============================================
    public UICustomScrollList uiScrollList;

    public SpriteText label1;
    public SpriteText label2;
    public SpriteText noneLabel;

    public UISpriteGroupButton next;

    public AudioClip addSe;
    
    private Camera viewCamera;
    
    /// <summary>
    /// isDisplay turns true when AddItem has added every row; isSkip makes AddItem stop waiting
    /// between rows.
    /// </summary>
    private bool isDisplay;
    private bool isSkip;

    /// <summary>
    /// Entries in display order; placeholder entries for ticket types with no floor left to upgrade
    /// are inserted at the front.
    /// </summary>
    private ArrayList mHistory = new ArrayList();

    private UIPopUpMenu mPopup;
    /// <summary>
    /// These three are set by TapButton from the URL scheme data, and read by the popup handlers
    /// and IsAPPAvailable.
    /// </summary>
    private string uRLSchemeStr = string.Empty;
    private string storeUrl = string.Empty;
    private string packageName = string.Empty;

    /// <summary>
    /// チュートリアルチェック
    /// </summary>
    protected override void CheckTutorial()
    {
        if(!TutorialManager.IsFinish("t_levelupticketA")){
            TutorialManager.Instance.StartTutorial("t_levelupticketA",null,false);
        }
    }

    // =============================================
    // 初期化
    // =============================================
    public override void Init()
    {
        // Without a scroll list nothing is set up and isInit stays false.
        if(uiScrollList == null){
            return;
        }
        
        if(next != null){
            next.button.scriptWithMethodToInvoke = this;
            next.button.methodToInvoke = "TapButton";
            next.Hide(false);
        }
        
        viewCamera = UIController.Instance.UIScrollViewCamera;
        if(viewCamera != null){
            // The scroll camera draws into a strip from 17% to 79% of screen height.
            viewCamera.orthographicSize = 0.62f;
            viewCamera.rect = new Rect(0, 0.17f, 1, 0.62f);
            uiScrollList.renderCamera = viewCamera;
        }
        
        bool isFloorUpgrade = false;
        
        mHistory.Clear();
        
        // Runs for each of the four ticket types. isFloorUpgrade becomes true only if some type
        // spent all of its tickets.
        for(int i = 0; i < 4; ++i){
            if(FloorUpgrade(i)){
                isFloorUpgrade = true;
            }
        }

        // The count includes placeholders. If there were no tickets at all it is 0 and the none
        // label shows; if tickets found no floor left to raise, the _b texts show.
        int cnt = mHistory.Count;
        
        isDisplay = false;
        isSkip = false;
        
        StartCoroutine(AddItem());
        
        viewCamera.enabled = true;
        
        if(!isFloorUpgrade){
            if(cnt == 0){
                if(label1 != null){
                    label1.Hide(true);
                }
                if(label2 != null){
                    label2.Hide(true);
                }
                if(noneLabel != null){
                    noneLabel.Text = LanguageLibrary.GetText("NoneLevelUpFloor");
                    noneLabel.Hide(false);
                }
            }else{
                if(label1 != null){
                    label1.Text = LanguageLibrary.GetText("FloorLevelUpFixedLabel1_b");
                    label1.Hide(false);
                }
                if(label2 != null){
                    label2.Text = LanguageLibrary.GetText("FloorLevelUpFixedLabel2_b");
                    label2.Hide(false);
                }
                if(noneLabel != null){
                    noneLabel.Hide(true);
                }
            }
        }else{
            if(label1 != null){
                label1.Text = LanguageLibrary.GetText("FloorLevelUpFixedLabel1_a");
                label1.Hide(false);
            }
            if(label2 != null){
                label2.Text = LanguageLibrary.GetText("FloorLevelUpFixedLabel2_a");
                label2.Hide(false);
            }
            if(noneLabel != null){
                noneLabel.Hide(true);
            }
        }
        
        isInit = true;
    }
    
    public override void Close()
    {
        StopCoroutine("AddItem");
        
        if(viewCamera != null){
            viewCamera.enabled = false;
        }
        
        if(uiScrollList != null){
            uiScrollList.CustomClearList();
        }

        BattleController.Instance.BattleEnd();
    }
    
    /// <summary>
    /// Ends this instance.
    /// </summary>
    public override void End()
    {
        Close();
    }
    
    /// <summary>
    /// Each pass over the floors raises every eligible floor by one level, one ticket per floor,
    /// until the tickets run out. Eligible means floor 10 or above, commercial, not under
    /// construction, and below the cap for this type. For example, type 0 with 3 tickets and two
    /// eligible level-1 floors: the first pass raises both to 2, the second raises the first to 3,
    /// and the method returns true. If a pass finds nothing, a placeholder is inserted and false is
    /// returned, even if upgrades were made earlier.
    /// </summary>
    private bool FloorUpgrade(int type)
    {
        //ボタンを押さなくても毎回やる処理
        int ticket = BattleController.Instance.Tickets[type];
        
        if(ticket <= 0){
            return false;
        }
        
        int maxLevel = 0;
        switch (type)
        {
            case 0:
                // Level caps per ticket type are 3, 6, 9 and 10.
                maxLevel = 3;
                break;
            case 1:
                maxLevel = 6;
                break;
            case 2:
                maxLevel = 9;
                break;
            case 3:
                maxLevel = 10;
                break;
            default:
                break;
        }

        int t = 0;
        while (t < ticket)
        {
            bool isAllLevelUp = true;
            foreach (FloorController floor in FloorManager.FloorList.Values)
            {
                if (floor != null)
                {
                    FloorData data = FloorManager.GetFloorData(floor.Floor);
                    // Floors numbered below 10 are never upgraded.
                    if (floor.Floor < 10)
                    {
                        continue;
                    }
                    if (!data.IsBuilding() && data.IsCommercial() && data.Level < maxLevel)
                    {
                        isAllLevelUp = false;
                        UpgradeFloorHistory history = new UpgradeFloorHistory();
                        history.data = ShopLibrary.GetData(data.FloorId);
                        history.ticket = type;
                        history.before = data.Level;
                        history.after = data.Level + 1;
                        mHistory.Add(history);
                        // The upgrade is applied, the floor's discount rate refreshed and the
                        // change saved to the database during Init, before any row is shown or any
                        // button is pressed.
                        data.Upgrade();
                        floor.UpdateDiscountRate();
                        CrazyTowerDatabaseHelper.Instance.UpgradeFloor(data);
                        t++;
                        if (t >= ticket)
                        {
                            // This leaves only the foreach; the while condition then ends the
                            // outer loop as well.
                            break;
                        }
                    }
                }
            }
            if (isAllLevelUp)
            {
                UpgradeFloorHistory history = new UpgradeFloorHistory();
                history.data = new ShopData("none");
                history.ticket = type;
                history.before = 0;
                history.after = 0;
                // Placed first so the no-floor notice leads the list.
                mHistory.Insert(0, history);
                return false;
            }
        }

        return true;
    }
    
    private void TapButton()
    {
        MissionData mission = BattleController.Instance.GetMissionData();
        if(mission.Type == BattleController.BattleMode.BossBattle)
        {
            int maskIndex = BattleController.Instance.GetMissionIndex(); 
            // In boss battles the mission's ItemId entry at the mission index holds the numeric ID
            // of a URL scheme record; int.Parse throws if the entry is not numeric.
            string uRLId = mission.ItemId[maskIndex];
            URLSchemeFwdLibrary.URLSchemeFwdData data = URLSchemeFwdLibrary.GetData(int.Parse(uRLId));
            if(data == null)
            {
                return;
            }
            
            // The URL opened when the app is found is the scheme followed by the host.
            uRLSchemeStr = data.scheme + data.host;
            
            PopUpData popupData = PopUpLibrary.GetData(data.popupId);
            if(popupData != null)
            {
                string title = LanguageLibrary.GetText(popupData.Title);
                string description = LanguageLibrary.GetText(popupData.Text);

                storeUrl = data.googlePlayURL;
                packageName = data.packageName;

                if (popupData != null)
                {
                    // The popup is kept so TapPopUpBackButton can call Call on it.
                    mPopup = UIController.Instance.CallPopUp(title, description, popupData.Icon, this, true, 0, true);
                }
            }
        }
        else
        {
            // The first tap while rows are still being added only sets isSkip; once every row is
            // shown, the tap ends the menu.
            if(isDisplay){
                UIController.Instance.EndMenu(-1, true);
            }else{
                isSkip = true;
            }
        }
    }
    
    /// <summary>
    /// Reuses the scroll list's object at position cnt, or creates a pooled one and inserts it at
    /// position 0. It fills each row from mHistory with a sound and a 0.5 s wait, so four entries
    /// take about two seconds. Once isSkip is set, the remaining rows are filled in the same frame
    /// with no sound.
    /// </summary>
    private IEnumerator AddItem()
    {
        int cnt = 0;
        int max = mHistory.Count;
        
        if(max > 0){
            // The button reads SKIP only while there are rows to add, and OK once AddItem has
            // finished.
            next.button.Text = "SKIP";
        }
        
        for(int i = 0; i < max; ++i){
            GameObject obj = uiScrollList.GetObject(cnt);
            if(obj == null){
                obj = ObjectPoolManager.CreatePooled(poolPrefab);
                uiScrollList.CustomInsertItem(obj, 0);
            }
            if(obj != null){
                UIFloorUpgradeItem item = obj.GetComponent<UIFloorUpgradeItem>();
                if(item != null){
                    item.InitSetting((UpgradeFloorHistory)mHistory[i]);
                }
                cnt++;
            }
            
            if(!isSkip){
                BriterenSoundManager.playSe(addSe, 1.0f, 1.0f, false);
                yield return new WaitForSeconds(0.5f);
            }
        }
        
        isDisplay = true;
        next.button.Text = "OK";
        
        yield return null;
    }
    
    /// <summary>
    /// Opens the app through its URL scheme when IsAPPAvailable finds it installed; otherwise opens
    /// the store URL, if there is one. Nothing happens when no scheme was set by TapButton.
    /// </summary>
    public virtual void TapPopUpNextButton()
    {
        if(string.IsNullOrEmpty(uRLSchemeStr))
        {
            return;
        }

        bool isAvailable = false;

        isAvailable = IsAPPAvailable();
        if(isAvailable)
        {
            Application.OpenURL(uRLSchemeStr);
        }
        else
        {
            if(!string.IsNullOrEmpty(storeUrl))
            {
                Application.OpenURL(storeUrl);
            }
        }
    }
    
    /// <summary>
    /// Calls Call on the popup, then applies the same skip-or-end rule as a non-boss TapButton.
    /// </summary>
    public virtual void TapPopUpBackButton()
    {
        mPopup.Call();
        if(isDisplay){
            UIController.Instance.EndMenu(-1, true);
        }else{
            isSkip = true;
        }
    }
    
    public virtual void TapPopUpCloseButton()
    {
        TapPopUpBackButton();
    }
    
    /// <summary>
    /// Returns false when packageName is empty or the platform is not Android. Otherwise it walks
    /// PackageManager.getInstalledApplications(0) and compares each package name. Any Java
    /// exception is swallowed and the result found so far is returned. PushLocalFrame and
    /// PopLocalFrame bracket the JNI local references made here.
    /// </summary>
    public bool IsAPPAvailable()
    {
        bool isAvailable = false;

        if (string.IsNullOrEmpty(packageName))
        {
            return false;
        }

        if(Application.platform != RuntimePlatform.Android)
        {
            return isAvailable;
        }

        AndroidJNI.AttachCurrentThread();
        AndroidJNI.PushLocalFrame(0);
        try
        {
            using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    using(AndroidJavaObject joPackageManager = jo.Call<AndroidJavaObject>("getPackageManager"))
                    {
                        using(AndroidJavaObject joApplicationInfoList = joPackageManager.Call<AndroidJavaObject>("getInstalledApplications", 0))
                        {
                            int listSize = joApplicationInfoList.Call<int>("size");
                            for(int i = 0; i < listSize; i++)
                            {
                                string pName = GetPackageName(joApplicationInfoList, i);
                                if(!string.IsNullOrEmpty(pName))
                                {
                                    if(packageName.Equals(pName))
                                    {
                                        isAvailable = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch(System.Exception)
        {
        }
        finally
        {
            AndroidJNI.PopLocalFrame(System.IntPtr.Zero);
        }
        
        return isAvailable;
    }

    /// <summary>
    /// Reads the packageName field of entry index in the Java list, inside its own local frame; any
    /// exception gives an empty string, which the caller skips.
    /// </summary>
    private string GetPackageName(AndroidJavaObject joApplicationInfoList, int index)
    {
        string packageName = string.Empty;
        AndroidJNI.AttachCurrentThread();
        AndroidJNI.PushLocalFrame(0);
        try
        {
            using(AndroidJavaObject item = joApplicationInfoList.Call<AndroidJavaObject>("get", index))
            {
                packageName = item.Get<string>("packageName");
            }
        }
        catch(System.Exception)
        {
            return string.Empty;
        }
        finally
        {
            AndroidJNI.PopLocalFrame(System.IntPtr.Zero);
        }

        return packageName;
    }
}
