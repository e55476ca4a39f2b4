/*
 * Shows one entry of an evolution list, in one of two forms: the real race name with the evolution
 * condition and up to four stone costs, or a masked "???" form that shows only the price text.
 * Awake caches the group button and Start points its tap at TapSelect. InitSetting must run before
 * a tap, since the stone rows and the tap handler both read the index, data and controller it
 * stores. A tap reports the index and open state back to the list controller.
 */
using System;
using UnityEngine;


using GameTables;

public class UIEvolvedItem : MonoBehaviour
{
    UISpriteGroupButton group;

    public SpriteText raceName;

    public tk2dSprite priceIcon;
    public SpriteText priceLabel;
    public SpriteText priceValue;

    public SpriteText evolvedTitle;
    public SpriteText evolvedLabel;

    public SpriteText stoneTitle;
    public tk2dSprite[] stoneIcons;
    public SpriteText[] stoneValues;

    private MonsterData mData;
    private UIPictureBookEvolvedList mCtrl;

    /// <summary>
    /// Row in the controller's BaseData.stones that StoneSetting reads; it stays -1 until
    /// InitSetting runs.
    /// </summary>
    private int mIndex = -1;
    /// <summary>
    /// Set only when the entry was shown in open form; it is passed to the controller on a tap.
    /// </summary>
    private bool isOpend = false;

    private void Awake()
    {
        if (group == null)
        {
            group = GetComponent<UISpriteGroupButton>();
        }
    }

    void Start()
    {
        if (group != null)
        {
            group.button.scriptWithMethodToInvoke = this;
            // The button calls the handler by name, so renaming TapSelect stops taps from working.
            group.button.methodToInvoke = "TapSelect";
        }
    }

    public void InitSetting(int index, MonsterData data, bool isOpen, UIPictureBookEvolvedList ctrl)
    {
        mIndex = index;
        mData = data;
        mCtrl = ctrl;
        isOpend = false;
        // The entry opens when the caller asks for it or the data's own evolved flag is set, and
        // null data always takes the masked branch. For example, isOpen false with IsEvolvedFlag
        // true still shows the real name and the stones.
        if (mData != null && (isOpen || mData.IsEvolvedFlag()))
        {
            RaceNameSetting(mData.RaceName);

            PriceSetting(true);
            EvolvedSetting(false);
            StoneSetting(false);
            isOpend = true;
        }
        else
        {
            RaceNameSetting ("???");

            PriceSetting(false);
            EvolvedSetting(true);
            StoneSetting(true);
        }
    }

    private void RaceNameSetting(string name)
    {
        if (raceName != null)
        {
            raceName.Text = name;
        }
    }

    private void PriceSetting(bool isHidden)
    {
        if (priceIcon != null)
        {
            priceIcon.Hide(isHidden);
        }
        if (priceLabel != null)
        {
            priceLabel.Hide(isHidden);
            if (!isHidden)
            {
                priceLabel.Text = LanguageLibrary.GetText("EvolutionCondMsg");
            }
        }
        if (priceValue != null)
        {
            priceValue.Hide(isHidden);
        }
    }

    private void EvolvedSetting(bool isHidden)
    {
        if (evolvedTitle != null)
        {
            evolvedTitle.Hide(isHidden);
            if (!isHidden)
            {
                evolvedTitle.Text = LanguageLibrary.GetText("EvolutionCond");
            }
        }

        if (evolvedLabel != null)
        {
            if (!isHidden)
            {
                evolvedLabel.Text = mData.ConditionsText;
            }
            evolvedLabel.Hide(isHidden);
        }
    }

    private void StoneSetting(bool isHidden)
    {
        if (stoneTitle != null)
        {
            stoneTitle.Hide(isHidden);
            if (!isHidden)
            {
                stoneTitle.Text = LanguageLibrary.GetText("EvolutionSweetsNeeded");
            }
        }

        var base_data = mCtrl.BaseData;

        bool local_is_hidden = isHidden;

        // Both fields are comma-separated lists read in parallel. For example, type "3,0" with num
        // "5,2" gives one visible slot of 5 with stone03 and a hidden second slot, because its
        // type is 0.
        string[] tmp_stone_type = base_data.stones[mIndex].type.Split(',');
        string[] tmp_stone_num = base_data.stones[mIndex].num.Split(',');

        if (tmp_stone_type == null || tmp_stone_num == null) { return; }

        // When the lists differ in length, all four slots are left as they were.
        if (tmp_stone_type.Length != tmp_stone_num.Length)
        {
            Debug.LogError("Check monster table 3!");
            return;
        }

        const int MAX_STONE_TYPE_COUNT = 4;

        // Fills exactly four slots, so stoneIcons and stoneValues need at least four entries;
        // slots past the end of the list are hidden.
        for (int i = 0; i < MAX_STONE_TYPE_COUNT; ++i)
        {
            var icon = stoneIcons[i];
            var num = stoneValues[i];

            if (i >= tmp_stone_type.Length)
            {
                local_is_hidden = true;
            }
            else
            {
                local_is_hidden = isHidden;

                // A non-numeric entry makes int.Parse throw a FormatException.
                int stone_type = int.Parse(tmp_stone_type[i]);
                int stone_num = int.Parse(tmp_stone_num[i]);

                if (stone_type == 0 || stone_num == 0)
                {
                    local_is_hidden = true;
                }
                else
                {
                    // The type is padded to two digits, so type 3 looks up stone03. The sprite and
                    // count are set even when the whole section is hidden.
                    icon.spriteId = icon.GetSpriteIdByName(string.Format("stone{0:D2}", stone_type));

                    num.Text = stone_num.ToString();
                }
            }

            icon.Hide(local_is_hidden);
            num.Hide(local_is_hidden);
        }
    }

    private void TapSelect()
    {
        ZDLogger.DebugLog(string.Format("index {0:D} race {1:S}", mIndex, mData.RaceName), ZDLogger.ELog.eNormal);

        // The final monster goes to a separate controller call and skips the normal selection.
        if (mData.id == Constants.Monster.FinalMonsterId)
        {
            if (mCtrl != null)
            {
                mCtrl.SelectFinalPet( isOpend );
            }
            return;
        }

        if (mCtrl != null)
        {
            mCtrl.TapSelect(mIndex, isOpend, this);
        }
    }
}
