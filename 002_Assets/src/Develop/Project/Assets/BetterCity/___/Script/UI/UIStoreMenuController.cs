/*
 * Fills a tenant menu for the floor selected in UIController and wires its buttons. Init writes
 * the shop's icon, level, name and discount, starts up to four item sub-menus, and hooks the
 * upgrade, close-shop, tension-up and move buttons to handlers by method name. Those handlers open
 * popups into the shared popup field. The overridden popup callbacks then branch on the popup's No
 * to delete the shop, spend jewels on a tension up, or open the jewel menu. The handlers rely on
 * the mFloor and mFloorData values that Init stores, and Reset reruns Init to refresh the display
 * after a tension up.
 */
using UnityEngine;

/// <summary>
/// テナントメニュー
/// </summary>
public class UIStoreMenuController : UISubController
{
    //--------------------------------------------------------------------

    /// <summary>
    /// 業種アイコン
    /// </summary>
    public tk2dSprite industryIcon = null;

    /// <summary>
    /// ショップのレベル
    /// </summary>
    public SpriteText storeLevel = null;

    /// <summary>
    /// ショップの名前
    /// </summary>
    public SpriteText storeName = null;

    /// <summary>
    /// 割引率
    /// </summary>
    public SpriteText discountRate = null;

    /// <summary>
    /// 強化ボタン
    /// </summary>
    public UIUpgradeButton upgradeButton = null;

    /// <summary>
    /// 閉店処分ボタン
    /// </summary>
    public UISpriteGroupButton delFloor = null;

    /// <summary>
    /// テンションアップボタン
    /// </summary>
    public UISpriteGroupButton doping = null;

    /// <summary>
    /// display on Floor
    /// </summary>
    public UISpriteGroupButton moveFloor = null;

    /// <summary>
    /// Sound played when the close-shop, tension-up or move-confirm actions are pressed.
    /// </summary>
    public AudioClip seButton;

    /// <summary>
    /// Slots may be null. Init still passes each menu its array index as its position, and the
    /// first non-null slot becomes the tutorial anchor.
    /// </summary>
    public UIStoreItemMenu[] uiStoreItemMenus = new UIStoreItemMenu[4];    

    /// <summary>
    /// Floor id and data stored by Init, then read by every button handler and by IsAllHighTension.
    /// </summary>
    private int mFloor = 0;
    private FloorData mFloorData = null;
    
    /// <summary>
    /// MoveFloorButton only checks that the player holds at least this many jewels before opening
    /// the move view.
    /// </summary>
    private readonly int floorMovePrice = 1;

    //--------------------------------------------------------------------

    private enum EPopup
    {
        /// <summary>
        /// The numeric values (eDelete 0, eDoping 1, eJewelError 2) are what TapPopUpNextButton
        /// compares against popup.No.
        /// </summary>
        eDelete,        //閉店処分ポップ
        eDoping,        //テンションアップポップ
        eJewelError,    //宝石不足ポップ
    }

    //--------------------------------------------------------------------

    protected override void Start()
    {
        // Replaces the base Start without calling it, so popup starts null instead of holding the
        // shared PopUpMenu. Here a non-null popup means one of this menu's popups is open, which
        // blocks the delete and doping handlers.
        popup = null;
    }

    /// <summary>
    /// Ends the staff-direction or stock help if either is active, then starts the first unfinished
    /// of t_Tension, t_Flow and t_Quickstock, anchored at markObject. Until the business tutorial
    /// is finished it disables delete, doping and upgrade; Init re-enables all three, so this must
    /// run after Init to take effect.
    /// </summary>
    protected override void CheckTutorial()
    {
        if (TutorialManager.Instance.IsCurrentHelp("t_StaffDirections")
            || TutorialManager.Instance.IsCurrentHelp("t_StockB"))
        {
            TutorialManager.Instance.EndTutorial();
        }
        // t_Flow only starts once t_Tension is finished, and t_Quickstock only once t_Flow is
        // finished.
        if (!TutorialManager.IsFinish("t_Flow"))
        {
            if (!TutorialManager.IsFinish("t_Tension"))
            {
                TutorialManager.Instance.StartTutorial("t_Tension", markObject, false, null);
            }
            else
            {
                TutorialManager.Instance.StartTutorial("t_Flow", markObject, false, null);
            }
        }
        else if (!TutorialManager.IsFinish("t_Quickstock"))
        {
            TutorialManager.Instance.StartTutorial("t_Quickstock", markObject, false, null);
        }

        if (!TutorialManager.IsFinishBusinessTutorial())
        {
            delFloor.button.controlIsEnabled = false;
            doping.button.controlIsEnabled = false;
            upgradeButton.Disable();
        }
    }

    public override void Init()
    {
        //初期化中になんらかのメニュー破棄などが起こった際のTutorialMarkの破棄を防止する
        markObject = null;

        // The floor comes from the UI controller's current selection. A missing or non-commercial
        // floor returns early and leaves every widget and button unset.
        mFloor = UIController.Instance.CurrentID;
        mFloorData = FloorManager.GetFloorData(mFloor);
        if (mFloorData == null) { return; }
        if (!mFloorData.IsCommercial()) { return; }

        //// Shop data
        ShopData data = ShopLibrary.GetData(mFloorData.FloorId);

        //--------------------------
        // アイコン
        if (industryIcon != null)
        {
            // An empty name hides the icon instead of looking up a sprite id for it.
            string spriteName = data.GetIndustryImageName ();
            if (spriteName != string.Empty) {
                industryIcon.Hide (false);
                industryIcon.spriteId = industryIcon.GetSpriteIdByName(spriteName);
            } else {
                industryIcon.Hide(true);
            }
        }

        // レベル表記
        if (storeLevel != null)
        {
            // D prints the level as a plain integer, e.g. level 3 becomes "Lv 3".
            storeLevel.Text = string.Format ("Lv {0:D}", mFloorData.Level);
        }

        //--------------------------
        // 文字色
        Color color = data.IndustryColor;

        //--------------------------
        // 名前
        if (storeName != null)
        {
            storeName.color = color;

            string name = data.GetName(MoveTowerDimension.Instance.CurrentDimension);
            if (LibraryManager.IsJapaneseLanguage())
            {
                // Integer division shrinks the size by 0.03 for every full 9 characters. For
                // example, a 12-character name gives 12/9=1, so 0.07, and an 18-character name
                // gives 0.04.
                float charSize = 0.1f;
                charSize -= (name.Length / 9) * 0.03f; //9文字で1段階小さくする
                storeName.SetCharacterSize(charSize);
            }
            storeName.Text = name;
        }

        //--------------------------
        int totalDiscount = FloorManager.CalcTotalDiscountRate(mFloor);

        //--------------------------
        // 割引率
        if (discountRate != null)
        {
            discountRate.color = color;
            // The total discount from FloorManager is shown as a bare integer.
            discountRate.Text = totalDiscount.ToString();
        }

        //--------------------------
        int cnt = 0;
        // cnt advances for null slots too, so each menu receives its fixed index (0–3) plus the
        // same totalDiscount.
        foreach (UIStoreItemMenu menu in uiStoreItemMenus)
        {
            if (menu != null)
            {
                menu.StartMenu(this, mFloor, cnt, totalDiscount);
                // Only the first non-null item menu becomes the anchor that CheckTutorial passes
                // to StartTutorial.
                if (markObject == null)
                {
                    markObject = menu.gameObject;
                }
            }
            cnt++;
        }

        //--------------------------
        // 強化ボタン
        if (upgradeButton != null)
        {
            // Enabled on every Init, including Reset, before Setup receives the floor data, shop
            // name and industry color.
            upgradeButton.Enable();
            upgradeButton.Setup(mFloorData, this, data.GetName(MoveTowerDimension.Instance.CurrentDimension), data.IndustryColor);
        }

        //--------------------------
        if (delFloor != null)
        {
            // The button calls the named method on this script, so the private handlers
            // DeleteButton, DopingButton and MoveFloorButton must keep those exact names.
            delFloor.button.scriptWithMethodToInvoke = this;
            delFloor.button.methodToInvoke = "DeleteButton";
            delFloor.button.Text = LanguageLibrary.GetText("FloorDelete");
            delFloor.button.controlIsEnabled = true;
        }

        if (doping != null)
        {
            doping.button.scriptWithMethodToInvoke = this;
            doping.button.methodToInvoke = "DopingButton";
            doping.button.controlIsEnabled = true;
            doping.button.Text = LanguageLibrary.GetText("FloorDoping");
        }

        // Unlike the other two buttons, this one's controlIsEnabled is left unchanged.
        if (moveFloor != null)
        {
            moveFloor.button.scriptWithMethodToInvoke = this;
            moveFloor.button.methodToInvoke = "MoveFloorButton";
            moveFloor.button.Text = LanguageLibrary.GetText("MoveFloorTitle");
        }
    }

    /// <summary>
    /// Ends every item menu first, then hides this menu's popup if one is open.
    /// </summary>
    public override void Close()
    {
        foreach (UIStoreItemMenu menu in uiStoreItemMenus)
        {
            if (menu != null)
            {
                menu.EndDelete();
            }
        }

        if (popup != null)
        {
            popup.Hide();
        }
    }

    public override void End()
    {
        Close();
    }

    /// <summary>
    /// Refreshes all shown values by running Init again; TapPopUpNextButton uses it after a tension
    /// up.
    /// </summary>
    public override void Reset()
    {
        Init();
    }
    
    /// <summary>
    /// Acts only when no popup is open. While the tower dimension cannot move, it shows a no-cost
    /// wait popup in place of the delete confirmation.
    /// </summary>
    private void DeleteButton()
    {
        if (popup == null)
        {
            if (MoveTowerDimension.Instance.IsDimMovable)
            {
                BriterenSoundManager.playSe(seButton);
                //ポップを表示
                PopUpData popData = PopUpLibrary.GetData("DeleteStore");
                if (popData != null)
                {
                    string title = LanguageLibrary.GetText(popData.Title);
                    string text = LanguageLibrary.GetText(popData.Text);
                    popup = UIController.Instance.CallPopUp(title, text, popData.Icon, this, true);
                }
            }
            else
            {
                PopUpData popData = PopUpLibrary.GetData("WaitTowerLoad");
                if (popData != null)
                {
                    string title = LanguageLibrary.GetText(popData.Title);
                    // Appending "2" to the text key selects that variant of the wait message.
                    string text = LanguageLibrary.GetText(popData.Text + "2");
                    popup = UIController.Instance.CallPopUp(title, text, popData.Icon, this, false);
                }
            }
        }
    }

    /// <summary>
    /// The popup is hidden and cleared before branching, so a branch can open a new popup, such as
    /// the jewel error, into the same field.
    /// </summary>
    override protected void TapPopUpNextButton()
    {
        if (popup != null)
        {
            popup.Hide();
            int id = popup.No;

            popup = null;

            // The shop is deleted through the floor controller if one exists, and the menu ends in
            // either case.
            if (id == (int)EPopup.eDelete)
            {
                FloorController controller = FloorManager.GetFloorController(mFloor);
                if (controller != null)
                {
                    controller.DeleteShop();
                }
                EndMenu();
            }
            else if (id == (int)EPopup.eDoping)
            {
                //jewel check
                int price = GameParameter.FloorDopingJewel;

                ApplicationData appData = ApplicationDataManager.AppData;
                // IsSubJewel checks the balance, and AddJewel with a negative amount deducts the
                // price, tagged with the tension-up reason.
                if (appData.IsSubJewel(price))
                {
					appData.AddJewel(-price, (int)PaymentHistory.EReason.eFloorTensionUp, true, true);
                    AvatarManager.FloorTensionUp(mFloor);
                    Reset();
                }
                else
                {
                    // The shortage popup is opened with the eJewelError id, so its next button
                    // reaches the jewel-menu branch below.
                    popup = UIController.InsufficientJewel((int)EPopup.eJewelError, this);
                }
            }
            else if (id == (int)EPopup.eJewelError)
            {
                // Opens the jewel purchase menu.
                UIController.Instance.CallMenu("JewelMenuPanel", 0);
            }
        }
    }

    /// <summary>
    /// Back and close only dismiss the popup; neither triggers any action.
    /// </summary>
    override protected void TapPopUpBackButton()
    {
        if (popup != null)
        {
            popup.Hide();
            popup = null;
        }
    }

    override protected void TapPopUpCloseButton()
    {
        TapPopUpBackButton();
    }

    //--------------------------------------------------

    private void DopingButton()
    {
        if (popup == null)
        {
            PopUpData popupData = null;
            bool isShowCost = true;

            // All three variants are opened with the eDoping id. The two error cases hide the
            // cost.
            if (mFloorData.ParticipantNumber == 0)
            {
                popupData = PopUpLibrary.GetData("FloorDopingError");
                isShowCost = false;
            }
            else if (IsAllHighTension())
            {
                popupData = PopUpLibrary.GetData("FloorDopingError2");
                isShowCost = false;
            }
            else
            {
                popupData = PopUpLibrary.GetData("FloorDoping");
                isShowCost = true;
            }

            if (popupData != null)
            {
                string title = LanguageLibrary.GetText(popupData.Title);
                string text = LanguageLibrary.GetText(popupData.Text);
                popup = UIController.Instance.CallPopUp(title, text, popupData.Icon, this, isShowCost, (int)EPopup.eDoping);
            }

            // The sound plays whenever no popup was open, even if no popup data was found.
            BriterenSoundManager.playSe(seButton);
        }
    }

    /// <summary>
    /// Counts workers in WorkList whose avatar has Tension 3 and returns true only when that count
    /// equals ParticipantNumber. For example, 4 participants with 3 at tension 3 gives false.
    /// Workers with missing avatar data are not counted, and non-commercial floors give false.
    /// </summary>
    private bool IsAllHighTension()
    {
        int cnt = 0;
        if (mFloorData.IsCommercial())
        {
            CommercialFloorData data = (CommercialFloorData)mFloorData;
            foreach (string id in data.WorkList)
            {
                AvatarData avatarData = AvatarManager.GetAvatarData(id);
                if (avatarData != null && avatarData.Tension == 3)
                {
                    cnt++;
                }
            }

            if (cnt == mFloorData.ParticipantNumber)
            {
                return true;
            }
        }

        return false;
    }

    
    //--------------------------
    /// <summary>
    /// move display on Floor
    /// </summary>
    private void MoveFloorButton()
    {
        //jewel check
        ApplicationData appData = ApplicationDataManager.AppData;
        // On success it opens the move-floor view at the controller's DispFloor and ends the menu;
        // with no controller, nothing happens.
        if (appData.IsSubJewel(floorMovePrice))
        {
            FloorController controller = FloorManager.GetFloorController(mFloor);
            if(controller != null)
            {
                UIController.GenerateMoveFloor(controller.DispFloor);
                EndMenu();
            }
        }
        else
        {
            popup = UIController.InsufficientJewel((int)EPopup.eJewelError, this);
        }        
    }
}
