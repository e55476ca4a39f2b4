/*
 * Runs the breeding-mode menu for one monster on one floor. Init binds the floor's room controller
 * and the monster, starts feeding mode, sets which buttons are usable and may advance a chain of
 * tutorial steps. Buttons call methods of this class by name, as set up in Awake. Each paid action
 * opens one popup tagged with an EPopUp value and stores its price in mNeedJewel;
 * TapPopUpNextButton reads the tag back, checks jewels, runs the matching logic method and
 * deducts. Update polls the monster to restore buttons once a production ends, and touch gestures
 * raycast into the scene to clean up feces.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 育成モードのメニュー.
/// </summary>
public class UIBreedingModeMenu : Layout2D
{
    /// <summary>
    /// Popup tags passed to CallPopUp and read back as mPopup.No in TapPopUpNextButton to pick what
    /// confirming does; eRaid onward continue from 3, so eRankLimited is 16, and eNone (0) is also
    /// the value No is reset to after handling.
    /// </summary>
    private enum EPopUp
    {
        eNone = 0,
        eFitness = 1,
        eEvolution = 2,
        eRaid,
        eDoping,
        eDopingError,
        eAutoCleaning,
        eAutoCleaningError,
        eCoinError,
        eJewelError,
        eSop,
        eSopError,
        eSopAndRaid,
        eNotEnoughStones,
        eRankLimited,
    }
    /// <summary>
    /// メニューボタンのグループ.
    /// </summary>
    public UISpriteGroupButton[] menuGroups = null;

    /// <summary>
    /// ヘルプボタンのグループ.
    /// </summary>
    public UISpriteGroupButton[] helpGroups = null;

    /// <summary>
    /// ボタンのグループ(ハリー).
    /// </summary>
    public UISpriteGroupButton hurryButton = null;

    /// <summary>
    /// ボタンのグループ(進化).
    /// </summary>
    public UISpriteGroupButton evolButton = null;

    /// <summary>
    /// テキスト(モンスター名).
    /// </summary>
    public SpriteText titleLabel = null;

    /// <summary>
    /// 自動掃除の残り回数.
    /// </summary>
    public SpriteText countLabel = null;

    /// <summary>
    /// テキスト群.
    /// </summary>
    public SpriteText[] labels = null;

    /// <summary>
    /// 賄賂ボタン.
    /// </summary>
    public UIButton GraftButton = null;

    /// <summary>
    /// modeで使いそうなもの
    /// </summary>
    public UIGauge mExpGauge = null;
    public SpriteText mExpLabel;
    public SpriteText mExpValue;

    /// <summary>
    /// Set by Init; reused for menu calls, for RaidManager.InitRaidMode, and to fetch the room
    /// controller again in Cleaning.
    /// </summary>
    private int mFloorId = 0;
    /// <summary>
    /// Jewel price of the pending paid popup, set when the popup opens and read on confirm; a
    /// single field is enough because every opener first checks that no popup is showing.
    /// </summary>
    private int mNeedJewel = 0;

    private Vector2 mScrollPosition = new Vector2(0, 0);

    /// <summary>
    /// ポップアップ.
    /// </summary>
    private UIPopUpMenu mPopup = null;
    /// <summary>
    /// Room controller of mFloorId, cast from FloorManager's result; Init starts its feeding mode
    /// and OnDisable ends it.
    /// </summary>
    private MonsterRoomController mRoomCtrl = null;
    private MonsterController mMonsterCtrl = null;
    /// <summary>
    /// True while waiting for a production (feeding or evolution) to finish; Update polls it,
    /// restores the buttons once the monster is idle, then clears it.
    /// </summary>
    public bool isReturnCheck = false;
    /// <summary>
    /// Set between StartLevelUpProduction and EndLevelUpProduction; while true, Update skips the
    /// RequestIndustry check.
    /// </summary>
    private bool isRaidLevelUp = false;


    /// <summary>
    /// Last count written to countLabel; starting at -1 makes the first Update write the label for
    /// any non-negative count.
    /// </summary>
    private int mPreCount = -1;

    /// <summary>
    /// Color tags placed before a color word by GetStoneNameFromType; whiteStr follows the color
    /// word so the rest of the name shows in white.
    /// </summary>
    readonly string yellowStr = "[#FEF779]";
    readonly string greenStr = "[#9AD76D]";
    readonly string blueStr = "[#86D7F6]";
    readonly string redStr = "[#F05048]";
    readonly string whiteStr = "[#FFFFFF]";
    /// <summary>
    /// インスタンス.
    /// </summary>
    public static UIBreedingModeMenu Instance = null;
    /// <summary>
    /// Instance is only set by the first menu to wake, so a later copy never replaces it. Each menu
    /// and help group's button is pointed at this object with the group's GameObject name as the
    /// method to call, so a group must be named exactly after a method here, such as
    /// ManagementButton or HelpFood.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (Instance == null)
        {
            Instance = this;
        }
        // Assign the targets to the relevant buttons.
        foreach (var group in menuGroups)
        {
            if (group != null)
            {
                group.button.scriptWithMethodToInvoke = this;
                group.button.methodToInvoke = group.name;
            }
        }
        foreach (var group in helpGroups)
        {
            if (group != null)
            {
                group.button.scriptWithMethodToInvoke = this;
                group.button.methodToInvoke = group.name;
            }
        }
        if (evolButton != null)
        {
            evolButton.button.scriptWithMethodToInvoke = this;
            evolButton.button.methodToInvoke = "EvolutionButton";
        }
        if (hurryButton != null)
        {
            hurryButton.button.scriptWithMethodToInvoke = this;
            hurryButton.button.methodToInvoke = "HurryButton";
        }

        // 賄賂ボタン.
        if (GraftButton != null)
        {
            GraftButton.scriptWithMethodToInvoke = this;
            GraftButton.methodToInvoke = "BribeButton";
        }
    }

    /// <summary>
    /// Each label's GameObject name is used as its localization key.
    /// </summary>
    void Start()
    {
        foreach (var label in labels)
        {
            if (label != null)
            {
                label.Text = LanguageLibrary.GetText(label.name);
            }
        }
    }

    /// <summary>
    /// Runs three checks each frame: restoring buttons after a production, calling
    /// RequestIndustry(-1, true) while feeding with a hidden balloon, and refreshing the
    /// auto-cleaning count. The second check is skipped while isReturnCheck is set, during a raid
    /// level-up, or while the tutorial locks breeding.
    /// </summary>
    private void Update()
    {
        if (mMonsterCtrl != null)
        {
            // 進化から帰ってきたか？
            if (isReturnCheck)
            {
                // Waits until IsProduction turns false, then re-evaluates the evolution button,
                // re-enables all buttons and refreshes the gauge, and only then clears the flag,
                // so this branch runs once per production.
                if (!mMonsterCtrl.IsProduction())
                {
                    CheckDisplayEvolutionButton();
                    SwitchButton(true);

                    if (mExpGauge != null)
                    {
                        mExpGauge.Value = mMonsterCtrl.ExpRatio;
                    }
                    isReturnCheck = false;
                }
            }
            // LVUP演出中だったら、お腹を壊したくない
            else if (!isRaidLevelUp)
            {
                // チュートリアル中は、強制的に不調にならない
                if (!TutorialManager.IsLockBreeding())
                {
                    // Both conditions must hold. After the call the help buttons are refreshed,
                    // and SwitchHelpButton then shows or hides them according to the monster's new
                    // feeding state.
                    if (mMonsterCtrl.IsFeeding() && mMonsterCtrl.IsHiddenBalloon())
                    {
                        // お腹を壊すべきであるな
                        mMonsterCtrl.RequestIndustry(-1, true);
                        SwitchHelpButton(true);
                    }
                }
            }
        }


        // The label text is only rewritten when the room's count changes, not on every frame.
        if (countLabel != null && mRoomCtrl != null)
        {
            int tempCount = mRoomCtrl.AutoCleaningCount;

            if (mPreCount != tempCount)
            {
                countLabel.Text = tempCount.ToString();
                mPreCount = tempCount;
            }
        }
    }

    /// <summary>
    /// 有効.
    /// </summary>
    void OnEnable()
    {
        //  マウスのドラッグイベントを開始.
        FingerGestures.OnFingerMoveBegin += FingerGestures_OnFingerMoveBegin;

        //  マウスの移動を監視.
        FingerGestures.OnFingerMove += FingerGestures_OnFingerMove;

        //  マウスのドラッグイベントを終了.
        FingerGestures.OnFingerMoveEnd += FingerGestures_OnFingerMoveEnd;


        //  マウスのクリックイベントを開始.
        FingerGestures.OnFingerStationaryBegin += FingerGestures_OnFingerStationaryBegin;

        //  マウスの停止イベント.
        FingerGestures.OnFingerStationary += FingerGestures_OnFingerStationary;

        //  マウスのクリックイベントを終了.
        FingerGestures.OnFingerStationaryEnd += FingerGestures_OnFingerStationaryEnd;

        // 自動配達ボタンを消す.
        UIAutoDeliveryButton.Instance.Hide(true);
    }

    /// <summary>
    /// 無効.
    /// </summary>
    void OnDisable()
    {
        //  マウスのドラッグイベントを開始.
        FingerGestures.OnFingerMoveBegin -= FingerGestures_OnFingerMoveBegin;

        //  マウスの移動を監視.
        FingerGestures.OnFingerMove -= FingerGestures_OnFingerMove;

        //  マウスのドラッグイベントを終了.
        FingerGestures.OnFingerMoveEnd -= FingerGestures_OnFingerMoveEnd;


        //  マウスのクリックイベントを開始.
        FingerGestures.OnFingerStationaryBegin -= FingerGestures_OnFingerStationaryBegin;

        //  マウスの停止イベント.
        FingerGestures.OnFingerStationary -= FingerGestures_OnFingerStationary;

        //  マウスのクリックイベントを終了.
        FingerGestures.OnFingerStationaryEnd -= FingerGestures_OnFingerStationaryEnd;

        // Removes the monster's balloon and ends the room's feeding mode that Init started, so
        // closing the menu leaves the room as it was before.
        if (mMonsterCtrl != null)
        {
            mMonsterCtrl.DestroyBalloon();
        }

        if (mRoomCtrl != null)
        {
            mRoomCtrl.EndFeedingMode();
        }

        // 暴走度のトリガーチェック.
        CopWarningLevel.Instance.UpdateTrigger();
    }

    /// <summary>
    /// ボタンの切り替え.
    /// </summary>
    private void SwitchButton(bool enable)
    {
        // The help part can end up disabled even when enable is true, because SwitchHelpButton
        // forces enable to false whenever the monster is not feeding.
        SwitchMenuButton(enable);
        SwitchHelpButton(enable);

        if (evolButton != null)
        {
            evolButton.button.controlIsEnabled = enable;
        }

        // 閉じるボタン.
        UIController.Instance.HideCloseButton(!enable);
    }

    /// <summary>
    /// ボタンの切り替え(メニュー).
    /// </summary>
    private void SwitchMenuButton(bool enable)
    {
        // Null entries are skipped, so unassigned slots in the inspector array are allowed.
        foreach (var group in menuGroups)
        {
            if (group != null)
            {
                group.button.controlIsEnabled = enable;
            }
        }
    }

    /// <summary>
    /// ボタンの切り替え(ヘルプ).
    /// </summary>
    private void SwitchHelpButton(bool enable, string name = "")
    {
        // Chooses the title key and the hurry button's visibility from the monster state. If the
        // monster is feeding, the title is BeforeMonsterHelpLabel and hurry is hidden. If it is
        // not feeding and not producing, help is disabled, hurry is shown and the title is
        // AfterMonsterHelpLabel. If it is producing, help is disabled and the title is
        // RuntimeMonsterHelpLabel. With no monster, nothing is forced.
        string titleStr = "BeforeMonsterHelpLabel";

        if (mMonsterCtrl != null)
        {
            // 食事中でなければ、強制的に無効にする
            if (!mMonsterCtrl.IsFeeding())
            {
                enable = false;

                if (!mMonsterCtrl.IsProduction())
                {
                    if (hurryButton != null)
                    {
                        hurryButton.Hide(false);
                    }

                    titleStr = "AfterMonsterHelpLabel";
                }
                else
                {
                    titleStr = "RuntimeMonsterHelpLabel";
                }
            }
            else if (hurryButton != null)
            {
                hurryButton.Hide(true);
            }
        }

        foreach (var group in helpGroups)
        {
            if (group != null)
            {
                // An empty name applies the change to every group. A non-empty name changes only
                // the group with that name and leaves the others as they were, which lets the
                // tutorial reveal just HelpFood.
                if (string.IsNullOrEmpty(name))
                {
                    group.Hide(!enable);
                }
                else if (name == group.name)
                {
                    group.Hide(!enable);
                }
            }
        }

        if (titleLabel != null)
        {
            titleLabel.Text = LanguageLibrary.GetText(titleStr);
        }
    }

    /// <summary>
    /// インデックスをセットする.
    /// </summary>
    public bool Init(int floorId, MonsterController monster)
    {
        // Returns true when a tutorial step leaves the menu locked. monster must be non-null,
        // because its ExpRatio and IsProduction are read without a check. The floor must map to a
        // MonsterRoomController, or the cast throws.
        bool isFeedingTutorial = false;
        mFloorId = floorId;
        mRoomCtrl = (MonsterRoomController)FloorManager.GetFloorController(floorId);
        if (mRoomCtrl != null)
        {
            mRoomCtrl.StartFeedingMode();
        }
        mMonsterCtrl = monster;

        if (mExpGauge != null)
        {
            mExpGauge.Value = mMonsterCtrl.ExpRatio;
        }

        // If a production is already running when the menu opens, the buttons stay off and Update
        // restores them once it ends.
        if (mMonsterCtrl.IsProduction())
        {
            SwitchButton(false);
            isReturnCheck = true;
        }
        else
        {
            SwitchButton(true);
        }

        // チュートリアルの時はボタン一時押せなくする
        if (TutorialManager.IsLockBreeding())
        {
            isFeedingTutorial = true;
            SwitchButton(false);

            // Each branch matches the first unfinished tutorial step whose previous step is
            // finished, so reopening the menu resumes the chain. For example, with t_BreedingHelp1
            // finished and t_BreedingHelp2 not, the second branch runs.
            if (TutorialManager.IsFinish("t_BreedingHatching") && !TutorialManager.IsFinish("t_BreedingHelp1"))
            {
                mMonsterCtrl.RequestIndustry(1, true);
                SwitchHelpButton(true, "HelpFood");
                // Assumes helpGroups has at least one entry; the first group is what the tutorial
                // points at.
                TutorialManager.Instance.StartTutorial("t_BreedingHelp1", helpGroups[0].gameObject, false, null);
            }
            else if (TutorialManager.IsFinish("t_BreedingHelp1") && !TutorialManager.IsFinish("t_BreedingHelp2"))
            {
                // Places 20 feces so the cleaning steps have something to clear; this uses
                // mRoomCtrl without a null check.
                for (int i = 0; i < 20; ++i)
                {
                    mRoomCtrl.PlacementFeces(0);
                }

                TutorialManager.Instance.StartTutorial("t_BreedingHelp2", null, false, null);
                StartCoroutine("CheckTutorial");
            }
            else if (TutorialManager.IsFinish("t_BreedingHelp2") && !TutorialManager.IsFinish("t_BreedingCleaning1"))
            {
                for (int i = 0; i < 20; ++i)
                {
                    mRoomCtrl.PlacementFeces(0);
                }

                TutorialManager.Instance.StartTutorial("t_BreedingCleaning1", null, false, null);
                isReturnCheck = false;

                if (hurryButton != null)
                {
                    hurryButton.Hide(true);
                }
                StartCoroutine("CheckTutorial");
            }
            else if (TutorialManager.IsFinish("t_BreedingCleaning1") && !TutorialManager.IsFinish("t_BreedingCleaning2"))
            {
                // throuth
                TutorialManager.Finish("t_BreedingCleaning2");
                StartCoroutine("CheckTutorial");
            }
            else if (TutorialManager.IsFinish("t_BreedingCleaning2") && !TutorialManager.IsFinish("t_BreedingEnd"))
            {
                // Last tutorial step: starts it, then unlocks breeding and enables the buttons, so
                // the return value is false.
                TutorialManager.Instance.StartTutorial("t_BreedingEnd", null, false, null);
                TutorialManager.UnLockBreeding();
                isFeedingTutorial = false;
                SwitchButton(true);
            }
            else
            {
                // No breeding tutorial step is pending, so the lock is released and the menu
                // behaves normally.
                TutorialManager.UnLockBreeding();
                isFeedingTutorial = false;
                SwitchButton(true);
            }
        }

        // isRaidLevelUp is reset here, so a level-up flag left over from an earlier menu session
        // no longer suppresses Update's check.
        CheckDisplayEvolutionButton();
        isRaidLevelUp = false;
        return isFeedingTutorial;
    }


    #region UI Operation
    /// <summary>
    /// ボタンイベント(メニューメニュー).
    /// </summary>
    private void ManagementButton()
    {
        // The feeding view is closed before the monster menu opens for the same floor.
        UIController.Instance.CloseFeeding();
        UIController.Instance.CallMenu("MonsterMenuPanel", mFloorId, true, false, true);
    }

    /// <summary>
    /// ボタンイベント(メニュー → 魔物改造).
    /// </summary>
    private void MonsterDopingButton()
    {
        // Does nothing while another popup is showing, so only one popup and one mNeedJewel are
        // pending at a time.
        if (mPopup == null)
        {
            mNeedJewel = GameParameter.MonsterDopingJewel;

            PopUpData data = PopUpLibrary.GetData("MonsterDoping");

            if (data != null)
            {
                string title = LanguageLibrary.GetText(data.Title);
                // The localized text takes the jewel price as {0}.
                string text = string.Format(LanguageLibrary.GetText(data.Text), mNeedJewel);

                mPopup = UIController.Instance.CallPopUp(title, text, data.Icon, this, true, (int)EPopUp.eDoping);
            }
        }
    }

    /// <summary>
    /// ボタンイベント(メニュー → 掃除ロボット).
    /// </summary>
    private void AutoCleaningButton()
    {
        if (mPopup == null)
        {
            mNeedJewel = GameParameter.AutoCleaningJewel;

            PopUpData data = PopUpLibrary.GetData("AutoCleaning");

            if (data != null)
            {
                string title = LanguageLibrary.GetText(data.Title);
                // The text takes the number of cleanings bought as {0} and the jewel price as {1}.
                string text = string.Format(LanguageLibrary.GetText(data.Text), GameParameter.AutoCleaningCount, mNeedJewel);

                mPopup = UIController.Instance.CallPopUp(title, text, data.Icon, this, true, (int)EPopUp.eAutoCleaning);
            }
        }
    }

    /// <summary>
    /// ボタンイベント(ハリー).
    /// </summary>
    private void HurryButton()
    {
        if (mMonsterCtrl != null)
        {
            if (mPopup == null)
            {
                // While the monster is feeding, an error popup is shown instead of a price;
                // otherwise the price comes from the monster's FitnessJewel.
                if (mMonsterCtrl.IsFeeding())
                {
                    mPopup = UIController.Instance.CallPopUp("ErrorRestHurry", this, false, (int)EPopUp.eFitness);
                }
                else
                {
                    mNeedJewel = mMonsterCtrl.FitnessJewel;

                    PopUpData data = PopUpLibrary.GetData("RestHurry");

                    if (data != null)
                    {
                        string title = LanguageLibrary.GetText(data.Title);
                        string text = string.Format(LanguageLibrary.GetText(data.Text), mNeedJewel);

                        mPopup = UIController.Instance.CallPopUp(title, text, data.Icon, this, true, (int)EPopUp.eFitness);
                    }
                }
            }
        }
        else
        {
            ZDLogger.DebugLog("Missing Monster", ZDLogger.ELog.eNormal);
        }
    }

    /// <summary>
    /// ボタンイベント(レイド).
    /// </summary>
    private void RaidButton()
    {
        // Has three outcomes: a monster that cannot raid gets the RankLimited notice; if
        // CopWarningLevel allows a raid, the raid list opens; otherwise a popup offers to pay and
        // then raid through the eSopAndRaid path. Nothing happens while auto-delivery is working.
        if (UIAutoDeliveryButton.Instance.IsWorking) { return; }

        if (!RaidManager.IsMonsterRaidable(mMonsterCtrl))
        {
            mPopup = UIController.Instance.CallPopUp(string.Empty, LanguageLibrary.GetText("RaidProhibited"), "alert_kathynormal",
                this, false, (int)EPopUp.eRankLimited);
        }
        else if (CopWarningLevel.Instance.IsRaidable())
        {
            UIController.Instance.CloseFeeding();

            // モンスターとフロアを記録.
            RaidManager.Instance.InitRaidMode(mMonsterCtrl, mFloorId);

            // RaidList.
            UIController.Instance.CallMenu("RaidListPanel", 0, true, false, true);
        }
        else
        {
            // The price offered in this popup; on confirm, TapPopUpNextButton runs BrideAndRaid.
            int count = 5;

            mNeedJewel = count;

            string str = string.Format(LanguageLibrary.GetText("NotAbleToRaidMsg"), mNeedJewel);
            mPopup = UIController.Instance.CallPopUp(string.Empty, str, null,
                        this, true, (int)EPopUp.eSopAndRaid);
        }
    }

    /// <summary>
    /// ボタンイベント(賄賂).
    /// </summary>
    public void BribeButton()
    {
        // Public, and also wired to GraftButton in Awake. It does nothing during the raid or
        // general tutorial, or while the monster is producing.
        if (RaidManager.IsInstantiated && RaidManager.Instance.IsTutorial()) { return; }
        if (TutorialManager.Instance.IsTutorial) { return; }
        if (mMonsterCtrl.IsProduction()) { return; }

        if (mPopup == null)
        {
            if (CopWarningLevel.Instance.IsBridable())
            {
                mNeedJewel = 5;

                PopUpData data = PopUpLibrary.GetData("Bribe");

                if (data != null)
                {
                    string title = LanguageLibrary.GetText(data.Title);
                    string text = string.Format(LanguageLibrary.GetText(data.Text), mNeedJewel);

                    mPopup = UIController.Instance.CallPopUp(title, text, data.Icon, this, true, (int)EPopUp.eSop);
                }
            }
            else
            {
                string str = LanguageLibrary.GetText("NotAbleToGraftMsg");
                // Popup number 100 matches no EPopUp case, so confirming falls to the default
                // branch and only closes the popup.
                mPopup = UIController.Instance.CallPopUp(string.Empty, str, null,
                            this, false, 100);
            }
        }
    }

    /// <summary>
    /// ボタンイベント(進化).
    /// </summary>
    private void EvolutionButton()
    {
        // EvolutionLogic fills evolSkilIndex through ref, and that index picks the stone
        // requirement from mBaseData.stones. Stone id 0 means no stone is needed. If no other id
        // is present, the plain text is formatted with 1. Otherwise the popup lists one line per
        // non-zero stone id.
        if (mPopup == null)
        {
            PopUpData data = PopUpLibrary.GetData("BeforeEvolution");

            if (data != null)
            {
                int evolSkilIndex = -1;
                string title = LanguageLibrary.GetText(data.Title);

                mMonsterCtrl.EvolutionLogic(ref evolSkilIndex);
                List<int> stoneNumberMap = CrazyTowerDatabaseHelper.Instance.SelectEvolutionStone();
                string msg = string.Empty;
                Dictionary<int, int> stoneIdToCount = CrazyTowerDatabaseHelper.Instance.GetStoneIdAndCount(mMonsterCtrl.mBaseData.stones[evolSkilIndex]);
                List<string> stoneName = new List<string>();
                bool hasValidStone = false;
                if (stoneIdToCount != null)
                {
                    // Type0の場合は石が不要な設定なので飛ばす.
                    foreach (int stoneId in stoneIdToCount.Keys)
                    {
                        if (stoneId == 0)
                        {
                        }
                        else
                        {
                            stoneName.Add(GetStoneNameFromType(stoneId));
                            hasValidStone = true; // Type0以外で進化石が存在した
                        }
                    }
                }

                // 進化石が不要な場合.
                if (!hasValidStone)
                {
                    msg = string.Format(LanguageLibrary.GetText(data.Text), 1);

                    mPopup = UIController.Instance.CallPopUp(title, msg, data.Icon,
                        this, true, (int)EPopUp.eEvolution);
                }
                else
                {
                    if (evolSkilIndex > 3)
                    {
                        evolSkilIndex = 1;
                    }
                    if (stoneIdToCount != null)
                    {
                        foreach (int type in stoneIdToCount.Keys)
                        {
                            stoneName.Add(GetStoneNameFromType(type));
                        }
                    }
                    msg = LanguageLibrary.GetText("SweetsRequiredTitle");
                    int idx = 0;
                    // idx only advances for non-zero ids, and type-1 indexes
                    // SelectEvolutionStone's list. For example, with keys {0, 4}, key 0 is skipped
                    // (temp is -1), and key 4 gives a line with stoneName[0], stoneIdToCount[4]
                    // and stoneNumberMap[3].
                    foreach (int type in stoneIdToCount.Keys)
                    {
                        int temp = type -1;
                        if (temp >= 0)
                        {
                            msg = msg + "\n" + string.Format(LanguageLibrary.GetText("SweetsRequiredDetail"), stoneName[idx], stoneIdToCount[type], stoneNumberMap[temp]);
                            idx++;
                        }
                    }


                    mPopup = UIController.Instance.CallPopUp(title, msg, data.Icon,
                            this, true, (int)EPopUp.eEvolution);
                }
            }
        }
    }

    /// <summary>
    /// Types 1 to 12 are grouped in runs of three per color (green, yellow, blue, red), and each
    /// run cycles through Sweets1, Sweets2 and Sweets3; (type-1)/3 picks the color and (type-1)%3
    /// picks the size. For example, 5 gives yellow with Sweets2. Any other type returns an empty
    /// string.
    /// </summary>
    private string GetStoneNameFromType(int type)
    {
        string stoneName = string.Empty;
        string separator = string.Empty;
        switch (type)
        {
            case 1: // green small
                stoneName = greenStr + LanguageLibrary.GetText("ColorGreen") + whiteStr + separator+LanguageLibrary.GetText("Sweets1");
                break;
            case 2: // green middle
                stoneName = greenStr + LanguageLibrary.GetText("ColorGreen") + whiteStr + separator+LanguageLibrary.GetText("Sweets2");
                break;
            case 3: // green large
                stoneName = greenStr + LanguageLibrary.GetText("ColorGreen") + whiteStr +separator+LanguageLibrary.GetText("Sweets3");
                break;
            case 4: // yellow small
                stoneName = yellowStr + LanguageLibrary.GetText("ColorYellow") + whiteStr + separator+LanguageLibrary.GetText("Sweets1");
                break;
            case 5: // yellow middle
                stoneName = yellowStr + LanguageLibrary.GetText("ColorYellow") + whiteStr + separator+LanguageLibrary.GetText("Sweets2");
                break;
            case 6: // yellow large
                stoneName = yellowStr + LanguageLibrary.GetText("ColorYellow") + whiteStr + separator+LanguageLibrary.GetText("Sweets3");
                break;
            case 7: // blue small
                stoneName = blueStr + LanguageLibrary.GetText("ColorBlue") + whiteStr + separator+LanguageLibrary.GetText("Sweets1");
                break;
            case 8: // blue middle
                stoneName = blueStr + LanguageLibrary.GetText("ColorBlue") + whiteStr + separator+LanguageLibrary.GetText("Sweets2");
                break;
            case 9: // blue large
                stoneName = blueStr + LanguageLibrary.GetText("ColorBlue") + whiteStr + separator+LanguageLibrary.GetText("Sweets3");
                break;
            case 10: // red small
                stoneName = redStr + LanguageLibrary.GetText("ColorRed") + whiteStr + separator+LanguageLibrary.GetText("Sweets1");
                break;
            case 11: // red middle
                stoneName = redStr + LanguageLibrary.GetText("ColorRed") + whiteStr + separator+LanguageLibrary.GetText("Sweets2");
                break;
            case 12: // red large
                stoneName = redStr + LanguageLibrary.GetText("ColorRed") + whiteStr + separator+LanguageLibrary.GetText("Sweets3");
                break;
        }
        return stoneName;
    }

    /// <summary>
    /// ボタンイベント(ヘルプ　→ ごはん).
    /// </summary>
    private void HelpFood()
    {
        // The four help buttons pass ids 1 to 4, which HelpButton turns into industry indexes 0 to
        // 3.
        HelpButton(1);
    }

    /// <summary>
    /// ボタンイベント(ヘルプ　→ おやつ).
    /// </summary>
    private void HelpEnter()
    {
        HelpButton(2);
    }

    /// <summary>
    /// ボタンイベント(ヘルプ　→ 接客).
    /// </summary>
    private void HelpService()
    {
        HelpButton(3);
    }

    /// <summary>
    /// ボタンイベント(ヘルプ　→ リテイル).
    /// </summary>
    private void HelpRetail()
    {
        HelpButton(4);
    }

    /// <summary>
    /// ボタンイベント(ヘルプ).
    /// </summary>
    private void HelpButton(int id)
    {
        // チュートリアル終わったし.
        TutorialManager.Finish("t_BreedingHelp1");

        // Marks t_BreedingHelp1 finished on every press. Feeding returns a negative value on
        // failure: -1 shows ErrorFeeding, -2 shows ErrorFeedingNoFloor, and other negatives show
        // nothing. On success the buttons turn off. Outside the tutorial lock they come back
        // through isReturnCheck; inside the lock CheckTutorial handles them.
        int industryIndex = id - 1;
        if (mMonsterCtrl != null)
        {
            int result = mMonsterCtrl.Feeding(industryIndex, 100);

            // 0 Or Higher is Success.
            if (result < 0)
            {
                if (mPopup == null)
                {
                    if (result == -1)
                    {
                        mPopup = UIController.Instance.CallPopUp("ErrorFeeding", this, false, 0);
                    }
                    else if (result == -2)
                    {
                        mPopup = UIController.Instance.CallPopUp("ErrorFeedingNoFloor", this, false, 0);
                    }
                }
            }
            else
            {
                SwitchButton(false);

                if (!TutorialManager.IsLockBreeding())
                {
                    isReturnCheck = true;
                }
                else
                {
                    StartCoroutine("CheckTutorial");
                }
            }

            // The gauge is handed to the monster controller whether or not feeding succeeded.
            mMonsterCtrl.mExpGauge = mExpGauge;
        }
    }

    /// <summary>
    /// チュートリアルのチェック.
    /// </summary>
    private IEnumerator CheckTutorial()
    {
        // Polls every frame until t_BreedingCleaning2 is finished, switching the title once the
        // current production ends. It then unlocks breeding and sets isReturnCheck so Update
        // restores the buttons.
        while (!TutorialManager.IsFinish("t_BreedingCleaning2"))
        {
            if (!mMonsterCtrl.IsProduction())
            {
                if (titleLabel != null)
                {
                    titleLabel.Text = LanguageLibrary.GetText("AfterMonsterHelpLabel");
                }
            }

            yield return null;
        }

        TutorialManager.UnLockBreeding();
        isReturnCheck = true;

        yield return null;
    }

    /// <summary>
    /// ボタンイベント(ポップアップOK).
    /// </summary>
    private void TapPopUpNextButton()
    {
        // Reads the popup's tag, then resets the tag and clears mPopup before the switch, so any
        // branch can open a fresh popup. For paid tags the steps are: check the balance with
        // IsSubJewel, run the logic method, and deduct only if it returns true. For example,
        // confirming doping at price P runs Doping(), and if that succeeds it calls AddJewel(-P,
        // 301). mNeedJewel is cleared even if the logic fails. A shortfall opens an eJewelError
        // popup, whose confirm leads to JewelMenuPanel.
        if (mPopup != null)
        {
            mPopup.Hide(true);
            int flag = mPopup.No;
            mPopup.No = 0;
            mPopup = null;

            string instaMenuName = string.Empty;

            switch (flag)
            {
                case (int)EPopUp.eNone:
                    return;

                case (int)EPopUp.eFitness:
                case (int)EPopUp.eDoping:
                case (int)EPopUp.eAutoCleaning:
                case (int)EPopUp.eSop:
                case (int)EPopUp.eSopAndRaid:
                    if (mNeedJewel > 0)
                    {
                        ApplicationData data = ApplicationDataManager.AppData;

                        if (data.IsSubJewel(this.mNeedJewel))
                        {
                            bool isSub = false;
                            int type = 0;

                            if (flag == (int)EPopUp.eFitness)
                            {
                                isSub = Hurry();
                                type = 302;
                            }
                            else if (flag == (int)EPopUp.eDoping)
                            {
                                isSub = Doping();
                                type = 301;
                            }
                            else if (flag == (int)EPopUp.eAutoCleaning)
                            {
                                isSub = AutoCleaning();
                                type = 303;
                            }
                            else if (flag == (int)EPopUp.eSop)
                            {
                                isSub = Bribe();
                                type = 110;
                            }
                            else if (flag == (int)EPopUp.eSopAndRaid)
                            {
                                isSub = BrideAndRaid();
                                type = 303;
                            }

                            if (isSub)
                            {
                                data.AddJewel(-this.mNeedJewel, type, true);
                            }

                            this.mNeedJewel = 0;
                        }
                        else
                        {
                            mPopup = UIController.InsufficientJewel((int)EPopUp.eJewelError, this);
                        }
                    }
                    break;

                case (int)EPopUp.eEvolution:
                    int evolSkilIndex = -1;
                    mMonsterCtrl.EvolutionLogic(ref evolSkilIndex);
                    // Stones are checked again at confirm time, since the count shown when the
                    // popup opened may no longer hold; without enough stones, an eNotEnoughStones
                    // notice opens instead of evolving.
                    bool hasSweets = CrazyTowerDatabaseHelper.Instance.HasEnoughStones(mMonsterCtrl.mBaseData.stones[evolSkilIndex]);
                    if (hasSweets)
                    {
                        Evolution();
                    }
                    else
                    {
                        PopUpData data = PopUpLibrary.GetData("NotEnoughSweets");
                        if (data != null)
                        {
                            string title = LanguageLibrary.GetText(data.Title);
                            string text = LanguageLibrary.GetText(data.Text);
                            mPopup = UIController.Instance.CallPopUp(title, text, data.Icon,
                                                    this, false, (int)EPopUp.eNotEnoughStones);
                        }
                    }
                    break;

                // Both error tags close the feeding view and store a menu name, which is opened
                // after the switch.
                case (int)EPopUp.eCoinError:
                    instaMenuName = "TradeMenuPanel";
                    UIController.Instance.CloseFeeding();
                    break;

                case (int)EPopUp.eJewelError:
                    instaMenuName = "JewelMenuPanel";
                    UIController.Instance.CloseFeeding();
                    break;

                case (int)EPopUp.eNotEnoughStones:

                    break;
                case (int)EPopUp.eRankLimited:

                    break;
                default:

                    break;
            }

            // Only the coin and jewel error tags set a name, so every other case ends without
            // opening a menu.
            if (!string.IsNullOrEmpty(instaMenuName))
            {
                UIController.Instance.CallMenu(instaMenuName, 0, true, false, true);
            }
        }
    }

    /// <summary>
    /// ボタンイベント(ポップアップBackボタン).
    /// </summary>
    private void TapPopUpBackButton()
    {
        // Cancels without buying; mNeedJewel is left as is, and the next opener overwrites it.
        if (mPopup != null)
        {
            mPopup.Hide(true);
            mPopup = null;
        }

    }

    /// <summary>
    /// ボタンイベント(ポップアップ閉じる).
    /// </summary>
    private void TapPopUpCloseButton()
    {
        TapPopUpBackButton();
    }
    #endregion

    /// <summary>
    /// The evolution button is shown exactly when IsEvolution is true; nothing changes if the
    /// monster or the button is missing.
    /// </summary>
    private void CheckDisplayEvolutionButton()
    {
        if (mMonsterCtrl != null)
        {
            if (evolButton != null)
            {
                // 進化できるか.
                if (mMonsterCtrl.IsEvolution())
                {
                    evolButton.Hide(false);
                }
                else
                {
                    evolButton.Hide(true);
                }
            }
        }
    }

    #region Logic
    /// <summary>
    /// ロジック(ハリー).
    /// </summary>
    private bool Hurry()
    {
        // Always returns true, so a confirmed hurry is always charged; SwitchHelpButton then
        // refreshes help, hurry and title for the rested monster.
        if (mMonsterCtrl != null)
        {
            mMonsterCtrl.RestHurry();
            SwitchHelpButton(true);
        }

        return true;
    }

    /// <summary>
    /// ロジック(魔物改造).
    /// </summary>
    private bool Doping()
    {
        // Returns false and opens an error popup when the monster refuses doping, so no jewels are
        // deducted.
        bool ret = false;

        if (mMonsterCtrl != null)
        {
            if (mMonsterCtrl.Doping())
            {
                ret = true;
            }
            else
            {
                mPopup = UIController.Instance.CallPopUp("ErrorMonsterDoping",
                    this, false, (int)EPopUp.eDopingError);
            }
        }

        return ret;
    }

    /// <summary>
    /// ロジック(掃除ロボット).
    /// </summary>
    private bool AutoCleaning()
    {
        // The auto-cleaning run starts only if the room accepted the added count; if it refused,
        // an error popup opens and nothing is charged.
        bool ret = false;

        if (mRoomCtrl != null)
        {
            if (mRoomCtrl.AddAutoCleaningCount(GameParameter.AutoCleaningCount))
            {
                mRoomCtrl.StartAutoCleaning();
                ret = true;
            }
            else
            {
                mPopup = UIController.Instance.CallPopUp("ErrorAutoCleaning",
                    this, false, (int)EPopUp.eAutoCleaningError);
            }
        }

        return ret;
    }

    /// <summary>
    /// ロジック(賄賂).
    /// </summary>
    private bool Bribe()
    {
        // Always returns true, so the bribe is charged; the feeding view closes afterward.
        CopWarningLevel.Instance.Bride();
        UIController.Instance.CloseFeeding();

        return true;
    }


    /// <summary>
    /// Does the same as RaidButton's allowed path, but preceded by a bribe; always returns true, so
    /// the price is charged.
    /// </summary>
    private bool BrideAndRaid()
    {
        // 賄賂.
        CopWarningLevel.Instance.Bride();

        UIController.Instance.CloseFeeding();

        // モンスターとフロアを記録.
        RaidManager.Instance.InitRaidMode(mMonsterCtrl, mFloorId);

        // RaidMenu.
        UIController.Instance.CallMenu("RaidListPanel", 0, true, false, true);

        return true;
    }

    /// <summary>
    /// ロジック(進化).
    /// </summary>
    private void Evolution()
    {
        // The buttons go off and hurry is hidden before evolving; Update restores them through
        // isReturnCheck once the evolution production ends.
        SwitchButton(false);

        // ハリー、ボタン消しとく
        if (hurryButton != null)
        {
            hurryButton.Hide(true);
        }

        isReturnCheck = true;

        if (mMonsterCtrl != null)
        {
            mMonsterCtrl.Evolution();
        }
    }

    /// <summary>
    /// ロジック(擦るやつ)
    /// </summary>
    private void Cleaning(GameObject obj)
    {
        // Cleans the picked object only if it has a MonsterFecesCollider, sending it to the room's
        // toilet. The room controller is fetched again if it is missing, and its toilet is read
        // without a further null check.
        if (obj != null)
        {
            // 消せ
            MonsterFecesCollider feces = obj.GetComponent<MonsterFecesCollider>();

            // 部屋のコントローラが無ければ取得し直す
            if (mRoomCtrl == null)
            {
                mRoomCtrl = (MonsterRoomController)FloorManager.GetFloorController(mFloorId);
            }

            if (feces != null)
            {
                feces.Cleaning(mRoomCtrl.toilet);
            }
        }
    }
    #endregion

    #region Event
    /// <summary>
    /// フィンガージェスチャーズ OnFingerMoveBeginイベント.
    /// </summary>
    private void FingerGestures_OnFingerMoveBegin(int fingerIndex, Vector2 fingerPos)
    {
        // All six gesture handlers do the same thing, so touching, holding or dragging a finger
        // across feces cleans each one the ray hits.
        Cleaning(PickObject(fingerPos));
    }

    /// <summary>
    /// フィンガージェスチャーズ OnFingerMoveイベント.
    /// </summary>
    private void FingerGestures_OnFingerMove(int fingerIndex, Vector2 fingerPos)
    {
        Cleaning(PickObject(fingerPos));
    }

    /// <summary>
    /// フィンガージェスチャーズ OnFingerMoveEndイベント.
    /// </summary>
    private void FingerGestures_OnFingerMoveEnd(int fingerIndex, Vector2 fingerPos)
    {
        Cleaning(PickObject(fingerPos));
    }



    /// <summary>
    /// フィンガージェスチャーズ OnFingerStationaryBeginイベント.
    /// </summary>
    private void FingerGestures_OnFingerStationaryBegin(int fingerIndex, Vector2 fingerPos)
    {
        Cleaning(PickObject(fingerPos));
    }

    /// <summary>
    /// フィンガージェスチャーズ OnFingerStationaryイベント.
    /// </summary>
    private void FingerGestures_OnFingerStationary(int fingerIndex, Vector2 fingerPos, float elapsedTime)
    {
        Cleaning(PickObject(fingerPos));
    }

    /// <summary>
    /// フィンガージェスチャーズ OnFingerStationaryEndイベント.
    /// </summary>
    private void FingerGestures_OnFingerStationaryEnd(int fingerIndex, Vector2 fingerPos, float elapsedTime)
    {
        Cleaning(PickObject(fingerPos));
    }

    /// <summary>
    /// スクリーン座標からオブジェクトを取得する.
    /// </summary>
    private GameObject PickObject(Vector2 screenPos)
    {
        // Uses the first collider hit from Camera.main through the screen point; returns null when
        // nothing is hit.
        Ray ray = Camera.main.ScreenPointToRay(screenPos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            return hit.collider.gameObject;
        }

        return null;
    }
    #endregion

    /// <summary>
    /// モンスターがレイドのLvupした時に.
    /// </summary>
    public void StartLevelUpProduction()
    {
        // Turns the buttons off and suppresses Update's RequestIndustry check until
        // EndLevelUpProduction reverses both.
        isRaidLevelUp = true;
        SwitchButton(false);
    }

    /// <summary>
    /// 終わった.
    /// </summary>
    public void EndLevelUpProduction()
    {
        isRaidLevelUp = false;
        SwitchButton(true);
    }
}
