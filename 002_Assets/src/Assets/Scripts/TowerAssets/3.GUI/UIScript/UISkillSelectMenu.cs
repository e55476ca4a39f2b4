/*
 * Builds a menu for the monster on the current floor with four slots: its three learned skills and
 * one new skill. Init looks up the monster, unlocks the new skill in the database, fills each
 * slot's icon, name and comment, and binds each slot button to a TapButtonN method. Tapping a slot
 * opens a confirmation popup. Confirming calls LearningSkill and opens a second popup. Dismissing
 * that popup either rebuilds the menu through Reset or ends the menu. Close returns the monster to
 * feeding mode.
 */
using UnityEngine;

public class UISkillSelectMenu : UISubController
{
    /// <summary>
    /// Slot indices: eLearned1 to eLearned3 map to Skill(0) to Skill(2), eNew is the new skill, and
    /// eMax (4) sizes every slot array.
    /// </summary>
    enum ESkillSelect
    {
        eLearned1,
        eLearned2,
        eLearned3,
        eNew,
        eMax,
    }
    /// <summary>
    /// Tags stored in popup.No, so each popup button handler knows which dialog it is answering.
    /// </summary>
    enum EPopUp
    {
        eNone,
        eForget,
        eForget2,
    }
    
    private bool isInited = false;
    private MonsterController mMonsterCtrl = null;

    public UISpriteGroupButton[] groups = new UISpriteGroupButton[(int)ESkillSelect.eMax];
    public UISkillIcon[] skillFrame = new UISkillIcon[(int)ESkillSelect.eMax];
    public tk2dSprite[] skillIcons = new tk2dSprite[(int)ESkillSelect.eMax];
    public SpriteText[] skillNames = new SpriteText[(int)ESkillSelect.eMax];
    public SpriteText[] skillComments = new SpriteText[(int)ESkillSelect.eMax];
    
    MonsterSkill mSelectSkill = null;
    int mFloorId = -1;
    int mNewSkillId = -1;
    int mSelectIndex = -1;

    public override void Init()
    {
        // Once built, Init does nothing; Reset clears the flag to force a rebuild.
        if(isInited){
            return;
        }

        mFloorId = UIController.Instance.CurrentID;
        mMonsterCtrl = MonsterManager.GetMonster(mFloorId);
        if (mMonsterCtrl == null)
        {
            ZDLogger.DebugLog("Error Missing MonsterController : " + mFloorId);
            return;
        }
        mNewSkillId = mMonsterCtrl.NewSkillId();
        // Index of the new skill within the base data's skill ids. If the id appears more than
        // once, the last match wins. If it is never found, -1 is passed on to UnlockMonsterSkill
        // unchanged.
        int newSkillNo = -1;
        for(int i = 0; i < mMonsterCtrl.mBaseData.skillIds.Length; ++i)
        {
            if (mMonsterCtrl.mBaseData.skillIds[i] == mNewSkillId)
            {
                newSkillNo = i;
            }
        }
        CrazyTowerDatabaseHelper.Instance.UnlockMonsterSkill(mMonsterCtrl.Status.id, newSkillNo);

        for (int i = 0; i < (int)ESkillSelect.eMax; ++i)
        {
            MonsterSkill skill = null;
            // Index 3 is eNew, matching TapButton.
            if(i == 3){
                skill = MonsterSkillLibrary.GetData(mNewSkillId);
            }else{
                skill = mMonsterCtrl.Skill(i);
            }

            SpriteText label = skillNames[i];
            SpriteText comment = skillComments[i];

            // A null skill or an id of 0 or less is shown as an empty slot labelled "none".
            if (skill != null && skill.id > 0)
            {
                // The old icon is destroyed first, so rebuilding through Reset does not stack
                // icons under the same slot.
                if (skillFrame[i] != null)
                {
                    GameObject.Destroy(skillFrame[i].gameObject);
                }

                skillFrame[i] = RaidManager.CreateSkillIcon(skill.icon);
                skillFrame[i].transform.parent = skillIcons[i].transform;
                skillFrame[i].transform.localPosition = Vector3.zero;
                skillFrame[i].transform.localScale = new Vector3(0.96f, 0.96f, 0.96f);

                label.Text = skill.Name;
                comment.Text = skill.Comment;
            }
            else
            {
                if (skillFrame[i] != null)
                {
                    GameObject.Destroy(skillFrame[i].gameObject);
                    skillFrame[i] = null;
                }
                label.Text = "none";
                comment.Text = string.Empty;
            }

            UISpriteGroupButton group = groups[i];
            if (group != null)
            {
                group.button.scriptWithMethodToInvoke = this;
                // The button calls its handler by name, so "TapButton"+i must match TapButton0 to
                // TapButton3. Adding a slot needs a matching method.
                group.button.methodToInvoke = "TapButton"+i;
            }
        }

        isInited = true;
    }
    
    void TapButton0(){
        TapButton(0);
    }
    void TapButton1(){
        TapButton(1);
    }
    void TapButton2(){
        TapButton(2);
    }
    void TapButton3(){
        TapButton(3);
    }

    void TapButton(int index)
    {
        mSelectIndex = index;
        mSelectSkill = null;
        if (index == 3)
        {
            mSelectSkill = MonsterSkillLibrary.GetData(mNewSkillId);
        }
        else
        {
            mSelectSkill = mMonsterCtrl.Skill(index);
        }

        PopUpData popData = PopUpLibrary.GetData("ForgetSkill");
        if (popData != null)
        {
            string title = LanguageLibrary.GetText(popData.Title);
            string comment = string.Format(LanguageLibrary.GetText(popData.Text), mSelectSkill.Name);
            // The popup is tagged eForget, so only its confirm button applies the skill change.
            popup = UIController.Instance.CallPopUp(title, comment, string.Empty, this, true, (int)EPopUp.eForget);
        }
    }

    protected override void TapPopUpNextButton()
    {
        popup.Hide(true);
        // The tag is read and then set to eNone, so a later button tap on this popup no longer
        // matches a dialog.
        int no = popup.No;
        popup.No = (int)EPopUp.eNone;
        if (no == (int)EPopUp.eForget)
        {
            // The new-skill slot passes -1 for both arguments. Any other slot passes its index
            // together with mNewSkillId.
            if (mSelectIndex == 3)
            {
                mMonsterCtrl.LearningSkill(-1, -1);
            }
            else
            {
                mMonsterCtrl.LearningSkill(mSelectIndex, mNewSkillId);
            }

            PopUpData popData = PopUpLibrary.GetData("ForgetSkill2");
            if (popData != null)
            {
                string title = LanguageLibrary.GetText(popData.Title);
                string comment = string.Format(LanguageLibrary.GetText(popData.Text), mSelectSkill.Name);
                // The second popup is tagged eForget2, and its back or close tap is handled in
                // TapPopUpBackButton.
                popup = UIController.Instance.CallPopUp(title, comment, string.Empty, this, false, (int)EPopUp.eForget2);
            }
        }
    }

    protected override void TapPopUpBackButton()
    {
        popup.Hide(true);
        int no = popup.No;
        popup.No = (int)EPopUp.eNone;
        if(no == (int)EPopUp.eForget2)
        {
            // While IsReservedSkill reports true, Reset reruns Init for another choice. Otherwise
            // the menu ends.
            if(mMonsterCtrl.IsReservedSkill())
            {
                Reset();
            }
            else
            {
                UIController.Instance.EndMenu();
            }
        }
    }

    protected override void TapPopUpCloseButton()
    {
        // Close is treated the same as back.
        TapPopUpBackButton();
    }

    public override void Reset()
    {
        isInited = false;
        Init();
    }

    public override void Close()
    {

        // mMonsterCtrl stays null when Init found no monster, so feeding mode is skipped.
        if(mMonsterCtrl != null)
        {
            UIController.Instance.FeedingMode(mFloorId, null, mMonsterCtrl);
        }
        // Cleared so that reopening the menu rebuilds it from the current floor.
        isInited = false;
    }

    public override void End()
    {
        Close();
    }
}
