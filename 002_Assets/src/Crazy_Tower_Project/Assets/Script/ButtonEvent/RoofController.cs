/*
 * Drives the controls on the top floor of the tower: the build button, two sign buttons and the
 * label for the next rank's floor. Awake wires the build button and parents the arm object. Start
 * localizes the labels, hides every button and registers the first instance as Instance. Once the
 * battle tutorial is finished, Update hides the buttons in battle and raid modes and shows them
 * again in building mode, with each sign button shown only while its flag, set and cleared by the
 * Display and Hide activity methods, allows it. BuildButton chooses between a new-dimension popup,
 * moving up a dimension, an emergency mission, the build menu and a low-coin popup, and the popup
 * callbacks finish that choice.
 */
using UnityEngine;
using UI;

/// <summary>
/// 最上階の挙動管理クラス
/// </summary>
public class RoofController : MonoBehaviour, IPopUpListener
{
    public UISpriteGroupButton build;		// 増築ボタン
    public SpriteText buildLabel;			// 増築ボタンの説明文
    public GameObject armObject = null;		// ベットするまで持ってる剣
    public SpriteText nextRank;				// 次の階ランク仮
    public SpriteText nextRankFloor;		// 次の階の階数仮
    public UISpriteGroupButton TakanoSignButton = null;
    public UISpriteGroupButton QuararixSignButton = null;
	/// <summary>
	/// The popup last opened by BuildButton; the three TapPopUp callbacks act on it, so they expect
	/// BuildButton to have opened one first.
	/// </summary>
	private UIPopUpMenu uiPopUpMenu;
    private ApplicationData myAppData;

    public AudioClip CoworkMainSE = null;

    /// <summary>
    /// Set once the battle tutorial is finished and never cleared; until then Update leaves every
    /// button as Start left it.
    /// </summary>
    private bool isSetup = false;
    /// <summary>
    /// Set by DisplayCoworkActivity and cleared by HideCoworkActivity; while set, Update shows the
    /// first sign button in building mode and hides it in battle and raid modes, and
    /// isQuararixEvent does the same for the second sign button.
    /// </summary>
    private bool isEvent;
    private bool isQuararixEvent;

	/// <summary>
	/// Update writes the next-rank label only when NextRankFloor differs from this value.
	/// </summary>
	private int prFloor = -1;
    /// <summary>
    /// Sound handle from playSe, shared by both sign buttons, so a tap on either doesn't start the
    /// effect again while it is still playing.
    /// </summary>
    private int effectId = -1;
	
    /// <summary>
    /// Only the first instance to run Start is stored here; later ones leave it unchanged.
    /// </summary>
    public static RoofController Instance = null;

    void Awake() {
        if(build != null) {
            // The button calls the method by its name, so renaming BuildButton breaks the tap
            // without a compile error.
            build.button.scriptWithMethodToInvoke = this;
            build.button.methodToInvoke = "BuildButton";
            build.button.controlIsEnabled = true;
        }

        myAppData = ApplicationDataManager.AppData;

        if(armObject != null) {
            armObject.transform.parent = transform;
            // As a child of the roof the arm moves with it, and this position is relative to the
            // roof.
            armObject.transform.localPosition = new Vector3( -0.33f, 0.36f, -4.1f );
        }
    }
    void Start () {
        if( buildLabel != null) {
            buildLabel.Text = LanguageLibrary.GetText("BuildFloor");
        }

        if(build != null) {
            build.Hide(true);
        }

		if( nextRank != null )
		{
			nextRank.Text = LanguageLibrary.GetText( "NextTowerRank" );
		}

        if (Instance == null)
        {
            Instance = this;
        }

        if (TakanoSignButton != null)
        {
            TakanoSignButton.button.scriptWithMethodToInvoke = this;
            TakanoSignButton.button.methodToInvoke = "OpenCoworkTop";
            TakanoSignButton.Hide(true);
        }

        if (QuararixSignButton != null)
        {
            QuararixSignButton.button.scriptWithMethodToInvoke = this;
            QuararixSignButton.button.methodToInvoke = "OpenQuararixTop";
            QuararixSignButton.Hide(true);
        }
    }

    //ボタンを非表示にする（外から使う）
    public void HideBuildButton()
    {
        // Update can undo this on the next frame: in building mode it shows the button again
        // whenever the current dimension is the highest and not the final one.
        build.Hide(true);
    }

    //ボタンを表示する（外から使う）
    public void ShowBuildButton()
    {
        build.Hide(false);
    }

    void Update() {

        if(isSetup) {

            if( myAppData.IsBattleMode() == true ) {
                // バトル画面
                if(build.IsHidden() == false) {
                    build.Hide(true);
                }
                if(isEvent && !TakanoSignButton.IsHidden())
                {
                    TakanoSignButton.Hide(true);
                }
                if (isQuararixEvent && !QuararixSignButton.IsHidden())
                {
                    QuararixSignButton.Hide(true);
                }
            } else if( myAppData.IsRaidMode () ) {
                // レイド画面
                if(build.IsHidden() == false) {
                    build.Hide(true);
                }
                if (isEvent && !TakanoSignButton.IsHidden())
                {
                    TakanoSignButton.Hide(true);
                }
                if (isQuararixEvent && !QuararixSignButton.IsHidden())
                {
                    QuararixSignButton.Hide(true);
                }
            } else {
                // 建設画面
                if(build.IsHidden() == true && MoveTowerDimension.Instance.CurrentDimension == MoveTowerDimension.Instance.MaxDimension && !MoveTowerDimension.Instance.IsFinalDim())
				{
                    build.Hide(false);
                }

                if (isEvent && TakanoSignButton.IsHidden())
                {
                    TakanoSignButton.Hide(false);
                }
                if (isQuararixEvent && QuararixSignButton.IsHidden())
                {
                    QuararixSignButton.Hide(false);
                }
                
                // Enabled again each frame so the rule below is applied afresh: with exactly six
                // floors the button stays disabled until the tutorial "t_LuckyTime4" is finished,
                // and at any other floor count it is enabled.
                build.button.controlIsEnabled = true;
				// 建設ムービー見るまでは建物押せない
				if(FloorManager.FloorCount == 6) {
					if(!TutorialManager.IsFinish("t_LuckyTime4")) {
						build.button.controlIsEnabled = false;
					} else {
						build.button.controlIsEnabled = true;
					}
				}
            }

        } else {
            // バトルチュートリアルは終わったか
            if( TutorialManager.IsFinishBattleTutorial() ) {
                isSetup = true;
            }
        }

		// 次の増築で見れる階数を表示
		if( nextRankFloor != null )
		{
			// NextRankFloor 0 shows "Max", and so does any value once an extra dimension exists;
			// otherwise, for example, 12 shows "12F".
			int f = FloorManager.Instance.NextRankFloor;
			if( f != prFloor )
			{
				if( f == 0 )
					nextRankFloor.Text = "Max";
				else
					nextRankFloor.Text = MoveTowerDimension.Instance.MaxDimension > 0 ? "Max" : string.Format( "{0:D}F", f );
			}
		}
    }

    void BuildButton()
    {
        if (UIController.IsOpenMenu == true)
        {
            return;
        }

        int tEventFloorNum = FloorManager.Instance.GetEventFloorNum();
        // When the next dimension can be reached: from the highest dimension a confirmation popup
        // offers to create one, which TapPopUpNextButton finishes with AddDimension; from a lower
        // dimension the tower simply moves up.
        if (FloorManager.Instance.IsNextDimMovable() == true)
        {
            if (MoveTowerDimension.Instance.MaxDimension == MoveTowerDimension.Instance.CurrentDimension)
            {
					#region プラス次元ポップアップを表示
					PopUpData tData = PopUpLibrary.GetData( "CreateNextDim" );
					if( tData != null ){
						string title = LanguageLibrary.GetText(tData.Title);
						string text = LanguageLibrary.GetText(tData.Text);
						// The popup number NextDimension is what TapPopUpNextButton checks to tell
						// this popup from the low-coin one.
						uiPopUpMenu = UIController.Instance.CallPopUp( title, text, tData.Icon, this, true, (int)ePopUpName.NextDimension, true );	// isTapCloseNext
					}
					#endregion
            }
            else
            {
                MoveTowerDimension.Instance.MoveUpTowerDImension();
            }
        }
        else
        {
            // booth01を突破していなければ何もしない
            if( TutorialManager.IsFinish("t_FinishBattle") == false ) {
                return;
            }

            // Emergency missions are ignored once any extra dimension exists, because misId is
            // then forced to -1.
            int misId = CheckEmergencyMission();
            if(MoveTowerDimension.Instance.MaxDimension > 0)
            {
                misId = -1;
            }
            if (misId >= 0) {
                // ブースイベント発生
                UIController.StartEmergencyMission(misId);
            } else {
                // ブースイベントなし
                if ( FloorManager.Instance.CheckBuildCoin () == true)
                {
                    // With enough coins the build menu opens; otherwise the low-coin popup's next
                    // button leads to the trade menu through TapPopUpNextButton.
                    UIController.Instance.CallMenu ( "BuildMenuPanel", 0 );
                }
                else
                {
                    uiPopUpMenu = UIController.InsufficientCoin ((int)eBuildMenuName.Coin, this);
                }
            }
        }
    }

    /////////////////////////////////////////////////////////////
    // Menu Methods
    /////////////////////////////////////////////////////////////
    public void TapPopUpNextButton()
    {
        // Any popup other than the new-dimension one came from the coin check, so its next button
        // opens the trade menu.
        uiPopUpMenu.Hide(true);
		if( uiPopUpMenu.No == (int)ePopUpName.NextDimension )
		{
			MoveTowerDimension.Instance.AddDimension();
		}
        else {
            UIController.Instance.CallMenu( "TradeMenuPanel", 0 );
        }
    }

    public void TapPopUpBackButton()
    {
        uiPopUpMenu.Hide(true);
    }

    public void TapPopUpCloseButton()
    {
        uiPopUpMenu.Hide(true);
    }

    // 危機が訪れていれば返す
    // 無ければ-1
    private int CheckEmergencyMission()
    {
        // Walks emergency missions by index from 0 and returns the Id of the first one that is
        // open and has a stored battle record with Win 0, skipping missing entries, closed
        // missions and missing records; if index 0 is closed and index 1 is open with Win 0, index
        // 1's Id is returned.
        MissionData mis = null;
        for (int i = 0; i < MissionLibrary.EmergencyMissionCount; ++i) {
            mis = MissionLibrary.GetData(EventData.TYPE_EVENT, i);
            if (mis != null) {
                if (MissionLibrary.IsOpenMission(mis)) {
                    BattleScoreData score = CrazyTowerDatabaseHelper.Instance.SelectBattleInfo(mis.Id);
                    if (score != null) {
                        if (score.Win == 0) {
                            return mis.Id;
                        }
                    }
                }
            }
        }
        return -1;
    }

    private void OpenCoworkTop()
    {
        if (UIController.IsOpenMenu == true)
        {
            return;
        }

        // The sound starts only if the last one from either sign button has finished.
        if (CoworkMainSE != null)
        {
            if (BriterenSoundManager.IsPlaySe(effectId) == false)
            {
                effectId = BriterenSoundManager.playSe( CoworkMainSE, 1.0f, 1.0f, false, 1);
            }
        }

        UIController.Instance.CallMenu("CoworkTopPanel", 0, true, false, false);
    }

    // ウサヴィッチ
    private void OpenQuararixTop()
    {
        if (UIController.IsOpenMenu == true)
        {
            return;
        }

        if (CoworkMainSE != null)
        {
            if (BriterenSoundManager.IsPlaySe(effectId) == false)
            {
                effectId = BriterenSoundManager.playSe(CoworkMainSE, 1.0f, 1.0f, false, 1);
            }
        }

        UIController.Instance.CallMenu("QuararixTopPanel", 0, true, false, false);
    }

    // コラボ〜〜〜！！
    public void DisplayCoworkActivity()
    {
        // Only sets the flag, and only after the business tutorial; Update then shows the button
        // on the next building-mode frame.
        if (TakanoSignButton != null && TutorialManager.IsFinishBusinessTutorial())
        {
            isEvent = true;
        }
    }

    // 終了
    public void HideCoworkActivity()
    {
        if (TakanoSignButton != null)
        {
            // Hidden here at once, since outside battle and raid modes Update only ever shows the
            // button.
            TakanoSignButton.Hide( true );
            isEvent = false;
        }
    }

    // レ〜〜〜ディ〜〜〜！！
    public bool DisplayQuararixActivity()
    {
        // Returns true when the flag was set, false when the button is missing or the business
        // tutorial isn't finished.
        if (QuararixSignButton != null && TutorialManager.IsFinishBusinessTutorial())
        {
            isQuararixEvent = true;
            return true;
        }
        return false;
    }

    // 終了
    public bool HideQuararixActivity()
    {
        // Returns false and changes nothing when no second sign button is assigned.
        if(QuararixSignButton != null)
        {
            QuararixSignButton.Hide (true);
            isQuararixEvent = false;
            return true;
        }
        return false;
    }
}
