/*
 * Shows one monster's status panel. Start looks up the child widgets by fixed hierarchy paths.
 * Setup fills the level, HP, race and industry labels, the exp gauge, the rank icons, the tension
 * icon and the support skill name from a MonsterController, then hands monsterPoint to that
 * controller. Hide toggles the whole panel and clears the per-monster parts. Setup keeps the
 * controller in mMonsterCtrl, which DisplaySupport and SkillButton read later, so those need a
 * prior Setup with a non-null controller.
 */
using UnityEngine;

public class UIMonsterStatus : MonoBehaviour
{
    /// <summary>
    /// Shown and hidden together by Hide. Null entries are skipped, but the array itself must be
    /// assigned because Hide iterates it directly.
    /// </summary>
    public tk2dSprite[] sprites = null;
    public SpriteText levelLabel = null;
    public SpriteText hpLabel = null;
    public SpriteText raceLabel = null;
    /// <summary>
    /// Indexed by the Constants.Job values. Setup writes the Food, Entertainment, Service and
    /// Retail slots unchecked, so the array must cover those indices with non-null labels.
    /// </summary>
    public SpriteText[] industryLabels = null;
    public tk2dSprite tensionIcon = null;
    public Transform monsterPoint = null;

    private Transform myTransform = null;

    private UIGauge mExpGauge = null;
    private SpriteText mExpLabel = null;
    private SpriteText mExpValue = null;

    private MonsterController mMonsterCtrl = null;
    private SpriteText mRankLabel = null;
    /// <summary>
    /// Six slots for Frame/Rank/Icon1..Icon6. A slot stays null when its child is missing, and
    /// DisplayRank skips it.
    /// </summary>
    private tk2dSprite[] mRankIcons = new tk2dSprite[6];

    private SpriteText mSkillLabel = null;
    /// <summary>
    /// The three skill arrays hold slots 0-2, which map to Skill/SkillFrame1..3.
    /// </summary>
    private tk2dSprite[] mSkillIcons = new tk2dSprite[3];
    private SpriteText[] mSkillCosts = new SpriteText[3];
    private UISpriteGroupButton[] mSkills = new UISpriteGroupButton[3];

    private SpriteText mSupportLabel = null;
    private SpriteText mSupportName = null;

    /// <summary>
    /// Popup returned by the last CallPopUp. The TapPopUp callbacks hide it, so they assume a skill
    /// popup was opened.
    /// </summary>
    private UIPopUpMenu mPopup = null;

    void Start()
    {
        myTransform = transform;

        // These single lookups have no null check before GetComponent, so each of these paths must
        // exist under this object. The rank and skill loops below tolerate missing children.
        if(mExpGauge == null){
            mExpGauge = myTransform.Find("Frame/Exp/Gauge").GetComponent<UIGauge>();
        }
        if(mExpLabel == null){
            mExpLabel = myTransform.Find("Frame/Exp/Label").GetComponent<SpriteText>();
        }
        if(mExpValue == null){
            mExpValue = myTransform.Find("Frame/Exp/Value").GetComponent<SpriteText>();
        }

        //ランク
        if(mRankLabel == null){
            mRankLabel = myTransform.Find("Frame/Rank/Label").GetComponent<SpriteText>();
        }
        for(int i = 0; i < 6; ++i){
            // Child names are 1-based: slot i reads "Icon" + (i+1), so slot 0 looks up
            // "Frame/Rank/Icon1".
            Transform trans = myTransform.Find("Frame/Rank/Icon"+(i+1));
            if(trans != null){
                mRankIcons[i] = trans.GetComponent<tk2dSprite>();
            }
        }

        //スキル
        if(mSkillLabel == null){
            mSkillLabel = myTransform.Find("Skill/SkillIcon/SkillLabel").GetComponent<SpriteText>();
        }
        for(int i = 0; i < 3; ++i)
        {
            int no = i+1;
            // {0:D} prints the plain number. For no = 2 the paths are "Skill/SkillFrame2",
            // "Skill/SkillFrame2/Icon2" and "Skill/SkillFrame2/Cost2".
            Transform trans = myTransform.Find(string.Format("Skill/SkillFrame{0:D}", no));
            if(trans != null){
                mSkills[i] = trans.GetComponent<UISpriteGroupButton>();
            }
            
            trans = myTransform.Find(string.Format("Skill/SkillFrame{0:D}/Icon{1:D}", no, no));
            if(trans != null){
                mSkillIcons[i] = trans.GetComponent<tk2dSprite>();
            }
            
            trans = myTransform.Find(string.Format("Skill/SkillFrame{0:D}/Cost{1:D}", no, no));
            if(trans != null){
                mSkillCosts[i] = trans.GetComponent<SpriteText>();
            }
        }

        //サポート
        if(mSupportLabel == null){
            mSupportLabel = myTransform.Find("Skill/SupportIcon/SupportLabel").GetComponent<SpriteText>();
        }

        if(mSupportName == null){
            mSupportName = myTransform.Find("Skill/SupportName").GetComponent<SpriteText>();
        }
    }

    /// <summary>
    /// Applies isHidden to the fixed widgets, but rank and support are hidden either way.
    /// DisplayRank(0) and DisplaySupport(true) hide them, so Hide(false) leaves them hidden until
    /// the next Setup.
    /// </summary>
    public void Hide(bool isHidden)
    {
        if(levelLabel != null){
            levelLabel.Hide(isHidden);
        }
        if(raceLabel != null){
            raceLabel.Hide(isHidden);
        }
        foreach(tk2dSprite sp in sprites){
            if(sp != null){
                sp.Hide(isHidden);
            }
        }
        if (hpLabel != null)
        {
            hpLabel.Hide(isHidden);
        }
        foreach(SpriteText sp in industryLabels){
            if(sp != null){
                sp.Hide(isHidden);
            }
        }
        if (mExpGauge != null)
        {
            // The gauge is reset to zero so that a previous monster's exp ratio is not shown when
            // the panel reappears.
            mExpGauge.Value = 0.0f;
            mExpGauge.Hide(isHidden);
        }
        if (mExpLabel != null)
        {
            mExpLabel.Hide(isHidden);
        }
        if (mExpValue != null)
        {
            mExpValue.Hide(isHidden);
        }
        if(tensionIcon != null){
            tensionIcon.Hide(isHidden);
        }
        DisplayRank(0);
        DisplaySkill(true);
        DisplaySupport(true);
    }

    /// <summary>
    /// A null controller returns at once, leaving the previous monster's values and mMonsterCtrl
    /// unchanged. mExpGauge is used unchecked, so Start must have run first.
    /// </summary>
    public void Setup(MonsterController ctrl, int limitBait)
    {
        if (ctrl == null)
        {
            return;
        }

        mMonsterCtrl = ctrl;
        if (levelLabel != null)
        {
            levelLabel.Text = string.Format("Lv{0:D}", mMonsterCtrl.Level);
        }
        if (hpLabel != null)
        {
            hpLabel.Text = mMonsterCtrl.MaxHp.ToString();
        }
        if (raceLabel != null)
        {
            raceLabel.Text = string.Format(LanguageLibrary.GetText("MonsterRaceLabel"), mMonsterCtrl.RaceName);
        }
        // Each industry slot gets its fixed colour and the controller's value for that job index.
        industryLabels[(int)Constants.Job.Food].color = Constants.IndustryColor.Food;
        industryLabels[(int)Constants.Job.Food].Text = mMonsterCtrl.IndutryValue((int)Constants.Job.Food).ToString();
        industryLabels[(int)Constants.Job.Entertainment].color = Constants.IndustryColor.Entertainment;
        industryLabels[(int)Constants.Job.Entertainment].Text = mMonsterCtrl.IndutryValue((int)Constants.Job.Entertainment).ToString();
        industryLabels[(int)Constants.Job.Service].color = Constants.IndustryColor.Service;
        industryLabels[(int)Constants.Job.Service].Text = mMonsterCtrl.IndutryValue((int)Constants.Job.Service).ToString();
        industryLabels[(int)Constants.Job.Retail].color = Constants.IndustryColor.Retail;
        industryLabels[(int)Constants.Job.Retail].Text = mMonsterCtrl.IndutryValue((int)Constants.Job.Retail).ToString();

        mExpGauge.Value = mMonsterCtrl.ExpRatio;
        // Only the exp gauge stays visible; the exp text label and number are hidden.
        if (mExpLabel != null)
        {
            mExpLabel.Hide(true);
        }
        if (mExpValue != null)
        {
            mExpValue.Hide(true);
        }

        DisplayRank(mMonsterCtrl.Rank);

        if(tensionIcon != null){
            // The tension sprite is chosen by name from the controller.
            tensionIcon.spriteId = tensionIcon.GetSpriteIdByName(mMonsterCtrl.TensionIconName);
        }

        DisplaySkill(false);
        DisplaySupport(false);

        // The monster model is shown at monsterPoint on the "UIComponent" layer, so the UI camera
        // can draw it.
        mMonsterCtrl.DisplaySwitch(monsterPoint, LayerMask.NameToLayer("UIComponent"));
    }

    /// <summary>
    /// A rank of zero or less hides the label and every icon. Otherwise the first rank icons are
    /// shown and the rest hidden. For example, rank 3 shows Icon1-3 and hides Icon4-6, and any rank
    /// of 6 or more shows all six.
    /// </summary>
    void DisplayRank(int rank)
    {
        int maxRank = 6;

        if(rank <= 0){
            if(mRankLabel != null){
                mRankLabel.Hide(true);
            }
            for(int i = 0; i < maxRank; ++i){
                if(mRankIcons[i] != null){
                    mRankIcons[i].Hide(true);
                }
            }
        }else{
            if(mRankLabel != null){
                mRankLabel.Hide(false);
            }
            for(int i = 0; i < maxRank; ++i){
                if(mRankIcons[i] != null){
                    if(i < rank){
                        mRankIcons[i].Hide(false);
                    }else{
                        mRankIcons[i].Hide(true);
                    }

                }
            }
        }
    }

    void DisplaySkill(bool isHidden)
    {
    }

    void DisplaySupport(bool isHidden)
    {
        if(mSupportLabel != null){
            mSupportLabel.Hide(isHidden);
        }

        // When hidden, the name is overwritten with an empty string so an earlier monster's
        // support skill does not linger.
        string supportSkillName = string.Empty;

        if(!isHidden)
        {
            MonsterSkill support = mMonsterCtrl.SupportSkill();
            supportSkillName = support.Name;
        }

        if (mSupportName != null)
        {
            mSupportName.Text = supportSkillName;
            mSupportName.Hide(isHidden);
        }
    }

    /// <summary>
    /// Parameterless wrappers, so each skill slot 0-2 can be named as a method to invoke.
    /// </summary>
    void SkillButton0(){ SkillButton(0); }
    void SkillButton1(){ SkillButton(1); }
    void SkillButton2(){ SkillButton(2); }

    /// <summary>
    /// Opens the "SkillDetail" popup for skill slot index. The localized text template receives the
    /// skill name as {0} and the skill comment as {1}. Nothing opens if either the popup data or
    /// the skill is null. This component is passed to CallPopUp, and its TapPopUp methods close the
    /// popup.
    /// </summary>
    void SkillButton(int index)
    {
        PopUpData popData = PopUpLibrary.GetData("SkillDetail");
        MonsterSkill skill = mMonsterCtrl.Skill(index);
        if(popData != null && skill != null)
        {
            string title = LanguageLibrary.GetText(popData.Title);
            string comment = string.Format(LanguageLibrary.GetText(popData.Text), skill.Name, skill.Comment);
            mPopup = UIController.Instance.CallPopUp(title, comment, popData.Icon, this, false);
        }
    }

    /// <summary>
    /// Next, Back and Close all end in hiding the same popup.
    /// </summary>
    void TapPopUpNextButton()
    {
        mPopup.Hide(true);
    }

    void TapPopUpBackButton()
    {
        mPopup.Hide(true);
    }

    void TapPopUpCloseButton()
    {
        TapPopUpBackButton();
    }
}
