/*
 * A persistent singleton that drives startup data loading. Once InitLanguageType has set a
 * language, Update starts a coroutine that waits for BriterenDataTableManager to finish reading
 * every table. The coroutine then creates and loads each library component on this GameObject, and
 * finally sets up the database helper's monster table. IsComplete turns true at the end of Load,
 * and the static language helpers used by the libraries read this object's settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Library Manager
/// </summary>
public class LibraryManager : MonoBehaviour {

    // インスタンス格納用変数
    public static LibraryManager self = null;
    // パブリックなインスタンス取得プロパティ
    public static LibraryManager Instance
    {
        get
        {
            return self;
        }
    }

    public enum LANGUAGE_TYPE {
		LT_JP,
		LT_EN,
        LT_KR
	}

	public LANGUAGE_TYPE LanguageType { get; set; }
	public static bool IsLanguage { get; set; }

    public string debugLanguage = "jp";

    private UIPopUpMenu popup = null;
    private LanguageLibrary langLib;
	private AvatarLibrary	avatarLib;
	private EventLibrary	evLib;
	private ShopLibrary		shopLib;
	private GenerateFloorLibrary	generateFloorLib;
	private VIPLibrary		vipLib;
	private TutorialLibrary	tutorialLib;
	private SNSFeedLibrary	snsFeedLib;
	private EnemyLibrary	emLib;
	private MissionLibrary	missionLib;
	private PopUpLibrary	popupLib;
	private HelpLibrary		helpLib;

    private MonsterLibrary monsterLib;
    private MonsterSkillLibrary skillLib;
    private MonsterEggLibrary monsterEggLib;

    private PetTowerLibrary petTowerLib;
    private PetEnemyLibrary petEnemyLib;
    private PetEnemyBossLibrary petEnemyBossLib;

    private ShiftUserSkillLibrary shiftUserSkillLib;

    private URLSchemeLibrary uRLSchemeLib;
    private URLSchemeFwdLibrary uRLSchemeFwdLib;

    private bool isComplete = false;
    public bool IsComplete
    {
        get
        {
            return isComplete;
        }
    }

	// Use this for initialization
	void Awake() {

        // Only the first instance becomes self; a later one still runs and persists, but Instance
        // keeps returning the first.
        if (self == null)
        {
            self = this;
        }
        // Keeps this object, and so every library component added to it, alive across scene loads.
        DontDestroyOnLoad(gameObject);

        isComplete = false;
	}
	
	// Update is called once per frame
    bool isStart = false;
	void Update() {
        // IsLanguage is static and set by InitLanguageType. isStart makes sure the coroutine
        // starts only once, even though Update keeps running.
        if (isStart == false && IsLanguage == true)
        {
            StartCoroutine(loadTableData());
            isStart = true;
        }
	}

    IEnumerator loadTableData()
    {
        BriterenDataTableManager.Instance.InitLoadDataTableManager();

        // The 0.001-second wait is shorter than a frame, so FinAllLoad is in effect checked once
        // per frame.
        while (BriterenDataTableManager.Instance.FinAllLoad == false)
        {
            yield return new WaitForSeconds(0.001f);
        }

        // Libraries load only after every table is in memory, since each library's Load calls
        // GetTable directly.
        doPostProcess();

        // The database helper is created on demand, and its monster table is set up only after the
        // libraries have loaded.
        if (CrazyTowerDatabaseHelper.Instance == null)
        {
            ApplicationDataManager.Instance.LoadDBInstance();
        }
        CrazyTowerDatabaseHelper.Instance.InitMonsterTable();
    }

    private void doPostProcess()
    {
        Load();
    }

    /// <summary>
    /// Load Library data
    /// </summary>
    public void Load() {


		// Every library is added as a component first, and all Load calls follow. A second call
		// would add the components again and re-run loaders that Add into static dictionaries this
		// method never clears.
		langLib = gameObject.AddComponent<LanguageLibrary>();
		avatarLib = gameObject.AddComponent<AvatarLibrary>();
		evLib = gameObject.AddComponent<EventLibrary>();
		shopLib = gameObject.AddComponent<ShopLibrary>();
		generateFloorLib = gameObject.AddComponent<GenerateFloorLibrary>();
		vipLib = gameObject.AddComponent<VIPLibrary>();
		tutorialLib = gameObject.AddComponent<TutorialLibrary>();
		snsFeedLib = gameObject.AddComponent<SNSFeedLibrary>();
		emLib = gameObject.AddComponent<EnemyLibrary>();
		missionLib = gameObject.AddComponent<MissionLibrary>();
		popupLib = gameObject.AddComponent<PopUpLibrary>();
		helpLib = gameObject.AddComponent<HelpLibrary>();
        monsterLib = gameObject.AddComponent<MonsterLibrary>();
        skillLib = gameObject.AddComponent<MonsterSkillLibrary>();
        monsterEggLib = gameObject.AddComponent<MonsterEggLibrary>();
        uRLSchemeLib = gameObject.AddComponent<URLSchemeLibrary>();
        uRLSchemeFwdLib = gameObject.AddComponent<URLSchemeFwdLibrary>();
        petTowerLib = gameObject.AddComponent<PetTowerLibrary>();
        petEnemyLib = gameObject.AddComponent<PetEnemyLibrary>();
        petEnemyBossLib = gameObject.AddComponent<PetEnemyBossLibrary>();
        shiftUserSkillLib = gameObject.AddComponent<ShiftUserSkillLibrary>();

        shopLib.Load();
        avatarLib.Load();
		evLib.Load();
		langLib.Load();
		generateFloorLib.Load();
		vipLib.Load();
		tutorialLib.Load();
		snsFeedLib.Load();
		emLib.Load();
        missionLib.Load();
        popupLib.Load ();
		helpLib.Load ();
        monsterLib.Load();
        skillLib.Load();
        monsterEggLib.Load();
        petTowerLib.Load();
        petEnemyLib.Load();
        petEnemyBossLib.Load();
        shiftUserSkillLib.Load();

        // URL Scheme
        uRLSchemeLib.Load();
        uRLSchemeFwdLib.Load();


        // Set only after every library has loaded; if any Load throws, it stays false.
        isComplete = true;
    }

    /// <summary>
    /// 言語タイプを指定する
    /// </summary>
    /// <param name="languageType"></param>
    public void InitLanguageType(LANGUAGE_TYPE languageType)
    {
        LanguageType = languageType;
        IsLanguage = true;
    }

    /// <summary>
    /// スマホ本体の言語が日本語か判定
    /// </summary>
    /// <returns></returns>
    public static bool IsJapaneseLanguage()
    {
        // Reads the device system language and ignores LanguageType, so a Japanese device gets
        // Japanese text even with LT_EN set.
        if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 設定された言語タイプが韓国語か判定
    /// </summary>
    /// <returns></returns>
    public static bool IsKoreanLanguage()
    {
        // Needs Instance to be non-null, otherwise a NullReferenceException is thrown.
        if (Instance.LanguageType == LANGUAGE_TYPE.LT_KR)
        {
            return true;
        }
        return false;
    }

    void OnDestroy() {
        self = null;
    }
}
