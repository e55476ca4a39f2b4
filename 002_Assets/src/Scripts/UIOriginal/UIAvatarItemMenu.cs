using UnityEngine;

/// <summary>
/// One row of an avatar list, shown in one of two modes. A row with avatar data shows the avatar's
/// name, job, four industry values, favorite marker and tension icon. A row without data shows an
/// "add" label. The row's button calls SelectAvatar or AddAvatar on this component by name,
/// depending on which mode Setting chose.
/// </summary>
public class UIAvatarItemMenu : MonoBehaviour
{
    private Transform myTransform;
    private tk2dSprite frame;
    private UIListButton button;
    private MonoBehaviour parent;
    private AvatarData mAvatarData;
    private UIPopUpMenu popup;

    /// <summary>
    /// Captured in Awake so that a row switching back to an avatar can undo the y = 0 centering
    /// applied by the empty-slot layout.
    /// </summary>
    private Vector3 initAvatarNamePosition = Vector3.zero;

    public UIAvatar uiAvatar;
    public tk2dSprite hireIcon;
    public tk2dSprite boundaryLine;
    public SpriteText avatarName;
    public SpriteText shopName;
    private Transform myAvatarNameTransform;
    /// <summary>
    /// Holds the Food, Entertainment, Service and Retail texts at indices 0 to 3. When unassigned,
    /// they are found in Awake under the "Status" child.
    /// </summary>
    private SpriteText[] status = new SpriteText[4];
    public tk2dSprite tension;
    public tk2dSprite favorite;

    /// <summary>
    /// Starts at -1 until Setting runs. It is compared with the avatar's WorkFloor in CheckEmploy
    /// and passed to EmployAvatar.
    /// </summary>
    private int floor = -1;
    private string avatarId = string.Empty;

    /// <summary>
    /// References not assigned in the Inspector are resolved by child path, so the prefab must
    /// contain "Frame" and the four "Status/..." children.
    /// </summary>
    private void Awake()
    {
        myTransform = transform;
        if (button == null)
        {
            button = GetComponent<UIListButton>();
        }
        if (frame == null)
        {
            frame = myTransform.Find("Frame").GetComponent<tk2dSprite>();
        }
        if (avatarName != null)
        {
            myAvatarNameTransform = avatarName.transform;
            initAvatarNamePosition = myAvatarNameTransform.localPosition;
        }
        if (status[0] == null)
        {
            status[0] = myTransform.Find("Status/FoodValue").GetComponent<SpriteText>();
        }
        if (status[1] == null)
        {
            status[1] = myTransform.Find("Status/EntertainmentValue").GetComponent<SpriteText>();
        }
        if (status[2] == null)
        {
            status[2] = myTransform.Find("Status/ServiceValue").GetComponent<SpriteText>();
        }
        if (status[3] == null)
        {
            status[3] = myTransform.Find("Status/RetailValue").GetComponent<SpriteText>();
        }
    }

    /// <summary>
    /// Runs after Awake, so frame is already resolved and its mesh size can define the button's hit
    /// area. The button then invokes its methodToInvoke name on this component.
    /// </summary>
    private void Start()
    {
        float width = 0f;
        float height = 0f;
        frame.GetMeshSize(ref width, ref height);
        button.Setup(width, height);
        button.scriptWithMethodToInvoke = this;
    }

    /// <summary>
    /// Releases the avatar model held by uiAvatar when the row is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        DestroyAvatar();
    }

    /// <summary>
    /// An empty id, or an id AvatarManager cannot resolve, produces the add-slot layout. For
    /// example, index 2 shows the "AaAddPeople" text formatted with 3.
    /// </summary>
    public void Setting(int index, MonoBehaviour _parent, string _avatarId, int floor, bool isStatus = false)
    {
        parent = _parent;
        this.floor = floor;
        // Cleared first so a reused row never keeps the previous avatar's data when the new id is
        // empty.
        mAvatarData = null;
        if (!string.IsNullOrEmpty(_avatarId))
        {
            mAvatarData = AvatarManager.GetAvatarData(_avatarId);
        }
        string methodName = string.Empty;
        if (mAvatarData != null)
        {
            methodName = "SelectAvatar";
            // Restores the saved name position because an earlier empty-slot layout may have moved
            // it to y = 0.
            myAvatarNameTransform.localPosition = initAvatarNamePosition;
            avatarName.SetCharacterSize(0.06f);
            avatarName.Text = mAvatarData.AvatarName;
            avatarName.Hide(false);
            SettingJobName();
            hireIcon.Hide(true);
            boundaryLine.Hide(false);
            if (uiAvatar != null)
            {
                uiAvatar.Setting(_avatarId);
            }
            for (int statusIndex = 0; statusIndex < 4; statusIndex++)
            {
                SpriteText spriteText = status[statusIndex];
                if (spriteText == null)
                {
                    continue;
                }
                string abilityText = string.Empty;
                Color color = Color.white;
                switch (statusIndex)
                {
                case 0:
                    color = Constants.IndustryColor.Food;
                    abilityText = mAvatarData.Food.ToString();
                    break;
                case 1:
                    color = Constants.IndustryColor.Entertainment;
                    abilityText = mAvatarData.Entertainment.ToString();
                    break;
                case 2:
                    color = Constants.IndustryColor.Service;
                    abilityText = mAvatarData.Service.ToString();
                    break;
                case 3:
                    color = Constants.IndustryColor.Retail;
                    abilityText = mAvatarData.Retail.ToString();
                    break;
                }
                spriteText.Hide(false);
                spriteText.color = color;
                if (!string.IsNullOrEmpty(abilityText))
                {
                    spriteText.Text = abilityText;
                }
            }
            if (favorite != null)
            {
                Transform favoriteParent = null;
                // FavoriteIndustry values 1 to 4 map to status indices 0 to 3.
                switch (mAvatarData.FavoriteIndustry)
                {
                case 1:
                    favoriteParent = status[0].transform;
                    break;
                case 2:
                    favoriteParent = status[1].transform;
                    break;
                case 3:
                    favoriteParent = status[2].transform;
                    break;
                case 4:
                    favoriteParent = status[3].transform;
                    break;
                }
                // Parenting the marker to a status text lets the fixed local offset on the next
                // line place it relative to that value.
                favorite.transform.parent = favoriteParent;
                favorite.transform.localPosition = new Vector3(0f, -0.01f, 0.05f);
                favorite.Hide(false);
            }
            // The tension sprite is looked up by the image name the avatar data returns.
            tension.spriteId = tension.GetSpriteIdByName(mAvatarData.GetTensionIconImageName(true));
            tension.Hide(false);
        }
        else
        {
            methodName = "AddAvatar";
            hireIcon.Hide(false);
            boundaryLine.Hide(true);
            string nameFormat = LanguageLibrary.GetText("AaAddPeople");
            avatarName.SetCharacterSize(0.1f);
            avatarName.Text = string.Format(nameFormat, index + 1);
            avatarName.Hide(false);
            // Only y is zeroed to center the label, since the shop name and status values are
            // hidden in this mode.
            Vector3 localPosition = myAvatarNameTransform.localPosition;
            localPosition.y = 0f;
            myAvatarNameTransform.localPosition = localPosition;
            shopName.Hide(true);
            foreach (SpriteText spriteText in status)
            {
                if (spriteText != null)
                {
                    spriteText.Hide(true);
                }
            }
            tension.Hide(true);
            if (favorite != null)
            {
                favorite.Hide(true);
            }
            // Removes any model left from the avatar this row showed before.
            DestroyAvatar();
        }
        // Stored after both branches so that SelectAvatar and DecideEmploy act on the id of the
        // current setting.
        avatarId = _avatarId;
        button.methodToInvoke = methodName;
        button.controlIsEnabled = true;
    }

    public void SelectAvatar()
    {
        // The hiring flow applies when the store menu panel is among the past panels. Otherwise
        // the parent list closes and the avatar detail panel opens with this id.
        if (UIController.Instance.IsPastPanel("StoreMenuPanel"))
        {
            CheckEmploy();
        }
        else
        {
            parent.Invoke("Close", 0f);
            UIController.Instance.AvatarId = avatarId;
            UIController.Instance.CallMenu("AvatarMenuPanel");
        }
    }

    /// <summary>
    /// A jobless avatar is employed at once. An employed avatar first gets a popup. On the same
    /// floor, the popup is created without a back button. On another floor, it is a change-job
    /// message with a back button. In both cases, the message is formatted with the current job
    /// name.
    /// </summary>
    private void CheckEmploy()
    {
        if (!mAvatarData.IsJobless())
        {
            bool isBackButton = true;
            string title = string.Empty;
            string emptymes = string.Empty;
            PopUpData data = null;
            if (!mAvatarData.IsJobless())
            {
                Color homeColor = Color.white;
                string colorName = mAvatarData.AvatarJobName(ref homeColor);
                if (mAvatarData.WorkFloor == floor)
                {
                    data = PopUpLibrary.GetData("EmproySameFloorText");
                    emptymes = LanguageLibrary.GetText(data.Text);
                    emptymes = string.Format(emptymes, colorName);
                    isBackButton = false;
                }
                else
                {
                    data = PopUpLibrary.GetData("EmproyChangeJobText");
                    emptymes = LanguageLibrary.GetText(data.Text);
                    emptymes = string.Format(emptymes, colorName);
                }
            }
            // The list camera is disabled while the popup is up. TapPopUpNextButton and
            // TapPopUpBackButton enable it again.
            parent.Invoke("DisableListCamera", 0f);
            if (data != null)
            {
                title = LanguageLibrary.GetText(data.Title);
                popup = UIController.Instance.CallPopUp(title, emptymes, data.Icon, this, isBackButton);
            }
        }
        else
        {
            DecideEmploy();
        }
    }

    private void DecideEmploy()
    {
        // A negative result means employment failed, and an error popup names the avatar. Any
        // other result finishes both store tutorials if they are still open and closes the menu.
        int employResult = FloorManager.Instance.EmployAvatar(floor, avatarId);
        if (employResult < 0)
        {
            parent.Invoke("DisableListCamera", 0f);
            PopUpData data = PopUpLibrary.GetData("EmproyErrorDelivering");
            if (data != null)
            {
                string title = LanguageLibrary.GetText(data.Title);
                string message = LanguageLibrary.GetText(data.Text);
                message = string.Format(message, mAvatarData.AvatarName);
                // Created with the extra argument 1. TapPopUpNextButton only calls DecideEmploy
                // when the popup's No is 0.
                popup = UIController.Instance.CallPopUp(title, message, data.Icon, this, false, 1);
            }
        }
        else
        {
            if (!TutorialManager.IsFinish("t_Store"))
            {
                TutorialManager.Finish("t_Store");
            }
            if (!TutorialManager.IsFinish("t_Clerk"))
            {
                TutorialManager.Finish("t_Clerk");
            }
            UIController.Instance.CloseMenu();
        }
    }

    public void TapPopUpNextButton()
    {
        // No is read and then reset to -1 so that a later popup does not reuse this choice. Only 0
        // continues to DecideEmploy.
        int no = popup.No;
        popup.No = -1;
        popup.Hide(true);
        parent.Invoke("EnableListCamera", 0f);
        if (no == 0)
        {
            DecideEmploy();
        }
    }

    /// <summary>
    /// Dismisses the popup without employing anyone. The close button takes this same path.
    /// </summary>
    public void TapPopUpBackButton()
    {
        popup.Hide(true);
        parent.Invoke("EnableListCamera", 0f);
    }

    public void TapPopUpCloseButton()
    {
        TapPopUpBackButton();
    }

    /// <summary>
    /// The empty-slot action is forwarded by name to the parent, which handles adding an avatar.
    /// </summary>
    public void AddAvatar()
    {
        parent.Invoke("AddAvatar", 0f);
    }

    /// <summary>
    /// AvatarJobName returns the job text and sets homeColor through its ref parameter, which then
    /// tints the shop name.
    /// </summary>
    private void SettingJobName()
    {
        if (shopName != null)
        {
            Color homeColor = Color.white;
            string colorName = mAvatarData.AvatarJobName(ref homeColor);
            shopName.color = homeColor;
            shopName.Text = colorName;
            shopName.Hide(false);
        }
    }

    public void DestroyAvatar()
    {
        if (uiAvatar != null)
        {
            uiAvatar.DeleteObject();
        }
    }

    /// <summary>
    /// Enable and Disable only toggle whether the row's button accepts input. Setting always
    /// re-enables it.
    /// </summary>
    public void Enable()
    {
        button.controlIsEnabled = true;
    }

    public void Disable()
    {
        button.controlIsEnabled = false;
    }
}
