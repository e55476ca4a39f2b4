/*
 * Controls the monster room menu. Init chooses between two modes: a buy mode that lists egg rows
 * when the floor has no monster, and a status mode with name field and action buttons when the
 * monster has hatched. While an egg is on the floor, neither mode is set up. Buttons reach private
 * methods through name strings, and each confirmation popup carries an EPopUp number that
 * TapPopUpNextButton switches on. A purchase runs row tap → BuyButton (funds check) →
 * MonsterManager.CreateEgg, which is given the name "MonsterBuy" → MonsterBuy (currency
 * deduction). mMonsterEggData holds the pending egg between BuyButton and MonsterBuy. Close
 * restores the monster's display and returns to feeding mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMonsterMenuController : UISubController
{
	/// <summary>
	/// These values become popup.No when a popup opens, and TapPopUpNextButton matches on them.
	/// </summary>
	enum EPopUp
	{
		eNone = 0,
		eCoinError,
		eJewelError,
		eEvict,
		eRaid,
		eDegeneration,
		eNotAbleToDegenate,
		eFreeDegeneration,
	}
	
	public UICustomScrollList uiScrollList;
	public UITextField textField;
	private Transform myTransform;
	private tk2dSprite mTitleIcon;
	private tk2dSprite mStraw;
	private SpriteText mTitleLabel;
	public UISpriteGroupButton[] groups;
	public SpriteText skillLabel;
	public UIButton attributeHelpButton;
	public UISpriteGroupButton supportSkillButton;
	public GameObject[] skillFrame = new GameObject[UIRaidDetailMenu.SKILL_BUTTON_NUM_MAX];
	/// <summary>
	/// Kept across Init calls; an icon is rebuilt only when its slot's icon name changes.
	/// </summary>
	private UISkillIcon[] skillIcon = new UISkillIcon[UIRaidDetailMenu.SKILL_BUTTON_NUM_MAX];
	public SpriteText[] skillConsumeNum = new SpriteText[UIRaidDetailMenu.SKILL_BUTTON_NUM_MAX];
	public SpriteText supportSkillLabel;
	public GameObject buyMenuMask;
	
	private UIBuyMonsterMenu mBuyMenu;
	
	private UIMonsterStatus			mStatus;
	
	private MonsterController mMonsterCtrl;
	private int mFloorId = -1;
	
	private Camera viewCamera;
	private int mSelectIndex = 0;
	private UIMissionItem mSelectItem;
	private MonsterEggData mMonsterEggData;
	private MonsterRoomController mRoomCtrl;
	
	/// <summary>
	/// Jewel price of a paid degeneration. DegenerationButton sets it to 300, and
	/// TapPopUpNextButton zeroes it after a successful charge.
	/// </summary>
	private int mNeedJewel;
	private UIPopUpMenu mPopup;

	protected override void Awake()
	{
		myTransform = transform;
		
		base.Awake();
		
		if(mTitleIcon == null) {
			mTitleIcon = myTransform.Find("Base/Title/TitleIcon").GetComponent<tk2dSprite>();
		}
		if(mStraw == null) {
			mStraw = myTransform.Find("Base/Title/TitleIcon/Straw").GetComponent<tk2dSprite>();
		}
		if(mTitleLabel == null) {
			mTitleLabel = myTransform.Find("Base/Title/TitleLabel").GetComponent<SpriteText>();
		}
		if(mStatus == null) {
			mStatus = myTransform.Find("Base/Status").GetComponent<UIMonsterStatus>();
		}
		
		if(textField != null) {
			textField.scriptWithMethodToInvoke = this;
			// The text field calls UpdateName, which copies the typed name into the monster; the
			// length limit comes from MonsterStatus.
			textField.methodToInvoke = "UpdateName";
			textField.maxLength = MonsterStatus.NameMaxLength;
		}
	}
	
	public override void Init()
	{
		mFloorId = UIController.Instance.CurrentID;
		// If the room controller is missing, this only logs; Close later uses mRoomCtrl.transform
		// whenever a monster exists.
		mRoomCtrl = FloorManager.GetFloorController(mFloorId) as MonsterRoomController;
		if(mRoomCtrl == null) {
			ZDLogger.DebugLog("Missing Floor: "+mFloorId, ZDLogger.ELog.eNormal);
		}
			
		mMonsterCtrl = MonsterManager.GetMonster(mFloorId);
		
		// A monster that is still an egg gets neither setup, but the skill section below is still
		// filled in for it.
		if(mMonsterCtrl != null) {
			if(!mMonsterCtrl.IsEgg) {
				SetupStatus();
			}

		} else {
			SetupBuy();
		}

		if(textField != null) {
			textField.customKeyboard = false;
		}

		if(mMonsterCtrl != null) {
			for(int i = 0; i < Constants.Raid.SkillSlotNumMax; i++) {
				MonsterSkill skill = mMonsterCtrl.Skill(i);
				if(skill != null) {
					if(skillIcon[i] != null) {
						if(skillIcon[i].Name != skill.icon) {
							Destroy(skillIcon[i].gameObject);
							skillIcon[i] = RaidManager.CreateSkillIcon(skill.icon);
						}
					} else {
						skillIcon[i] = RaidManager.CreateSkillIcon(skill.icon);
					}
					skillIcon[i].Hide(false);
					skillIcon[i].transform.parent = skillFrame[i].transform;
					skillIcon[i].transform.localPosition = Vector3.zero;
					skillIcon[i].transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

					skillConsumeNum[i].Text = skill.cost.ToString();
				} else {
					// Unity's overloaded null check treats a destroyed icon as null on later
					// passes, so a new icon is created if the slot gains a skill.
					if(skillIcon[i] != null) {
						Destroy(skillIcon[i].gameObject);
					}
				}
			}
			if(skillLabel != null) { skillLabel.Text = LanguageLibrary.GetText("SkillTitle"); }
			if(skillLabel != null) { skillLabel.Hide(false); }
			if(supportSkillLabel != null) { supportSkillLabel.Text = LanguageLibrary.GetText("RaidHelpSupportTitle"); }
		} else {
			for(int i = 0; i < skillConsumeNum.Length; i++) {
				skillConsumeNum[i].Hide(true);
			}
			if(skillLabel != null) { skillLabel.Hide(true); }
		}

		// Only SetupBuy assigns viewCamera, so the scroll camera is re-enabled only after buy mode
		// has run.
		if(viewCamera != null) { viewCamera.enabled = true; }
	}

	protected override void CheckTutorial()
	{
		TutorialManager.Finish("t_BreedingStart");
		if (!TutorialManager.IsFinish("t_BreedingBuyEgg") && !TutorialManager.Instance.IsCurrentHelp("t_BreedingBuyEgg")) {
			// mBuyMenu is assigned only in the tutorial-locked branch of SetupBuy.
			TutorialManager.Instance.StartTutorial("t_BreedingBuyEgg", mBuyMenu.gameObject, false, null);
		}
	}
	
	public override void Close()
	{
		if(viewCamera != null) { viewCamera.enabled = false; }
		if(mStatus != null) { mStatus.Hide(true); }
		
		if(skillIcon != null) {
			foreach(UISkillIcon icon in skillIcon) {
				if(icon == null) { continue; }
				icon.Hide(true);
			}
		}
		
		if(mMonsterCtrl != null) {
			mMonsterCtrl.UndoDisplay();
			// Hands control back to feeding mode, focused on this floor's room and monster.
			UIController.Instance.FeedingMode(mFloorId, mRoomCtrl.transform, mMonsterCtrl);
		}
	}
	
	public override void End()
	{
		Close();
	}

	private void SetupBuy()
	{
		if(uiScrollList == null) { return; }
		uiScrollList.gameObject.SetActiveRecursively(true);
		BuyMenuMaskActive(true);
		viewCamera = UIController.Instance.UIScrollViewCamera;
		if(viewCamera != null) {
			viewCamera.orthographicSize = 0.62f;
			// The viewport spans the full width and screen heights 0.17 to 0.79, which is where
			// the egg list renders.
			viewCamera.rect = new Rect(0.0f, 0.17f, 1.0f, 0.62f);
			uiScrollList.renderCamera = viewCamera;
		}
		
		int count = MonsterEggLibrary.EggCount;
		int dbCount = 0;
		
		if (!TutorialManager.IsLockBreeding()) {
			// Library IDs are strings starting at "1"; egg "0" is shown only in the
			// tutorial-locked branch. dbCount counts rows actually shown, reusing existing rows
			// and creating pooled ones past the end. Example: with EggCount 4, if ID 2 is a closed
			// event egg, IDs 1 and 3 fill rows 0 and 1 and dbCount ends at 2.
			for(int i = 1; i < count; i++) {
				
				MonsterEggData data = MonsterEggLibrary.GetData(i.ToString());
				
				if(data == null) { continue; }
				// イベント開放データではない場合はスキップ
				if(!IsEventOpen(data)) { continue; }

				GameObject listItem = uiScrollList.GetObject(dbCount);
				if(listItem == null) {
					listItem = ObjectPoolManager.CreatePooled(poolPrefab) as GameObject;
					uiScrollList.CustomAddItem(listItem);
				}
				
				UIBuyMonsterMenu eggItem = listItem.GetComponent<UIBuyMonsterMenu>();
				if (eggItem != null) { 
					eggItem.InitSetting(dbCount, data, this);
				}
				
				if(markObject == null) {
					markObject = listItem;
				}
				
				dbCount++;
			}
		} else {
			MonsterEggData data = MonsterEggLibrary.GetData("0");
			if(data == null) { return; }

			GameObject listItem = uiScrollList.GetObject(dbCount);
			if(listItem == null) {
				listItem = ObjectPoolManager.CreatePooled(poolPrefab) as GameObject;
				uiScrollList.CustomAddItem(listItem);
			}
			
			mBuyMenu = listItem.GetComponent<UIBuyMonsterMenu>();
			if (mBuyMenu != null) { 
				mBuyMenu.InitSetting(dbCount, data, this);
			}
			
			if(markObject == null) {
				markObject = listItem;
			}
			
			dbCount++;
		}
		// Trims rows left over from a longer earlier list by removing at index dbCount until the
		// counts match. Example: 5 rows and dbCount 3 removes index 3 twice.
		if(uiScrollList.Count > dbCount) {
			int last = dbCount;
			while(dbCount < uiScrollList.Count) {
				uiScrollList.RemoveItem(last, true);
			}
		}
		
		// mSelectIndex is never changed from 0 in this class, so the list scrolls to the first
		// row.
		uiScrollList.ScrollToItem(mSelectIndex, 0.0f);

		if(mStatus != null) { mStatus.Hide(true); }
		if(mTitleLabel != null) { mTitleLabel.Text = LanguageLibrary.GetText("MonsterBuyTitle"); }
		if(mTitleIcon != null) { 
			Vector3 position = mTitleIcon.transform.localPosition;
			// Buy mode lowers the title icon by 0.05; SetupStatus puts it back at 0.
			position.y = - 0.05f;
			mTitleIcon.transform.localPosition = position;
			mTitleIcon.spriteId = mTitleIcon.GetSpriteIdByName("brEgg");
			mTitleIcon.Hide(false);
		}
		if(mStraw != null) { mStraw.Hide(false); }
		foreach(UISpriteGroupButton group in groups) {
			if(group != null) { group.Hide(true); }
		}
		if(textField != null) { textField.Hide(true); }
	}
	
	private void SetupStatus()
	{
		if(uiScrollList != null) { uiScrollList.gameObject.SetActiveRecursively(false); }
		BuyMenuMaskActive(false);
		if(mTitleLabel != null) { mTitleLabel.Text = LanguageLibrary.GetText("MonsterMenuTitle"); }
		if(mStatus != null) { mStatus.Hide(false); mStatus.Setup(mMonsterCtrl, 100); }
		if(textField != null) { 
			textField.Text = mMonsterCtrl.MonsterName;
			textField.Hide(false);
		}
		if(mTitleIcon != null) { 
			Vector3 position = mTitleIcon.transform.localPosition;
			position.y = 0.0f;
			mTitleIcon.transform.localPosition = position;
			mTitleIcon.spriteId = mTitleIcon.GetSpriteIdByName("brManagement");
			mTitleIcon.Hide(false);
		}
		if(mStraw != null) { mStraw.Hide(true); }
		foreach(UISpriteGroupButton group in groups) {
			if(group != null) {
				group.button.scriptWithMethodToInvoke = this;
				// Each group's GameObject name is used as the handler name, so objects must be
				// named after methods such as EvictButton, RaidButton, StoneInventButton,
				// PictureBookButton or DegenerationButton.
				group.button.methodToInvoke = group.gameObject.name;
				if(group.gameObject.name.IndexOf("DegenerationButton") >= 0) {
				group.button.controlIsEnabled = IsDegeneration();
				}
				else {
					group.button.controlIsEnabled = true;
				}
						group.Hide(false);
			}
		}
		attributeHelpButton.scriptWithMethodToInvoke = this;
		attributeHelpButton.methodToInvoke = "AttributeHelpButton";
		  
		supportSkillButton.button.scriptWithMethodToInvoke = this;
		supportSkillButton.button.methodToInvoke = "SupportSkillButton";
	}
	
	private bool IsDegeneration()
	{
		// Returns false only when base data exists and the monster ID matches either of the two
		// pet IDs; in every other case degeneration stays enabled.
		if(mMonsterCtrl != null && mMonsterCtrl.mBaseData != null) {
			//退化不可能モンスター:QuararixID
			if(mMonsterCtrl.MonsterId == QuararixManager.Instance.petId1
			|| mMonsterCtrl.MonsterId == QuararixManager.Instance.petId2 ) { return false; }
		}
		return true;
	}
	
	private void Evict()
	{
		if(mMonsterCtrl != null) { mMonsterCtrl.Evict(); }
		EndMenu(-1);
	}
	
	private void Degeneration()
	{
		if(mMonsterCtrl != null) { mMonsterCtrl.Degeneration(); }
		EndMenu(-1);
	}
	
	private void BuyButton(MonsterEggData data)
	{
		// Only checks funds; no currency is deducted here. For eAny, type is rewritten to the
		// currency actually used so that a shortfall opens the matching popup. eFree always
		// passes, and an unknown type fails with no popup.
		if (MonsterManager.Instance.IsLoading) { return; }
		
		ApplicationData appData = ApplicationDataManager.AppData;
		bool isEnough = false;
		int type = data.CostType;
		if(type == (int)MonsterEggData.EPriceType.eCoin) {
			isEnough = appData.IsSubCoin(data.Cost);
		}
		else if(type == (int)MonsterEggData.EPriceType.eJewel) {
			isEnough = appData.IsSubJewel(data.Cost);
		}
		else if(type == (int)MonsterEggData.EPriceType.eAny) {
			if(IsBuyEgg(data.ID)){
				type = (int)MonsterEggData.EPriceType.eCoin;
				isEnough = appData.IsSubCoin(data.Cost2);
			} else {
				type = (int)MonsterEggData.EPriceType.eJewel;
				isEnough = appData.IsSubJewel(data.Cost);
			}
		} 
		else if(type == (int)MonsterEggData.EPriceType.eFree) {
			isEnough = true;
		}

		if(isEnough) {
			mMonsterEggData = data;
			// Passes the name of the MonsterBuy handler below, which performs the deduction.
			StartCoroutine(MonsterManager.Instance.CreateEgg(mFloorId, data, this.gameObject, "MonsterBuy"));
			BuyMenuMaskActive(false);
		}
		else if(type == (int)MonsterEggData.EPriceType.eCoin) {
			popup = UIController.InsufficientCoin((int)EPopUp.eCoinError, this);
		}
		else if(type == (int)MonsterEggData.EPriceType.eJewel) {
			popup = UIController.InsufficientJewel((int)EPopUp.eJewelError, this);
		}
	}
	
	public void MonsterBuy(GameObject obj)
	{
		// Charges the same way BuyButton checked. The first purchase of an eAny egg charges
		// jewels, with a payment reason based on its function type, and records the ID, so later
		// buys and row prices use coin Cost2. If obj is null nothing is charged, but the pending
		// egg is still cleared.
		if(mMonsterEggData == null) { return; }
		
		if(obj != null) {
			ApplicationData appData = ApplicationDataManager.AppData;
			if(mMonsterEggData.CostType == (int)MonsterEggData.EPriceType.eCoin) {
				appData.AddCoin(-mMonsterEggData.Cost, false, true);
			}
			else if(mMonsterEggData.CostType == (int)MonsterEggData.EPriceType.eJewel) {
				appData.AddJewel(-mMonsterEggData.Cost, (int)PaymentHistory.EReason.eMakeEgg, true, true);
			}
			else if(mMonsterEggData.CostType == (int)MonsterEggData.EPriceType.eAny) {
				if(IsBuyEgg(mMonsterEggData.ID)){
					appData.AddCoin(-mMonsterEggData.Cost2, false, true);
				} else {
					if(mMonsterEggData.FunctionType == (int)MonsterEggData.EFunctionType.eQuararixeg) {
						appData.AddJewel(-mMonsterEggData.Cost, (int)PaymentHistory.EReason.eMakeEggQuararixEgg, true, true);
					}
					else {
						appData.AddJewel(-mMonsterEggData.Cost, (int)PaymentHistory.EReason.eMakeEgg, true, true);
					}
					SetBuyEgg(mMonsterEggData.ID);
				}
			}

			
			if(InputManipulation.Instance != null) { InputManipulation.Instance.TargetFocus(obj.transform); }
			
			if (!TutorialManager.IsFinish("t_BreedingBuyEgg")) {
				TutorialManager.Finish("t_BreedingBuyEgg");
			}			
			
			EndMenu(-1);
		}
		mMonsterEggData = null;
	}
	
	private void EvictButton()
	{
		popup = UIController.Instance.CallPopUp("EvictMonster", this, true, (int)EPopUp.eEvict);
	}
	
	private void RaidButton()
	{
		popup = UIController.Instance.CallPopUp("LockRaid", this, false, (int)EPopUp.eRaid);
	}

	private void StoneInventButton()
	{
		UIController.Instance.CallMenu("StoneInventoryPanel", 0);
	}

	private void PictureBookButton()
	{
		UIController.Instance.CallMenu("PictureBookMonsterPanel", mMonsterCtrl.MonsterId);
	}

	private void DegenerationButton()
	{
		// Rank 1 monsters cannot degenerate, so only an information popup opens.
		if (mMonsterCtrl.mBaseData.rank == 1) {
			string text = LanguageLibrary.GetText("NotAbleToDegenerateMsg");
			UIController.Instance.CallPopUp(string.Empty, text, null, this, false, (int)EPopUp.eNotAbleToDegenate, true, false);
		}
		else {
			// The database keeps a per-floor free-degeneration flag, which is cleared after the
			// free degeneration is confirmed.
			bool isFree = CrazyTowerDatabaseHelper.Instance.IsFreeDegenerate(mFloorId);
			if(isFree) {
				string msg = LanguageLibrary.GetText("FreeDegenerationMsg");
				UIController.Instance.CallPopUp(string.Empty, msg, null, this, true, (int)EPopUp.eFreeDegeneration, true, false);
			} else {
				mNeedJewel = 300;
				PopUpData data = PopUpLibrary.GetData("Degeneration");
				if(data != null) {
					string title = LanguageLibrary.GetText(data.Title);
					string text = string.Format(LanguageLibrary.GetText(data.Text), mNeedJewel);
					UIController.Instance.CallPopUp(title, text, data.Icon, this, true, (int)EPopUp.eDegeneration, true, false);
				}
			}
		}
	}

	private void UpdateName()
	{
		mMonsterCtrl.MonsterName = textField.Text;
	}
	
	protected override void TapPopUpNextButton()
	{
		popup.Hide();
		// popup is set by the handlers that open confirmation popups, and its No field identifies
		// which one was confirmed.
		switch(popup.No) {
		case (int)EPopUp.eEvict:
			Evict();
			break;
		case (int)EPopUp.eCoinError:
			UIController.Instance.CallMenu("TradeMenuPanel",0);
			break;
		case (int)EPopUp.eJewelError:
			UIController.Instance.CallMenu("JewelMenuPanel",0);
			break;
		case (int)EPopUp.eDegeneration:
			if(mNeedJewel > 0) {
				ApplicationData appData = ApplicationDataManager.AppData;
				// Funds are checked again at confirmation time. The payment reason depends on the
				// floor ID: 8 maps to eDegenerationFloor2, 7 to eDegenerationFloor3, and any other
				// floor to eDegeneration.
				if (appData.IsSubJewel(mNeedJewel)) {
					int reason = (int)PaymentHistory.EReason.eDegeneration;
					switch(mFloorId) {
					case 8:
						reason = (int)PaymentHistory.EReason.eDegenerationFloor2;
						break;
					case 7:
						reason = (int)PaymentHistory.EReason.eDegenerationFloor3;
						break;
					}
					appData.AddJewel(-mNeedJewel, reason, true, true);
					
					Degeneration();
					// Cleared so that a second confirmation cannot charge again.
					mNeedJewel = 0;
				} else {
					UIController.InsufficientJewel((int)EPopUp.eJewelError, this);
				}
			}
			break;
		case (int)EPopUp.eNotAbleToDegenate:
			break;
		case (int)EPopUp.eFreeDegeneration:
			Degeneration();
			CrazyTowerDatabaseHelper.Instance.UnfreeDegeneration(mFloorId);
			break;
		default:
			break;
		}
	}
	
	protected override void TapPopUpBackButton()
	{
		popup.Hide();
	}
	
	protected override void TapPopUpCloseButton()
	{
		TapPopUpBackButton();
	}
	
	private void SkillFrame1()
	{
		SkillButton(0);
	}
	
	private void SkillFrame2()
	{
		SkillButton(1);
	}
	
	private void SkillFrame3()
	{
		SkillButton(2);
	}
	
	/// <summary>
	/// Shows the skill's name and comment; does nothing if the slot is empty or the "SkillDetail"
	/// popup data is missing.
	/// </summary>
	private void SkillButton(int index)
	{
		PopUpData data = PopUpLibrary.GetData("SkillDetail");
		MonsterSkill skill = mMonsterCtrl.Skill(index);
		if(data != null && skill != null) {
			string title = LanguageLibrary.GetText(data.Title);
			string text = string.Format(LanguageLibrary.GetText(data.Text), skill.Name, skill.Comment);
			mPopup = UIController.Instance.CallPopUp(title, text, data.Icon, this, false);
		}
	}
	
	private void AttributeHelpButton()
	{
		UIController.Instance.CallPopUp("RaidHelpAttribute", this, false);
	}

	private void SupportSkillButton()
	{
		UIController.Instance.CallPopUp("RaidHelpSupport", this, false);
	}
	
	private void BuyMenuMaskActive(bool active)
	{
		if(buyMenuMask == null) { return; }
		// Uses the legacy GameObject.active property.
		buyMenuMask.active = active;
	}

	private bool IsEventOpen(MonsterEggData data)
	{
		// Non-event eggs are always listed. Event eggs are listed while the event window is open,
		// or afterwards if the egg was already bought once.
		if(data == null) {return false;}
		// Quararix以外はTRUE
		if(data.FunctionType != (int)MonsterEggData.EFunctionType.eQuararixeg) {return true;}
		// イベント開放情報の期間内か確認
		if(QuararixManager.Instance.IsCoworkOpen()) {return true;}
		// Quararixが期限切れで削除されているが、
		// ｺｽﾄが変わった後でも買えるようにTRUEを返す
		return IsBuyEgg(data.ID);
	}
	void SetBuyEgg(int id)
	{
		// IDs are stored as strings and matched with ToString() in IsBuyEgg, the same check
		// UIBuyMonsterMenu uses, so row prices and charges agree.
		CrazyTowerDatabaseHelper.Instance.InsertEggId(id.ToString());
	}
	
	bool IsBuyEgg(int id)
	{
		List<string> dataIdList = CrazyTowerDatabaseHelper.Instance.SelectEggIds();
		foreach (string dataId in dataIdList) { if(id.ToString() == dataId){ return true; } }
		return false;
	}
}
