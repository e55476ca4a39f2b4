/*
 * Builds the screen shown after a raid floor is cleared: either a tower-complete message with one
 * OK button, or the next floor's number and ability icon with Yes and No buttons, plus the
 * monster's experience bars and the per-type count of mushroom rewards earned. Yes and No each
 * open a confirmation popup and record which one did in isYes, so the shared TapPopUpNextButton
 * callback can go on to the next floor or quit. OK ends the menu and reports the tower clear
 * directly. Init places the monster on the menu and End recalls it.
 */
using UnityEngine;

public class UIRaidFloorClearMenu : UISubController {
	public SpriteText nextFloor;
	public SpriteText floorMax;
	public tk2dSprite nextType;
	public GameObject weakMarkIcon;
	public GameObject nextFloorRoot;
	public SpriteText towerClearCongratulation;
	public SpriteText towerClearAdvice;
	public GameObject towerClearRoot;

	public SpriteText expGetLabel;
	public SpriteText nextLevelLabel;
	public SpriteText expValue;
	public SpriteText expLabel;
	public SpriteText expFullLabel;
	public GameObject expBar;
	public GameObject expBar2;
	public GameObject monsterOffset;
	public SpriteText rewardLabel;
	public SpriteText ifReturn;
	public SpriteText getTheseItems;
	public tk2dSprite[] mushrooms;
	public SpriteText[] mushroomResults;
	public UISpriteGroupButton yesButton;
	public UISpriteGroupButton noButton;
	public UISpriteGroupButton okButton;
	private UIPopUpMenu confirmPopup;
	private bool isYes;

	protected override void Awake() {
		base.Awake();
	}
	
	/// <summary>
	/// Buttons call their handlers by the method name strings set here, so renaming OnOk, OnYes or
	/// OnNo breaks the wiring.
	/// </summary>
	public override void Init () {
		RaidManager manager = RaidManager.Instance;
		bool isTowerClear = manager.HasTowerCleared();
		
		if(isTowerClear) {
			yesButton.Hide(true);
			noButton.Hide(true);
			okButton.Hide(false);
			okButton.button.scriptWithMethodToInvoke = this;
			okButton.button.methodToInvoke = "OnOk";
		} else {
			yesButton.Hide(false);
			noButton.Hide(false);
			okButton.Hide(true);
			yesButton.button.scriptWithMethodToInvoke = this;
			yesButton.button.methodToInvoke = "OnYes";
			yesButton.button.Text = LanguageLibrary.GetText("NextFloorButton");
			noButton.button.scriptWithMethodToInvoke = this;
			noButton.button.methodToInvoke = "OnNo";
			noButton.button.Text = LanguageLibrary.GetText("GoHomeButton");
		}
		
		// Traced: CurrentFloor 2 gives next 3 and the label shows 4; the ability icon is filled
		// only while next is below FloorMax, otherwise it and the weak mark are switched off.
		int current = manager.CurrentFloor;
		int next    = current + 1;
		int max     = manager.FloorMax;
		RaidResultSeed result = RaidManager.totalResultSeed;
		int earnedExp = manager.GetEarnedExp();

		if(isTowerClear) {
			nextFloorRoot.SetActiveRecursively(false);
			towerClearRoot.SetActiveRecursively(true);
			towerClearCongratulation.Text = LanguageLibrary.GetText("TowerClearCongratulation");
			towerClearAdvice.Text = LanguageLibrary.GetText("TowerClearAdvice");
		} else {
			nextFloorRoot.SetActiveRecursively(true);
			towerClearRoot.SetActiveRecursively(false);
			nextFloor.Text = (next + 1).ToString();
			floorMax.Text = "/" + max + LanguageLibrary.GetText("FloorUnit");
			if(next < max) {
				Constants.EAbilityType[] floorTypes = manager.GetFloorTypes(next, 1);
				nextType.spriteId = nextType.GetSpriteIdByName(ShopData.GetAbilityImageName(floorTypes[0]));
				weakMarkIcon.active = manager.GetMonsterWork().IsPrimaryAbiliy(floorTypes[0]);
			} else {
				nextType.gameObject.active = false;
				weakMarkIcon.active = false;
			}
		}

		//経験値
		int		nextLevelExp = result.monsterNextLevelExp;
		int 	nextLevelMax = result.monsterNextLevelExpMax;
		// nextLevelExp is what remains to the next level, so nowLvExp is what is already held.
		// Example: max 100 and remaining 30 give nowLvExp 70; earning 20 reaches 90, not full, and
		// expValue shows 10; earning 40 reaches 110, so isFull is set. A max of 0 marks the level
		// cap.
		int     nowLvExp     = nextLevelMax - nextLevelExp;
		bool 	isFull       = nextLevelMax <= nowLvExp + earnedExp;
		bool	isMax        = nextLevelMax == 0;

		// isMax is tested first, so at the cap the level-max texts win over the full texts.
		if(isMax) {
			expFullLabel.Hide(false);
			expGetLabel.Text   = LanguageLibrary.GetText("LevelMaxTitle");
			expFullLabel.Text  = LanguageLibrary.GetText("LevelMaxLabel");
			nextLevelLabel.Hide(true);
			expValue.Hide(true);
			expLabel.Hide(true);
		} else if(isFull) {
			expFullLabel.Hide(false);
			expGetLabel.Text   = LanguageLibrary.GetText("ExpFullTitle");
			expFullLabel.Text  = LanguageLibrary.GetText("ExpFullLabel");
			nextLevelLabel.Hide(true);
			expValue.Hide(true);
			expLabel.Hide(true);
		} else {
			nextLevelLabel.Hide(false);
			expValue.Hide(false);
			expLabel.Hide(false);
			expGetLabel.Text   = LanguageLibrary.GetText("ExpGetLabel");
			nextLevelLabel.Text= LanguageLibrary.GetText("NextLevelLabel");
			expValue.Text      = Mathf.Max(nextLevelExp - earnedExp, 0).ToString();
			expFullLabel.Hide(true);
		}
		Vector3 expBarScale = expBar.transform.localScale;
		// At the cap only the first bar is set, to full width, which also keeps a nextLevelMax of
		// 0 out of the divisions below. With the numbers above, expBar is 0.7 wide and expBar2
		// 0.9, and expBar2 is clamped to 1 once the earned total passes the level.
		if(isMax) {
			expBarScale.x = 1.0f;
		} else {
			expBarScale.x = (float)(nowLvExp) / (float)(nextLevelMax);
			Vector3 expBar2Scale = expBar2.transform.localScale;
			expBar2Scale.x = Mathf.Min((float)(nowLvExp + earnedExp) / (float)(nextLevelMax), 1.0f);
			expBar2.transform.localScale = expBar2Scale;
		}

		expBar.transform.localScale = expBarScale;
		manager.SetMonsterOnMenu(monsterOffset.transform);
		if(isTowerClear) {
			rewardLabel.Hide(true);
			ifReturn.Hide(true);
			if(0 < result.earnedMushroomRewards.Count) {
				getTheseItems.Hide(false);
				getTheseItems.Text = LanguageLibrary.GetText("GetTheseItems");
			} else {
				getTheseItems.Hide(true);
			}
		} else {
			rewardLabel.Hide(false);
			if(0 < result.earnedMushroomRewards.Count) {
				ifReturn.Hide(false);
				ifReturn.Text = LanguageLibrary.GetText("ifReturnLabel");
			} else {
				ifReturn.Hide(true);
			}
			getTheseItems.Hide(true);
			rewardLabel.Text = LanguageLibrary.GetText("EarnedRewardLabel");
		}

		//きのこ
		for(int i = 0; i < (int)Constants.EAbilityType.eMax; i++) {
			mushrooms[i].spriteId = mushrooms[i].GetSpriteIdByName(RaidManager.GetKinokoName((Constants.EAbilityType)i, manager.GetGrade()));
		}
		int[] resultNumber = new int[(int)Constants.EAbilityType.eMax];
		// Each reward entry adds one to its type's slot, so two rewards of one type and one of
		// another show 2, 1 and 0 for the rest.
		foreach(Constants.EAbilityType type in result.earnedMushroomRewards) {
			resultNumber[(int)type]++;
		}

		for(int i = 0; i < (int)Constants.EAbilityType.eMax; i++) {
			mushroomResults[i].Text = resultNumber[i].ToString();
		}
	}
	
	void Update() {
	}

	/// <summary>
	/// Hides the skill panel whenever this menu becomes active.
	/// </summary>
	void OnEnable() {
		UIController.Instance.HideSkillPanel(true);
	}
	
	void OnDisable() {
	}

	/// <summary>
	/// isYes tells TapPopUpNextButton which button opened the shared confirmation popup.
	/// </summary>
	private void OnYes() {
		isYes = true;
		confirmPopup = UIController.Instance.CallPopUp("RaidNextFloor", this, true);
	}

	private void OnNo() {
		isYes = false;
		PopUpData data = PopUpLibrary.GetData("RaidGoHome");
		if(data != null) {
			string s_title   = LanguageLibrary.GetText(data.Title);
			// The popup text is formatted with NextFloor + 1 as its only argument; without popup
			// data the plain RaidGoHome popup is used.
			string s_content = string.Format(LanguageLibrary.GetText(data.Text), RaidManager.Instance.NextFloor + 1);
			confirmPopup = UIController.Instance.CallPopUp(s_title, s_content, data.Icon, this, true);
		} else {
			confirmPopup = UIController.Instance.CallPopUp("RaidGoHome", this, true);
		}
	}

	private void OnOk() {
		EndMenu(-1);
		RaidManager.Instance.OnTowerClear();
		InputManipulation.LockScroll();
	}

	/// <summary>
	/// Both outcomes end this menu first; going on to the next floor also locks scrolling, quitting
	/// does not.
	/// </summary>
	protected override void TapPopUpNextButton() {
		confirmPopup.Hide(true);
		confirmPopup = null;
		if(isYes) {
			EndMenu(-1);
			RaidManager.Instance.OnSelectedNextFloor();
			InputManipulation.LockScroll();
		} else {
			EndMenu(-1);
			RaidManager.Instance.OnSelectedQuit();
		}
	}

	/// <summary>
	/// Back and close only dismiss the popup and leave this menu open for another choice.
	/// </summary>
	protected override void TapPopUpBackButton() {
		confirmPopup.Hide(true);
		confirmPopup = null;
	}

	protected override void TapPopUpCloseButton() {
		TapPopUpBackButton();
	}

	/// <summary>
	/// Closing the menu counts as choosing to quit.
	/// </summary>
	public override void Close() {
		RaidManager.Instance.OnSelectedQuit();
	}

	/// <summary>
	/// Recalls the monster placed by SetMonsterOnMenu in Init, but only while a RaidManager
	/// instance exists.
	/// </summary>
	public override void End() {
		if(RaidManager.IsInstantiated) {
			RaidManager.Instance.RecallMonsterFromMenu();
		}
	}
}
