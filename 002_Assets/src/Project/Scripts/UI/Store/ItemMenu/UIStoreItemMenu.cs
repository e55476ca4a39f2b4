/*
 * Drives one store slot row of a commercial floor's item menu. StartMenu reads the floor data,
 * shop data and any clerk's avatar for a slot index, fills the labels and icons, and passes the
 * slot's item status to Setting. Setting picks a layout for that status and points the goods
 * button's methodToInvoke at StartDelivering, QuickCheck, StartSell or CallMenu, so one button
 * does different things per state. Once isInit is set, Update redraws the countdown and jewel cost
 * every frame and calls Setting again when the floor's status for the slot changes. Popups opened
 * here call back through the IPopUpListener tap methods, which branch on the popup's number.
 */
using System;
using UnityEngine;

public class UIStoreItemMenu : MonoBehaviour, IPopUpListener
{
    /// <summary>
    /// These values are passed as popup numbers when popups are opened, and TapPopUpNextButton
    /// compares them with popup.No. Value 0 matches eNone, which that method only hides.
    /// </summary>
    public enum EPopUp
    {
        eNone,
        eQuickJewel,
        eCoinError,
        eJewelError,
    }


    //================================================================================
	// インスペクタ設定
	//================================================================================
    public bool isCrazyMenu = false;
	public UIAvatar uiAvatar;
	public UIButton avatarButton;
	public tk2dSprite hireIcon;
	public tk2dSprite parameterFrame;

	public SpriteText avatarParam;
	public tk2dSprite favorite;
	
	public tk2dSprite frameSprite;
	public tk2dSprite line;

	public tk2dSprite goodsIcon;
	/// <summary>
	/// Outside crazy mode, only the first mIndex + 1 non-null icons are shown. For example, mIndex
	/// 1 shows two icons and hides the rest.
	/// </summary>
	public tk2dSprite[] priceIcons;
	public UISpriteGroupButton goodsGroup;
	public tk2dSprite stockFrame;
	public tk2dSprite stockSprite;
	public tk2dSprite statusIcon;
	public tk2dSprite clockIcon;
	public tk2dSprite stockIcon;
	public SpriteText stockRate;

	public SpriteText itemName;
	public SpriteText stockTime;
	public SpriteText itemStock;
	public SpriteText itemValue;
	public SpriteText fixedLabel;
	public SpriteText hireLabel;

    public tk2dSprite tension;

    public SpriteText infoLabel;

	//================================================================================
	// フィールド
	//================================================================================
	int floor = -1;
	/// <summary>
	/// Slot index within the floor. It is set by StartMenu and stays -1 before then.
	/// </summary>
	int mIndex = -1;
	/// <summary>
	/// The status Setting last applied. Update compares it with cfd.ItemStatus to detect changes,
	/// and it stays -1 until the first Setting that reaches the end.
	/// </summary>
	int state = -1;
    /// <summary>
    /// Gates Update. StartMenu sets it only after a full setup, and EndDelete and a successful
    /// Quick clear it.
    /// </summary>
    bool isInit = false;
	CommercialFloorData cfd;
	ShopData shopData;
	FloorController mFloorCtrl;
	AvatarData mAvatarData;
	/// <summary>
	/// Frame mesh size read in Start and used as the goods button size in Setting. It stays 0 if
	/// frameSprite is null.
	/// </summary>
	float width;
	float height;

	/// <summary>
	/// On-sale stock taken in SettingOnSale. Update refreshes the sale count only while it is above
	/// zero.
	/// </summary>
	int stockMax = 0;
	/// <summary>
	/// Jewel cost shown in itemValue and formatted into the QuickCheck popup text. It is recomputed
	/// every frame while delivering or on sale.
	/// </summary>
	int needQuickJewel = 0;
	/// <summary>
	/// Panel name CallMenu opens. The Setting* methods overwrite it per state.
	/// </summary>
	string callMenuName = string.Empty;
    UIPopUpMenu popup;
    /// <summary>
    /// Written only by QuickCheck.
    /// </summary>
    int popUpNo = 0;
    public int PopUpNo
    {
        get { return popUpNo; }
    }
    string popUpMessage = string.Empty;
    public string PopUpMessage
    {
        get { return popUpMessage; }
    }
    /// <summary>
    /// A percentage. SettingDoNothing divides it by 100 to get a price multiplier, so 120 becomes
    /// 1.2.
    /// </summary>
    int totalRate = 0;
    bool isSetClerk = false;
    bool isOpenCrazyMenu = false;

	string avatarId = string.Empty;

	//================================================================================
	// 標準ルーチン
	//================================================================================
	void Start()
	{
		if(frameSprite != null) {
			// Both sizes are written through ref into width and height.
			frameSprite.GetMeshSize(ref width, ref height);
		}
	}
	/// <summary>
	/// Returns early, leaving isInit false, if the floor data or floor controller is missing. The
	/// row then never updates.
	/// </summary>
	public void StartMenu(MonoBehaviour src, int floor, int index, int rate)
	{
		this.floor = floor;
		mIndex = index;
		totalRate = rate;

		// A direct cast, so floor data of another type throws here. A null result reaches the
		// check below.
		cfd = (CommercialFloorData)FloorManager.GetFloorData(floor);
		if(cfd == null) {
			return;
		}
		shopData = ShopLibrary.GetData(cfd.FloorId);
        mFloorCtrl = FloorManager.GetFloorController(floor);
        if (mFloorCtrl == null)
        {
            return;
        }

        // avatarId and mAvatarData come only from this slot's own clerk.
        isSetClerk = cfd.IsSetClerk(index);
        if (isSetClerk)
        {
            avatarId = cfd.WorkList[index];
            mAvatarData = AvatarManager.GetAvatarData(avatarId);
        }
        
        // In crazy mode a clerk in any of slots 0 to 2 counts as set. The avatar fields above
        // still describe only this slot.
        if(isCrazyMenu) {
            for (int i = 0; i < 3; i++)
            {
                if (cfd.IsSetClerk(i))
                {
                    isSetClerk = true;
                    break;
                }
            }
		}
		
		// AvatarButton is found by its name string, so renaming that method breaks the button.
		if(avatarButton != null) { // アイコンをリストメニューかアバターメニューか
			avatarButton.Setup(0.2f, 0.2f);
			avatarButton.scriptWithMethodToInvoke = this;
			avatarButton.methodToInvoke = "AvatarButton";
		}
        if (favorite != null)
        {
           favorite.Hide(true);
        }
        if(!isCrazyMenu) {
		    if(avatarParam != null) {
		        if(isSetClerk && mAvatarData != null) {
			        int param = 0;
			        // Shows the avatar stat matching the floor's industry. An unknown industry
			        // leaves 0.
			        switch(cfd.IndustryType) {
				    case (int)Constants.EIndustryType.eFood:
					    param = mAvatarData.Food;
					    break;
				    case (int)Constants.EIndustryType.eEntertainment:
					    param = mAvatarData.Entertainment;
					    break;
				    case (int)Constants.EIndustryType.eService:
					    param = mAvatarData.Service;
					    break;
				    case (int)Constants.EIndustryType.eRetail:
					    param = mAvatarData.Retail;
					    break;
				    default:
					    break;
			        }
			        avatarParam.color = shopData.IndustryColor;
			        avatarParam.Text = param.ToString();

			        if(favorite != null) {
				        // The favorite mark reappears only when the avatar's favorite industry
				        // equals the floor's industry.
				        if(cfd.IndustryType == mAvatarData.FavoriteIndustry) {
					        favorite.Hide(false);
				        }
			        }
            } else { // 何も入ってなかったら
				avatarParam.Text = string.Empty;
			}
		}

		if(uiAvatar != null) {
            if (isSetClerk)
            {
				uiAvatar.Setting(avatarId, "wait", false);
			} else {
				uiAvatar.DeleteObject();
			}
		}
        }
		// Reset before reading the controller so the value from an earlier StartMenu call is not
		// kept.
		isOpenCrazyMenu = false;

		if(isCrazyMenu) {
			this.isOpenCrazyMenu = mFloorCtrl.IsOpenCrazyMenu;
		}
		// Crazy mode shows the goods icon and name only while the controller reports the crazy
		// menu open. The normal mode shows them only when a clerk is set.
		bool showItem = false;
		if(goodsIcon != null) { // 商品アイコン
			if(isCrazyMenu) {
				if(isOpenCrazyMenu) {
					showItem = true;
				}
			} else {
				if(isSetClerk) {
					showItem = true;
				}
			}
					
			if(showItem) {
				goodsIcon.spriteId = goodsIcon.GetSpriteIdByName(shopData.GetGoodsImageName(index));
				goodsIcon.Hide(false);
			} else {
				goodsIcon.Hide(true);
			}
		}

		if(itemName != null) { // アイテム名
			showItem = false;
			if(isCrazyMenu) {
				if(isOpenCrazyMenu) {
					showItem = true;
				}
			} else {
				if(isSetClerk) {
					showItem = true;
				}
            }
            if (showItem)
            {
				itemName.Text = shopData.GetItemName(index);
			} else {
				itemName.Text = string.Empty;
			}
		}

		// Setting must run before isInit is set, so Update's first frame compares against a real
		// state.
		Setting(cfd.ItemStatus[index]);
        isInit = true;

        
	}

    /// <summary>
    /// The floor controller's return code decides the result. 0 or -4 closes the menu, -1 opens the
    /// insufficient-coin popup, and other codes leave the menu open with no popup.
    /// </summary>
    public void StartDelivering()
    {
        int retCode = 0;
        
        retCode = mFloorCtrl.StartDeliverItem(floor, mIndex, avatarId);
        if (retCode == 0 || retCode == -4) // 成功かスタッフがビジー状態ならメニューを閉じる
        {
            UIController.Instance.EndMenu();
        }
        else if (retCode == -1) // コインが足りない場合
        {
            popup = UIController.InsufficientCoin((int)UIStoreItemMenu.EPopUp.eCoinError, this);
        }
        
    }

	/// <summary>
	/// Selling closes the menu right after the controller call, whatever that call did.
	/// </summary>
	public void StartSell()
	{
		mFloorCtrl.StartSellItem(floor, mIndex);
		UIController.Instance.EndMenu();
    }

    /// <summary>
    /// Opens the panel named by callMenuName only when the tower dimension is movable. Otherwise it
    /// shows the "WaitTowerLoad" popup using the text key with "2" appended, opened with number 0.
    /// </summary>
    public void CallMenu()
    {
        if (MoveTowerDimension.Instance.IsDimMovable)
        {
            UIController.Instance.AvatarId = avatarId;
            UIController.Instance.CallMenu(callMenuName, floor, true, false);
        }
        else
        {
            PopUpData pData = PopUpLibrary.GetData("WaitTowerLoad");
            if (pData != null)
            {
                string title = LanguageLibrary.GetText(pData.Title);
                string text = LanguageLibrary.GetText(pData.Text + "2");
                popup = UIController.Instance.CallPopUp(title, text, pData.Icon, this, false, 0, true);
            }
        }
	}

	/// <summary>
	/// Runs when avatarButton is tapped. Crazy mode opens the list panel. Otherwise it opens the
	/// avatar panel or the clerk panel depending on whether a clerk is set, with the same
	/// tower-load popup fallback as CallMenu.
	/// </summary>
	void AvatarButton()
	{
		if(isCrazyMenu) {
			UIController.Instance.CallMenu("CmListMenuPanel", floor, true, false);
        } else {
            UIController.Instance.AvatarId = avatarId;
			if(isSetClerk) {
                if (MoveTowerDimension.Instance.IsDimMovable)
                {
                    UIController.Instance.CallMenu("AvatarMenuPanel", floor, true, false);
                }
                else
                {
                    PopUpData pData = PopUpLibrary.GetData("WaitTowerLoad");
                    if (pData != null)
                    {
                        string title = LanguageLibrary.GetText(pData.Title);
                        string text = LanguageLibrary.GetText(pData.Text + "2");
                        popup = UIController.Instance.CallPopUp(title, text, pData.Icon, this, false, 0, true);
                    }
                }
			} else {
                if (MoveTowerDimension.Instance.IsDimMovable)
                {
                    UIController.Instance.CallMenu("ClerkMenuPanel", floor, true, false);
                }
                else
                {
                    PopUpData pData = PopUpLibrary.GetData("WaitTowerLoad");
                    if (pData != null)
                    {
                        string title = LanguageLibrary.GetText(pData.Title);
                        string text = LanguageLibrary.GetText(pData.Text + "2");
                        popup = UIController.Instance.CallPopUp(title, text, pData.Icon, this, false, 0, true);
                    }
                }
			}
		}
	}
    
    /// <summary>
    /// Removes the avatar object and stops Update's per-frame refresh.
    /// </summary>
    public void EndDelete()
    {
        if (uiAvatar != null)
        {
            uiAvatar.DeleteObject();

        }
        isInit = false;
    }
	
	//================================================================================
	// プライベート関数
	//================================================================================


    public void QuickCheck()
    {
        // popUpNo is set before the state check. For states other than delivering or on sale, no
        // popup data is picked and nothing opens.
        PopUpData pData = null;

        popUpNo = (int)EPopUp.eQuickJewel;


        if (state == FloorData.FLOORITEM_DELIVERING)
        {
            pData = PopUpLibrary.GetData("QuickDeliveringJewel");
        }
        else if (state == FloorData.FLOORITEM_ONSALE)
        {
            pData = PopUpLibrary.GetData("QuickSaleJewel");
        }

        if (pData != null)
        {
            string title = LanguageLibrary.GetText(pData.Title);
            // The localized text is a format string, and its {0} receives the jewel cost.
            string text = string.Format(LanguageLibrary.GetText(pData.Text), needQuickJewel);
            popup = UIController.Instance.CallPopUp(title, text, pData.Icon, this, true, (int)EPopUp.eQuickJewel);
        }

    }


	/// <summary>
	/// Resets visuals shared by every state, then applies the layout for _state. Called from
	/// StartMenu and again from Update whenever the status changes.
	/// </summary>
	void Setting(int _state)
	{
		if(frameSprite != null) {
			frameSprite.spriteId = frameSprite.GetSpriteIdByName("kubomi3");
		}
		if(goodsGroup != null) {
			// The button is re-enabled on every call because several layouts disable it.
			goodsGroup.button.Setup(width, height);
			goodsGroup.button.scriptWithMethodToInvoke = this;
			goodsGroup.button.controlIsEnabled = true;
		}

		// SettingNoClerk may hide the line again.
		line.Hide(false);
		if(isSetClerk) {
			if(isCrazyMenu) {
				bool hidePriceIcons = true;
				if(isOpenCrazyMenu) {
					hidePriceIcons = false;
				}
				foreach(tk2dSprite priceIcon in priceIcons) {
					if(priceIcon != null) {
						priceIcon.Hide(hidePriceIcons);
					}
				}
            }
            else
            {
				int cntPrice = 0;
				foreach(tk2dSprite priceIcon in priceIcons) {
					if(priceIcon != null) {
						// cntPrice counts only non-null entries, so null array slots do not shift
						// which icons show.
						if(cntPrice > mIndex) {
							priceIcon.Hide(true);
						} else {
							priceIcon.Hide(false);
						}
						cntPrice++;
					}
				}
            }
			if(hireIcon != null) {
				hireIcon.Hide(true);
			}
            if (parameterFrame != null)
            {
                parameterFrame.Hide(false);
            }

            if (tension != null)
            {
                // The tension icon name comes from the clerk's avatar data.
                tension.spriteId = tension.GetSpriteIdByName(mAvatarData.GetTensionIconImageName(true));
                tension.Hide(false);
			}
		} else {
			if(hireIcon != null) {
				hireIcon.Hide(false);
			}
            if (parameterFrame != null)
            {
                parameterFrame.Hide(true);
            }
            if (tension != null)
            {
                tension.Hide(true);
            }
            foreach (tk2dSprite priceIcon in priceIcons)
            {
                if (priceIcon != null)
                {
                    priceIcon.Hide(true);
                }
            }
		}

		stockIcon.Hide(false);
        if (infoLabel != null)
        {
            infoLabel.Text = string.Empty;
        }

		// Shrinks and moves the name for rows with a clerk. SettingNoClerk and SettingOnSale set
		// their own placement afterwards.
		if(isSetClerk) {
			if(!isCrazyMenu && itemName != null) {
                itemName.transform.localPosition = new Vector3(-0.25f, 0.1f, -0.1f);
                itemName.SetCharacterSize(0.075f);
			}
		}

        ZDLogger.DebugLog("FloorItem State: " + _state, ZDLogger.ELog.eNormal);

		switch(_state) {
		case FloorData.FLOORITEM_NONE:
			// No item in progress: with no clerk, or in crazy mode while it is closed, the slot
			// shows the hire layout. Otherwise it shows the idle layout, ready to deliver.
			if(!isSetClerk || (isCrazyMenu && !isOpenCrazyMenu)) {
				SettingNoClerk();
			} else {
				SettingDoNothing();
			}
			break;
			
		case FloorData.FLOORITEM_DELIVERING:
			SettingDelivering();
			break;
			
		case FloorData.FLOORITEM_FINISH_DELIVERING:
			// The stock-finished tutorial starts only until TutorialManager reports it finished.
			if(!TutorialManager.IsFinish("t_StockfinishB") )
			{
				TutorialManager.Instance.StartTutorial("t_StockfinishB");
			}
			SettingFinishDelivering();
			break;
			
		case FloorData.FLOORITEM_ONSALE:
			SettingOnSale(isSetClerk);
			break;
		// An unknown status logs and returns before state is stored.
		default:
			Debug.LogError("Missing FloorItemStatus: " + _state);
			return;
		}

		state = _state;
	}
	
	/// <summary>
	/// Clears the stock, price and timer visuals. In normal mode it shows an employ label, and a
	/// tap opens ClerkMenuPanel through CallMenu.
	/// </summary>
	void SettingNoClerk()
	{
		itemStock.Text = string.Empty;
		itemValue.Text = string.Empty;
		fixedLabel.Text = string.Empty;		
		clockIcon.Hide(true);
		stockIcon.Hide(true);
		stockRate.Text = string.Empty;

		stockFrame.Hide(true);
		stockSprite.Hide(true);
		statusIcon.Hide(true);

		bool hidePrice = true;
		if(isCrazyMenu) {
			if(!isOpenCrazyMenu) {
				// Closed crazy menu: the button is disabled and the name and info label show the
				// crazy-menu texts.
				itemName.Text = LanguageLibrary.GetText("CrazyMenuText");
				goodsGroup.button.controlIsEnabled = false;
                if (infoLabel != null)
                {
                    infoLabel.Text = LanguageLibrary.GetText("StoreCrazyMenuInfo");
                }
			} else {
				hidePrice = false;
			}
		} else {
            if (itemName != null)
            {
                itemName.transform.localPosition = new Vector3(-0.34f, 0.0f, -0.1f);
				string el = LanguageLibrary.GetText("EmployLabel");
				// The label is numbered from 1, so slot 0 shows 1.
				itemName.Text = string.Format(el, mIndex + 1);
                itemName.SetCharacterSize(0.1f);
			}
		}
		if(hireLabel != null) {
			hireLabel.Text = string.Empty;
		}

		line.Hide(hidePrice);
        stockTime.Text = string.Empty;
        foreach (tk2dSprite priceIcon in priceIcons)
        {
            if (priceIcon != null)
            {
                priceIcon.Hide(hidePrice);
            }
        }

		goodsGroup.button.methodToInvoke = "CallMenu";
		callMenuName = "ClerkMenuPanel";
	}
	
	
	
	/// <summary>
	/// Idle slot with a clerk: shows delivery time, stock, rate and coin price, and a tap starts a
	/// delivery.
	/// </summary>
	void SettingDoNothing()
	{
		if(!isCrazyMenu) {
			if(hireLabel != null) {
				hireLabel.Text = string.Empty;
			}
		}
		int level = cfd.Level;
        int time = shopData.GetTime(mIndex, level);
        // Splits the value into two-digit fields. For example, 135 gives 02:15.
        int hour = time / 60;
        time = time % 60;
        stockTime.Text = string.Format("{0:D2}:{1:D2}", hour, time);
		clockIcon.Hide(false);
		itemStock.Text = mFloorCtrl.GetItemStockText(mIndex, level);
		stockRate.Text = mFloorCtrl.GetItemStockRateText();
		float rate = (float)totalRate / 100.0f;
        // The price comes from the shop data with the totalRate multiplier applied.
        itemValue.Text = shopData.GetPrice(mIndex, level, rate).ToString();
		
		fixedLabel.Text = LanguageLibrary.GetText("SmStock");		
		stockFrame.Hide(false);
		
		stockFrame.spriteId = stockFrame.GetSpriteIdByName("stock_off");
		if(goodsGroup != null) {
			goodsGroup.Init();
		}

		stockSprite.Hide(false);
		statusIcon.Hide(false);
		statusIcon.spriteId = statusIcon.GetSpriteIdByName("coin_ssmall");

		callMenuName = "AvatarMenuPanel";
			
		#region 条件
		if(goodsGroup != null) {
			bool hide = false;
			// Delivery is blocked while any other slot 0 to 3 is delivering or has finished
			// delivering. The button is then disabled instead of wired.
			for(int i = 0; i < 4; i++) {
				if(i != mIndex) {
					if(cfd.IsDelivering(i) || cfd.IsFinishDelivering(i)) {
						hide = true;
						break;
					}
				}
			}
			if(hide) {
				goodsGroup.button.controlIsEnabled = false;
			} else {
				goodsGroup.button.methodToInvoke = "StartDelivering";
			}
	#endregion
		}
	}
	
	
	/// <summary>
	/// Delivery in progress: shows the jewel cost to finish early, and a tap asks for confirmation
	/// through QuickCheck.
	/// </summary>
	void SettingDelivering()
	{
		if(!isCrazyMenu) {
			if(hireLabel != null) {
				hireLabel.Text = string.Empty;
			}
		}
		int level = cfd.Level;
		fixedLabel.Text = LanguageLibrary.GetText("SmQuickStock");
		itemStock.Text = mFloorCtrl.GetItemStockText(mIndex, level);
		stockRate.Text = mFloorCtrl.GetItemStockRateText();
		clockIcon.Hide(false);
		itemValue.Text = "1";
		stockFrame.Hide(false);
		stockFrame.spriteId = stockFrame.GetSpriteIdByName("stockquick_off");
		if(goodsGroup != null) {
			goodsGroup.Init();
		}
		stockSprite.Hide(false);
		statusIcon.Hide(false);
		statusIcon.spriteId = statusIcon.GetSpriteIdByName("jewel_ssmall");

		// Shows a zero span until the next Update writes the live countdown.
		stockTime.Text = System.TimeSpan.Zero.ToString();
		needQuickJewel = mFloorCtrl.CalcQuickDeliveryJewel();
		itemValue.Text = needQuickJewel.ToString();
		goodsGroup.button.methodToInvoke = "QuickCheck";
	}
	
	
	/// <summary>
	/// Delivery finished: hides the timer and status icons, and a tap starts selling through
	/// StartSell.
	/// </summary>
	void SettingFinishDelivering()
	{
		if(!isCrazyMenu) {
			if(hireLabel != null) {
				hireLabel.Text = string.Empty;
			}
		}
		int level = cfd.Level;
		itemStock.Text = mFloorCtrl.GetItemStockText(mIndex, level);
		stockRate.Text = mFloorCtrl.GetItemStockRateText();
		itemValue.Text = string.Empty;
		stockTime.Text = LanguageLibrary.GetText("SmSellingWait");
		
		fixedLabel.Text = LanguageLibrary.GetText("SmStartSelling");
		stockFrame.Hide(false);
		stockFrame.spriteId = stockFrame.GetSpriteIdByName("stockquick_off");
		if(goodsGroup != null) {
			goodsGroup.Init();
		}
		stockSprite.Hide(true);
		statusIcon.Hide(true);
		stockTime.Text = string.Empty;
		clockIcon.Hide(true);
		goodsGroup.button.methodToInvoke = "StartSell";
	}

	/// <summary>
	/// The isSetClerk parameter hides the field of the same name. Setting passes the field's value.
	/// </summary>
	void SettingOnSale(bool isSetClerk)
	{
		if(!isCrazyMenu) {
			if(hireLabel != null) {
				hireLabel.Text = string.Empty;
			}
		}
		int level = cfd.Level;
		stockTime.Text = LanguageLibrary.GetText("SmSelling");
		fixedLabel.Text = LanguageLibrary.GetText("SmQuickSell");
		// stockMax also turns on the per-frame sale refresh in Update.
		stockMax = mFloorCtrl.GetItemStock(mIndex, level);
		itemStock.Text = stockMax.ToString();
		stockRate.Text = string.Empty;
		stockFrame.Hide(false);
		stockFrame.spriteId = stockFrame.GetSpriteIdByName("stockquick_off");
		if(goodsGroup != null) {
			goodsGroup.Init();
		}
		stockSprite.Hide(false);
		statusIcon.Hide(false);
		statusIcon.spriteId = statusIcon.GetSpriteIdByName("jewel_ssmall");
		clockIcon.Hide(true);
		needQuickJewel = cfd.CalcQuickSaleJewel(mIndex);
		itemValue.Text = needQuickJewel.ToString();

		// Selling without a clerk: the row shows employ texts and a tap opens ClerkMenuPanel. With
		// a clerk, a tap asks for a quick sale.
		if(!isSetClerk) {
			callMenuName = "ClerkMenuPanel";
			stockTime.Text = LanguageLibrary.GetText("SmEmploy");
			itemName.Text = LanguageLibrary.GetText("SmEmptyClerk");
            itemName.transform.localPosition = new Vector3(-0.25f, 0.1f, -0.1f);
            itemName.SetCharacterSize(0.075f);
			if(!isCrazyMenu) {
				if(hireLabel != null) {
					hireLabel.Text = LanguageLibrary.GetText("SmEmploy");
				}
			}
			goodsGroup.button.methodToInvoke = "CallMenu";
		} else {
			goodsGroup.button.methodToInvoke = "QuickCheck";
		}
	}
	
	/// <summary>
	/// Does nothing until StartMenu completes. It only polls; status changes are detected by
	/// comparing with cfd.ItemStatus each frame.
	/// </summary>
	void Update()
	{
        if (isInit)
        {
            string str = string.Empty;
            if (state == FloorData.FLOORITEM_DELIVERING)
            {
                System.TimeSpan sp = mFloorCtrl.GetDeliverlyRemainSpan();
                int hours = (int)sp.TotalHours;
                int minutes = sp.Minutes;
                // Seconds are rounded up by one, with carries. For example, 1h 59m 59.4s gives 60
                // seconds, which carries to 60 minutes and then to 02:00:00.
                int secounds = sp.Seconds + 1;
                if (secounds == 60)
                {
                    minutes++;
                    secounds = 0;
                }
                if (minutes == 60)
                {
                    hours++;
                    minutes = 0;
                }
                // Hours come from TotalHours, so spans of a day or more still show as one hour
                // count.
                str = string.Format("{0:D2}:", hours);
                str += string.Format("{0:D2}:", minutes);
                str += string.Format("{0:D2}", secounds);

                stockTime.Text = str;

                needQuickJewel = mFloorCtrl.CalcQuickDeliveryJewel();
                itemValue.Text = needQuickJewel.ToString();
            }
            else if (state == FloorData.FLOORITEM_ONSALE)
            {
                if (stockMax > 0)
                {
                    int sales = cfd.Sales[mIndex];
                    if (itemStock != null)
                    {
                        itemStock.Text = sales.ToString();	// 注意 maxじゃなくて残り数を表示していた
                    }
                    needQuickJewel = cfd.CalcQuickSaleJewel(mIndex);
                    itemValue.Text = needQuickJewel.ToString();
                }
            }

            if (cfd != null)
            {
                // A status change made elsewhere rebuilds the whole layout.
                if (state != cfd.ItemStatus[mIndex])
                {
                    Setting(cfd.ItemStatus[mIndex]);
                }
            }
        }
	}

	/// <summary>
	/// On success it stops Update, closes the menu and returns true. On failure it changes nothing.
	/// </summary>
	bool Quick()
	{
        if (FloorManager.Instance.QuickItem(floor, mIndex))
        {
            isInit = false;
            UIController.Instance.EndMenu();
            return true;
        }
        
        return false;
	}

	/// <summary>
	/// Hides the current popup, then acts on its number. A failed quick purchase opens the
	/// jewel-error popup, whose next button in turn opens JewelMenuPanel.
	/// </summary>
	public void TapPopUpNextButton()
	{
		popup.Hide(true);
        switch (popup.No)
        {
            case (int)EPopUp.eQuickJewel:
                if (!Quick())
                {
                    popup = UIController.InsufficientJewel((int)EPopUp.eJewelError, this);
                }
                break;
            case (int)EPopUp.eCoinError:
                // The coin-error popup leads to the trade menu.
                UIController.Instance.CallMenu("TradeMenuPanel", 0, false, false);
                break;
            case (int)EPopUp.eJewelError:
                UIController.Instance.CallMenu("JewelMenuPanel", 0, false, false);
                break;
            default:
                break;
        }
	}
	/// <summary>
	/// The back and close buttons only hide the popup without acting on its number.
	/// </summary>
	public void TapPopUpBackButton()
	{
		popup.Hide(true);
	}

    public void TapPopUpCloseButton()
    {
		popup.Hide(true);
    }
}
