/*
 * Starts the main scene and handles app pause and resume. Awake fits the camera to the screen,
 * turns off multitouch, creates two singletons and, unless the asset URL type is Sale, adds a red
 * debug label. Start rebuilds the game state in order: tutorial init, cleared floor and avatar
 * lists, a tutorial tower or the saved data, then floors, avatars, monsters and events, battles,
 * BGM and the Notice component. OnApplicationPause alternates between saving and resuming, and a
 * resume in normal mode first reloads the asset bundles and may stop at a minor-update popup.
 */
using UnityEngine;
using System.Collections;
using UI;

public class InitController : MonoBehaviour {
	private UIPopUpMenu popup;

    // 通知
    private Notice mNotice = null;
    private bool isGamePaused = true;

	public static bool DoNotSuspendForSNS = false;

    private void UpdateOrthographicSize() {
        if (Camera.main != null) {
            // Size is height over width divided by 1.5; 1920 high by 1080 wide gives 1.778 / 1.5 ≈
            // 1.19, while 1080 high by 1920 wide gives 0.5625 / 1.5 = 0.375.
            float aspect = (float)Screen.height / (float)Screen.width;
            float size = aspect / 1.5f;
            Camera.main.orthographicSize = size;
        }
    }

    void Awake () {
        UpdateOrthographicSize();
        Input.multiTouchEnabled = false;
        LuckyTimeController.CreateInstance();
		HitEffectSpawner.CreateInstance();
		
		// The debug URL type shows the debug URL followed by the Android version name, any other
		// type except Sale shows its type name, and Sale shows no label.
		if (BriterenPatchManager.Instance.urlType == BriterenPatchManager.UrlType.BriterenDebug) {
            GameObject obj = new GameObject("DebugText");
            obj.transform.localPosition = new Vector3(19.52126f, -0.7060576f, -2.0f);
            obj.transform.localScale = new Vector3(0.8f ,0.8f, 0.8f);
            obj.layer = LayerMask.NameToLayer("UIComponent");
            SpriteText text = obj.AddComponent<SpriteText>();
            text.Color = new Color(255.0f, 0.0f, 0.0f);
			text.Text = BriterenPatchManager.Instance.BriterenDebugUrl + BriterenPatchManager.Instance.AndroidVersionName;
            text.SetCharacterSize(0.1f);
		} else if (BriterenPatchManager.Instance.urlType != BriterenPatchManager.UrlType.Sale) {
            GameObject obj = new GameObject("DebugText");
            obj.transform.localPosition = new Vector3(19.69209f, -0.7060576f, -2.0f);
            obj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            obj.layer = LayerMask.NameToLayer("UIComponent");
            SpriteText text = obj.AddComponent<SpriteText>();
            text.Color = new Color(255.0f, 0.0f, 0.0f);
			text.Text = "AssetBundle:" + BriterenPatchManager.Instance.urlType.ToString();
            text.SetCharacterSize(0.1f);
		}
    }

    void Start()
    {
        TutorialManager.Instance.Init();

		// Cleared before any restore so the restores below start from empty lists.
		FloorManager.ClearDataList();
		AvatarManager.ClearDataList();

        // Until "t_Battle01" is finished, a tutorial tower takes the place of the saved data and
        // no analytics are sent; the same check later starts the tutorial battle after the
        // restores.
        if (TutorialManager.IsFinish("t_Battle01") == false)
        {
            TutorialManager.Instance.GenerateTotorialTower();
        }
        else
        {
            ApplicationDataManager.Instance.ReadAppData(false);
            StartCoroutine(SendAnalyticData());
        }

        if (FloorManager.Instance != null)
        {
            FloorManager.Instance.RestoreFloor(false);
        }

        if (AvatarManager.Instance != null)
        {
            AvatarManager.Instance.RestoreAvatar();
        }

        if (MonsterManager.Instance != null)
        {
            MonsterManager.Instance.Restore(false);
        }

        if (EventManager.Instance != null)
        {
            // Events are restored for the current dimension, so MoveTowerDimension.Instance must
            // already exist here.
            EventManager.Instance.RestoreEventList(MoveTowerDimension.Instance.CurrentDimension);
        }
        
        if (TutorialManager.IsFinish("t_Battle01") == false)
        {
            TutorialManager.Instance.TutorialBattleStart();
        }

        if (UIController.Instance != null)
        {
            UIController.Instance.GenerateBattle(false);
            UIController.Instance.CheckUnLockBattle ();
            // The mission battle is generated only after the business tutorial and while the tower
            // rank for the current floor count is 1.
            if (TutorialManager.IsFinishBusinessTutorial() && GenerateFloorLibrary.GetTowerRank(FloorManager.FloorCount) == 1)
            {
                UIController.Instance.GenerateMissionBattle();
            }
        }
        
        ApplicationDataManager.PlayBGM(ETrack.eMainBGM);

        if (mNotice == null) {
            // Added once; ResumeRecoveryProcess starts its checking after each resume.
            mNotice = gameObject.AddComponent<Notice>();
        }
    }

    // The tally goes out once the tower has its code (a new tower gets it in the tower-info answer).
    private IEnumerator SendAnalyticData()
    {
        // Checked once per frame; if the code never arrives, the coroutine keeps waiting and
        // nothing is sent.
        while (string.IsNullOrEmpty(CrazyTowerDatabaseHelper.UserTowerCode))
        {
            yield return null;
        }
        AnalyticManager.Instance.SendAnalyticData();
    }

    void OnApplicationPause() {
    	// While this static flag is true, pause events are ignored entirely and isGamePaused
    	// doesn't flip, so the save and resume alternation picks up where it was afterwards.
    	if (DoNotSuspendForSNS) {
    		return;
    	}
        // The method gets no pause flag, so isGamePaused tracks the state: true means this call is
        // a pause and saves, false means it is a resume.
        if (isGamePaused) {
            if (TutorialManager.IsFinishBattleTutorial()) {
                CrazyTowerDatabaseHelper.Instance.UpdateAllTables(FloorManager.CollectSavableFloorList(true), true);
            }
            isGamePaused = false;
        } else {
            ApplicationData appData = ApplicationDataManager.AppData;
            if (appData != null && appData.IsNormalMode()) {
                // Normal mode checks the patch list before resuming; other modes resume at once.
                StartCoroutine("CheckChangePatchList");
            } else {
                ResumeRecoveryProcess();
            }
        }
    }
    
    private void ResumeRecoveryProcess() {
        if (TutorialManager.IsFinishBattleTutorial()) {
            ApplicationDataManager.Instance.ReadAppData(true);
            CrazyTowerDatabaseHelper.Instance.UpdateAllTables(FloorManager.CollectSavableFloorList(false), false);
        }

        // Set back to true so the next call is treated as a pause and saves again.
        isGamePaused = true;

        if (UIMenuBar.Instance != null) {
            UIMenuBar.Instance.InitCoinMove();
        }

        if (mNotice != null) {
            mNotice.StartChecking();
        }
    }
    
    private IEnumerator CheckChangePatchList() {
        BriterenPatchManager.Instance.ReloadAssetBundleProcess();
        while (BriterenPatchManager.Instance.CheckPathList == true) {
            yield return new WaitForEndOfFrame();
        }

        // The flag is cleared before the popup so it shows once; while it is open the resume steps
        // are skipped, and both popup buttons load scene 6 instead.
        if (BriterenPatchManager.Instance.ChangeMinorVersion == true) {
            BriterenPatchManager.Instance.ChangeMinorVersion = false;
        	popup = UIController.Instance.CallPopUp("PatchMinorUpdate", this, false, 0, true);
        } else {
            ResumeRecoveryProcess();
        }
    }
    
    private void TapPopUpBackButton()
    {
    	popup.Hide(true);
    	Application.LoadLevel(6);
    }
    
    private void TapPopUpCloseButton()
    {
    	popup.Hide(true);
    	Application.LoadLevel(6);
    }
}
