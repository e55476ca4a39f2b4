/*
 * A battle item button with a cooldown. InitSetting picks the item type and its cost from
 * itemCosts by upgrade level. Update refills the gauge at game speed and enables the button only
 * when the item is unlocked, affordable and cooled down. A tap asks BattleController to generate
 * the item, and on success restarts the cooldown and plays the sound.
 */
using UnityEngine;

public class UIBattleItemButton : MonoBehaviour
{
    /// <summary>
    /// Cost table indexed by the item's upgrade level minus one.
    /// </summary>
    public int[] itemCosts = new int[]{
        10, 9, 8, 7, 6,
    };
    public float coolTime = 1.0f;
    public AudioClip seButton;
    public SpriteText label;

    private Transform myTransform = null;
    private UIButton button = null;
    private UISpriteGroupButton groupButton = null;
    private SpriteText cost = null;
    private UIProgressBar gauge = null;
    private float deltaTime = 0.0f;
    private bool isSetup = false;
    /// <summary>
    /// isSetup stays false until InitSetting, so Update does nothing before then.
    /// </summary>
    private bool isLock = true;

    private int itemType = 0;
    private int itemCost = 0;
    private ApplicationData myAppData;

    void Awake()
    {
        myTransform = transform;

        if (button == null)
        {
            button = myTransform.Find("Button").GetComponent<UIButton>();
        }
        if(button != null)
        {
            button.scriptWithMethodToInvoke = this;
            button.methodToInvoke = "TapButton";
        }
        if(groupButton == null)
        {
            groupButton = this.GetComponent<UISpriteGroupButton>();
        }
        if (gauge == null)
        {
            gauge = myTransform.Find("Frame/Gauge").GetComponent<UIProgressBar>();
        }
        if (cost == null)
        {
            cost = myTransform.Find("Frame/Cost").GetComponent<SpriteText>();
        }
        myAppData = ApplicationDataManager.AppData;
    }

    /// <summary>
    /// Skipped while paused, so the cooldown does not advance.
    /// </summary>
    void Update()
    {
        if (myAppData.IsPause)
        {
            return;
        }

        if (isSetup)
        {
            bool isEnable = false;
            // Cooldown runs on scaled time. With coolTime 1 and GameSpeed 2, the button is ready
            // after 0.5 real seconds, and the gauge falls from 1 toward 0 over that time.
            deltaTime += Time.deltaTime * CrazyTower.GameSpeed;
            gauge.Value = 1.0f - (deltaTime / coolTime);
            if (!isLock && BattleController.IsSubItemCost(itemCost) && deltaTime >= coolTime)
            {
                isEnable = true;
            }

            // The button is touched only when the enabled state changes. Enabled uses a clear
            // overlay, and disabled uses a half-transparent black overlay.
            if (button.controlIsEnabled != isEnable)
            {
                if (isEnable)
                {
                    button.Color = Color.clear;
                }
                else
                {
                    button.Color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
                }
                button.controlIsEnabled = isEnable;
            }
        }
    }

    /// <summary>
    /// Starts the cooldown, then reads the level for type. The level is capped at itemCosts.Length
    /// - 1 and the cost is itemCosts[level - 1]. For example, level 3 gives 8 from the default
    /// table, and level 9 is capped to 4 and gives 7. An empty table gives a cost of 100.
    /// </summary>
    public void InitSetting(int type)
    {
        itemType = type;
        StartCooling();
        int level = myAppData.BattleItemLevel[type];
        if(level >= itemCosts.Length)
        {
            level = itemCosts.Length - 1;
        }
        if (itemCosts.Length <= 0)
        {
            itemCost = 100;
        }
        else
        {
            itemCost = itemCosts[level - 1];
        }
        if (cost != null)
        {
            cost.Text = itemCost.ToString();
        }

        if (label != null)
        {
            label.Text = LanguageLibrary.GetText(label.name);
        }

        isLock = false;

        // In a tutorial battle the button starts locked and stays disabled until UnLock.
        if(BattleController.Instance.IsTutorialBattle){
            isLock = true;
        }
        isSetup = true;

    }

    public void Hide(bool isHidden)
    {
        if (button != null)
        {
            button.Hide(isHidden);
        }
        if (gauge != null)
        {
            gauge.Hide(isHidden);
        }
        if(groupButton != null) {
            groupButton.Hide(isHidden);
        }
    }

    /// <summary>
    /// Ignored while locked. The cooldown and sound happen only if BattleController accepts the
    /// item, and the button then locks if the controller reports items locked.
    /// </summary>
    void TapButton()
    {
        if(BattleController.Instance != null && !isLock)
        {
            if (BattleController.Instance.GenerateBattleItem(itemType, itemCost))
            {
                StartCooling();
                BriterenSoundManager.playSe(seButton, 1, 1.0f, false, 1);

                if (BattleController.Instance.IsItemLock) {
                    Lock();
                }
            }
        }
    }

    /// <summary>
    /// Greys out the button and refills the gauge. Update re-enables it once deltaTime reaches
    /// coolTime.
    /// </summary>
    private void StartCooling()
    {
        if (button != null)
        {
            Disable();
        }
        deltaTime = 0.0f;
        if (gauge != null)
        {
            gauge.Value = 1.0f;
        }
    }

    public void Lock()
    {
        isLock = true;
        Disable();
    }

    /// <summary>
    /// Enables the button at once. Update recomputes the state on the next frame and disables it
    /// again if it is still cooling or unaffordable.
    /// </summary>
    public void UnLock()
    {
        isLock = false;
        Enable();
    }

    private void Enable()
    {
        button.Color = Color.clear;
        button.controlIsEnabled = true;
    }

    private void Disable()
    {
        button.Color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
        button.controlIsEnabled = false;
    }
}
