/*
 * Keeps the app's shared state in a persistent scene object: the static AppData, the background
 * music clips, and the rebuilt floor and avatar lists. Awake has to run first. It makes sure the
 * save-file, database and notice-box components exist, clears the index files and fills AppData
 * from the database. ReadAppData then loads floors and avatars for the current dimension and
 * credits coins for goods sold while the game was away. It also shows the resulting pop-ups.
 * LoadFriendTowerData is the read-only variant for a friend's tower, with no sales applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ApplicationDataManager : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] bgmClips;

    /// <summary>
    /// Static, so every scene reads and writes the same ApplicationData through the class rather
    /// than through an instance.
    /// </summary>
    public static ApplicationData AppData = new ApplicationData();

    private static ApplicationDataManager instance = null;

    // BGM
    public AudioClip[] BGMClips { get { return bgmClips; } }

    // VisitorGenerateSpan
    private UIPopUpMenu popup;
    private float visitorFrequency;

    // Use this for initialization
    void Awake()
    {
        // Keeps this object, and the components added to it below, alive across scene loads.
        DontDestroyOnLoad(this);

        // Adding the component runs its Awake at once, which sets SaveFileManager.Instance before
        // the next line uses it.
        if (gameObject.GetComponent<SaveFileManager>() == null)
        {
            gameObject.AddComponent<SaveFileManager>();
        }

        SaveFileManager.Instance.DeleteIndexRelatedFiles();

        LoadDBInstance();
        LoadNoticeBoxInstance();

        CrazyTowerDatabaseHelper dbHelper = CrazyTowerDatabaseHelper.Instance;
        // AppData is passed by ref, so the helper may replace the static object itself, not only
        // its fields.
        dbHelper.InitAppData(ref AppData);

        // Copies the inspector-set volume into AppData after InitAppData, so the serialized value
        // replaces whatever InitAppData left there.
        AppData.bgmVolume = bgmVolume;
    }

    public void LoadDBInstance()
    {
        if (CrazyTowerDatabaseHelper.Instance == null) // Default DB Associations
        {
            gameObject.AddComponent<CrazyTowerDatabaseHelper>();
        }
    }

    public void LoadNoticeBoxInstance()
    {
        if (UINoticeBoxController.Instance == null)
            {
                gameObject.AddComponent<UINoticeBoxController>();
            }
        }

    public static ApplicationDataManager Instance
    {
        // Caches the first lookup. The object is found by its root path name, so it must sit at
        // the top of the scene hierarchy.
        get
        {
            if (instance == null)
            {
                GameObject obj = GameObject.Find("/" + Constants.PrefabName.PrefabNameForApplicationData);
                instance = obj.GetComponent<ApplicationDataManager>();
            }

            return instance;
        }
    }

    /// <summary>
    /// Load Application Data 
    /// </summary>
    public void ReadAppData(bool isSuspend = false)
    {

        // FloorDataList is shared with ReadAppData and LoadFriendTowerData, so either one may be
        // the first to create it.
        if(FloorManager.FloorDataList == null)
        {
            FloorManager.FloorDataList = new Dictionary<int, FloorData>();
        }

        CrazyTowerDatabaseHelper dbHelper = CrazyTowerDatabaseHelper.Instance;
        if(dbHelper == null)
            return;

        // When resuming from suspend, the avatar list already in memory is kept. Only a full load
        // re-reads avatars for the current dimension, falling back to dimension 0.
        if (!isSuspend)
        {
            int targetDimension = 0;
            if (MoveTowerDimension.Instance != null)
            {
                targetDimension = MoveTowerDimension.Instance.CurrentDimension;
            }
            else
            {
                Debug.LogWarning ("Cur Tower Dim is null");
            }
            AvatarManager.AvatarDataList = dbHelper.SelectAvatarList(targetDimension);
        }

        GameTables.MultipleDimEntity mData = dbHelper.SelectMultipleDimension(MoveTowerDimension.Instance != null ? MoveTowerDimension.Instance.CurrentDimension : 0);
        if(mData != null)
        {
            AppData.ElvLevel = mData.elv_level;
            AppData.SlotLevel = mData.slot_level;

            if(DisplayFriendTower.IsFromFriendTower)
            {
                ElevatorController.Instance.RecheckElvLevel();
            }
        }

        if(BriterenSNSConst.GetFacebookFriendsNum() < 1 && BriterenSNSConst.GetTwitterFollowersNum() < 1)
        {
            BriterenSNSConst.ResoreSNSFriends();
        }

        int elapsedCoin = 0;
        FloorData floorData = null;
        int entries = dbHelper.FloorEntiryListCount;

        // Seconds per simulated visitor. It starts from the suspend default and uses the
        // floor-generation entry for the current floor count only when that entry gives a positive
        // value, so AdjustSellingStatus never divides by zero or a negative number.
        visitorFrequency = GameParameter.Instance.SellingTimeOnSuspend;
        GenerateFloorData genFloor = GenerateFloorLibrary.GetData(entries);
        if(genFloor != null)
        {
            visitorFrequency = genFloor.visitorFrequency;
            if(visitorFrequency <= 0.0f)
            {
                visitorFrequency = GameParameter.Instance.SellingTimeOnSuspend;
            }
        }

        for (int i = 0; i < entries; ++i)
        {
            // Database entries are 0-based while floor indices start at 11. With 3 entries, i = 0,
            // 1, 2 maps to floors 11, 12, 13.
            int floorIndex = 10 + (i + 1);

            floorData = FloorManager.GetFloorData(floorIndex);

            // A floor not yet in memory is read from the database, and if commercial, its offline
            // sales are settled before it is cached. A floor already in memory is settled in place
            // and its controller is told to prepare again.
            if (floorData == null)
            {
                floorData = dbHelper.SelectFloorData(i);

                if (floorData != null)
                {
                                        
                    if (floorData.IsCommercial())
                    {
                        CommercialFloorData comFloorData = (CommercialFloorData)floorData;
                        elapsedCoin += AdjustSellingStatus(ref comFloorData);
                    }
                    
                    FloorManager.FloorDataList.Add(floorIndex, floorData);
                }
            }
            else if(floorData.IsCommercial())
            {
                CommercialFloorData comFloorData = (CommercialFloorData)floorData;
                elapsedCoin += AdjustSellingStatus(ref comFloorData);

                FloorController floorController = FloorManager.GetFloorController(floorIndex);
                if (floorController != null)
                {
                    floorController.InPreparation();
                }
            }
        }

        // Writes the settled sales state back to the database before the coins are credited.
        CrazyTowerDatabaseHelper.Instance.UpdateFloorListInfo(FloorManager.CollectSavableFloorList(false), -1);

        AppData.AddCoin(elapsedCoin, false, true);

        // The "sales while away" pop-up is skipped in battle and raid modes, when nothing was
        // earned, and when viewing a friend's tower. The coins above are credited in every case.
        if (!AppData.IsBattleMode() && !AppData.IsRaidMode() && elapsedCoin > 0 && !DisplayFriendTower.IsFromFriendTower)
        {
            PopUpData data = PopUpLibrary.GetData("ResumeSale");
            if (data != null)
            {
                string title = LanguageLibrary.GetText(data.Title);
                string msg = string.Format(LanguageLibrary.GetText(data.Text), elapsedCoin);

                popup = UIController.Instance.CallPopUp(title, msg, data.Icon, this, false, 0, true);
            }
        }

        if (!DisplayFriendTower.IsFromFriendTower)
        {
            dbHelper.SendTowerInfo();
            dbHelper.CheckLuckyTime();
        }

        // Each recovery flag is cleared right after its message is shown, so the notice appears
        // once per recovery.
        if (CrazyTowerDatabaseHelper.Instance.didAvatarRecovery)
        {
            String msg = LanguageLibrary.GetText("AvatarRecoveryMsg");
            popup =
                    UIController.Instance.CallPopUp(string.Empty, msg, string.Empty, this);
            CrazyTowerDatabaseHelper.Instance.didAvatarRecovery = false;
        }
        
        if (CrazyTowerDatabaseHelper.Instance.didWorkerRecovery)
        {
            String msg = LanguageLibrary.GetText("WorkerRecoveryMsg");
            popup =
                    UIController.Instance.CallPopUp(string.Empty, msg, string.Empty, this);
            CrazyTowerDatabaseHelper.Instance.didWorkerRecovery = false;
        }
        
        
        /// show url scheme dialog
        TriggerURLSchemeActivity();
    }

    private BRITERENUrlScheme urlScheme;
    public void TriggerURLSchemeActivity()
    {
        // The first call only adds the URL-scheme component. Later calls ask the existing one to
        // check its status.
        if(urlScheme == null)
        {
            urlScheme = gameObject.AddComponent<BRITERENUrlScheme>();
        }
        else
        {
            urlScheme.CheckStatus();
        }
    }


    /// <summary>
    /// Estimates sales made since each product slot's start time, at one unit per visitorFrequency
    /// seconds, capped by remaining stock. It returns the coins earned and updates Sales and
    /// ItemStatus in place. Example: frequency 30 s, 200 s elapsed gives 6 visitors; with 4 in
    /// stock, sales becomes -2, so 4 units are sold, stock is set to 0, the slot is marked off
    /// sale, and revenue is 4 × unit price.
    /// </summary>
    private int AdjustSellingStatus(ref CommercialFloorData comFloorData)
    {
        if (comFloorData == null)
            return 0;

        int totalCoinb = 0;

        // Every commercial floor is treated as having four product slots, 0 to 3, matching the
        // unit-price lookup by slot.
        for (int pdsIdx = 0; pdsIdx < 4; ++pdsIdx)
        {
            if (comFloorData.IsOnSale(pdsIdx))
            {
                int sales = comFloorData.Sales[pdsIdx];

                // A slot marked on sale but with no stock left is switched off without earning
                // anything.
                if (sales <= 0)
                {
                    comFloorData.ItemStatus[pdsIdx] = 0;
                    continue;
                }

                TimeSpan timespan = DateTime.Now - comFloorData.StartTime[pdsIdx];
                int visitors = (int)(timespan.TotalSeconds / visitorFrequency);

                if (visitors > 0)
                {
                    int realSalesVisitors = visitors;
                    sales -= visitors;

                    if (sales < 0)
                    {
                        realSalesVisitors = visitors + sales;
                        sales = 0;
                    }

                    comFloorData.Sales[pdsIdx] = sales;

                    if (comFloorData.Sales[pdsIdx] == 0)
                    {
                        comFloorData.ItemStatus[pdsIdx] = 0;
                    }

                    int unitPrice = GameParameter.Instance.GoodsUnitPrice(pdsIdx);
                    int revenue = unitPrice * realSalesVisitors;
                    
                    totalCoinb += revenue;
                }
            }
        }

        return totalCoinb;
    }

    /// <summary>
    /// This pop-up button handler and the two below all forward to the pop-up last opened by
    /// ReadAppData, which passed this object as its listener.
    /// </summary>
    public void TapPopUpNextButton()
    {
        popup.Call();
    }

    public void TapPopUpBackButton()
    {
        popup.Call();
    }

    public void TapPopUpCloseButton()
    {
        popup.Call();
    }
    
    /// <summary>
    /// Mirrors ReadAppData's floor loop for a friend's tower, using the same 11-based floor
    /// indices, but reads the friend tables and applies no offline sales or coins.
    /// </summary>
    public void LoadFriendTowerData()
    {
        if(FloorManager.FloorDataList == null)
        {
            FloorManager.FloorDataList = new Dictionary<int, FloorData>();
        }
        
        AvatarManager.AvatarDataList = CrazyTowerDatabaseHelper.Instance.SelectFriendAvatarList();
               
        FloorData floorData = null;
        int totalEntries = CrazyTowerDatabaseHelper.Instance.FloorEntiryListCount;
        
        for(int fEntry = 0; fEntry < totalEntries; ++fEntry)
        {
            int floorIndex = 10 + (fEntry + 1);
            floorData = FloorManager.GetFloorData(floorIndex);

            if (floorData == null)
            {
                floorData = CrazyTowerDatabaseHelper.Instance.SelectFriendFloorData(fEntry);

                if (floorData != null)
                {
                        FloorManager.FloorDataList.Add(floorIndex, floorData);
                }
            }
            else if(floorData.IsCommercial())
            {

            }
        }

    }
    
    
    public static void PlayBGM(ETrack trackId)
    {
        // The track enum's numeric value is used directly as an index into the inspector-assigned
        // clip array, so the array order must follow the enum.
        int index = (int)trackId;
        if(Instance != null)
        {
            AudioClip clip = Instance.BGMClips[index];
            BriterenSoundManager.playBgm(clip, AppData.bgmVolume, 0);
        }
    }

    public string AppVersion = "1.0.1";
    public float bgmVolume = 0.8f;
    
    
    
}
