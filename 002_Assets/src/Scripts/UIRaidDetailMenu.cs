/*
 * Fills a raid detail menu from RaidManager state when Init runs: tower name, attribute and icon,
 * the next floor out of the maximum, the attribute types of upcoming floors, monster ability
 * values with primary ones enlarged, skill icons with costs, and support skill names. Init also
 * routes every button to a method on this object by name. Go ends the tutorial or calls GoRaid,
 * ends the menu, recalls the monster shown on the menu and starts raid mode. Close only recalls
 * the monster.
 */
using UnityEngine;

public class UIRaidDetailMenu : UISubController {
	public readonly static int SKILL_BUTTON_NUM_MAX = 3;
	public readonly static float STATUS_FONT_SIZE_DEFAULT = 0.1f;
	public readonly static float STATUS_FONT_SIZE_PRIMARY = 0.12f;
	public SpriteText title;
	public SpriteText towerName;
	public SpriteText typeName;
	public RaidTowerIcon towerIcon;
	public SpriteText nextFloor;
	public SpriteText floorMax;
	public SpriteText rank;
	/// <summary>
	/// nextType and monsterStatus are sized by eMax so that index i matches ability type i, as the
	/// cast in the status loop assumes.
	/// </summary>
	public tk2dSprite[] nextType = new tk2dSprite[(int)Constants.EAbilityType.eMax];
	public SpriteText[] monsterStatus = new SpriteText[(int)Constants.EAbilityType.eMax];
	public UISpriteGroupButton[] skillButtons = new UISpriteGroupButton[SKILL_BUTTON_NUM_MAX];
	public GameObject[] frames = new GameObject[SKILL_BUTTON_NUM_MAX];
	/// <summary>
	/// Kept across Init calls, so a slot's icon is reused when its Name still matches the skill's
	/// icon and is destroyed and recreated otherwise.
	/// </summary>
	private UISkillIcon[] icons = new UISkillIcon[SKILL_BUTTON_NUM_MAX];
	public SpriteText[] numbers = new SpriteText[SKILL_BUTTON_NUM_MAX];
	public GameObject monsterOffset;
	public UIButton attributeHelpButton;
	public SpriteText raidNoSupoortSkill;
	public SpriteText[] helpTexts = new SpriteText[2];
	public UISpriteGroupButton supportSkillHelpButton;
	public UISpriteGroupButton goButton;
	private bool isTutorial;

	protected override void Awake() {
		base.Awake();
	}
	
	public override void Init () {
		foreach(UISpriteGroupButton skillButton in skillButtons) {
			if(skillButton != null) {
				skillButton.button.scriptWithMethodToInvoke = this;
				// The invoked method is the button's GameObject name, so the buttons must be named
				// SkillButton1 to SkillButton3; a button named SkillButton2 shows the skill in
				// slot 1.
				skillButton.button.methodToInvoke = skillButton.name;
			}
		}
		if(goButton != null) {
			goButton.button.scriptWithMethodToInvoke = this;
			goButton.button.methodToInvoke = "Go";
		}
		
		if(attributeHelpButton != null) {
			attributeHelpButton.scriptWithMethodToInvoke = this;
			attributeHelpButton.methodToInvoke = "AttributeHelp";
		}

		if(supportSkillHelpButton != null) {
			supportSkillHelpButton.button.scriptWithMethodToInvoke = this;
			supportSkillHelpButton.button.methodToInvoke = "SupportSkillHelp";
		}
		
		RaidManager manager = RaidManager.Instance;
		isTutorial = manager.IsTutorial();

		// 名前
		towerName.Text = manager.GetTowerName();
		// 属性
		Constants.EAbilityType type = manager.GetAttribute();
		towerIcon.SetTower(manager.GetGrade(), type);
		var color = Constants.IndustryColor.GetAbilityColor(type);
		// CurrentFloor is treated as zero-based: with CurrentFloor 4 the label shows 5, and
		// GetFloorTypes starts from index 4.
		int current = manager.CurrentFloor + 1;
		int max = manager.FloorMax;
		typeName.color = color;
		typeName.Text = string.Format("{0}{1}", ShopData.GetAbilityName(type), LanguageLibrary.GetText("TowerUnit"));
		// 次のフロア
		nextFloor.Text = current.ToString();
		floorMax.Text = "/" + max + LanguageLibrary.GetText("FloorUnit");
		Constants.EAbilityType[] floorTypes = manager.GetFloorTypes(current - 1, nextType.Length);
		for(int i = 0; i < nextType.Length; i++) {
			int floorIndex = i;
			// GetFloorTypes may return fewer types than there are sprites, and any sprite without
			// a type is hidden.
			if(floorIndex < floorTypes.Length) {
				nextType[i].Hide(false);
				nextType[i].spriteId = nextType[i].GetSpriteIdByName(ShopData.GetAbilityImageName(floorTypes[floorIndex]));
			} else {
				nextType[i].Hide(true);
			}
		}
		title.Text = LanguageLibrary.GetText("RaidDetailTitle");
		rank.Text = LanguageLibrary.GetText("RaidCaptain");

		MonsterWork work = manager.GetMonsterWork();
		int[] monsterAbilities = work.abilities;
		for(int i = 0; i < monsterStatus.Length; i++) {
			// monsterAbilities must hold at least as many entries as monsterStatus, since both are
			// read with the same index.
			monsterStatus[i].Text = monsterAbilities[i].ToString();
			if(work.IsPrimaryAbiliy((Constants.EAbilityType)i)) {
				monsterStatus[i].SetCharacterSize(STATUS_FONT_SIZE_PRIMARY);
			} else {
				monsterStatus[i].SetCharacterSize(STATUS_FONT_SIZE_DEFAULT);
			}
		}

		// スキル
		for(int skillSlotIndex = 0; skillSlotIndex < Constants.Raid.SkillSlotNumMax; skillSlotIndex++) {
			// icons, frames and numbers are indexed by slot, so each needs at least
			// SkillSlotNumMax entries.
			MonsterSkill skill = manager.GetSkill(skillSlotIndex);
			if(skill != null) {
				var icon = icons[skillSlotIndex];
				if(icon != null) {
					if(icon.Name != skill.icon) {
						Destroy(icons[skillSlotIndex].gameObject);
						icons[skillSlotIndex] = RaidManager.CreateSkillIcon(skill.icon);
					}
				} else {
					icons[skillSlotIndex] = RaidManager.CreateSkillIcon(skill.icon);
				}
				icons[skillSlotIndex].Hide(false);
                // Parenting the icon to the slot frame at the local origin centers it there,
                // scaled to 0.8.
                icons[skillSlotIndex].transform.parent = frames[skillSlotIndex].transform;
                icons[skillSlotIndex].transform.localPosition = Vector3.zero;
				icons[skillSlotIndex].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				numbers[skillSlotIndex].Text = skill.cost.ToString();
			} else if(icons[skillSlotIndex] != null) {
				// An empty slot is cleared only if an earlier Init left an icon in it. Otherwise
				// the icon and cost text are left as they are.
				Destroy(icons[skillSlotIndex].gameObject);
				icons[skillSlotIndex] = null;
				numbers[skillSlotIndex].Text = string.Empty;
			}
		}

		MonsterSkill[] supportSkills = manager.SupportSkills();
		bool supportSkillFlag = supportSkills != null && 0 < supportSkills.Length;
		if(supportSkillFlag == false) {
			raidNoSupoortSkill.Hide(false);
			raidNoSupoortSkill.Text = LanguageLibrary.GetText("RaidNoSupportSkill");
		} else {
			raidNoSupoortSkill.Hide(true);
		}

		for(int i = 0; i < helpTexts.Length; i++) {
			// Only the first helpTexts.Length support skills are named. With one support skill,
			// the second text is blank.
			if(supportSkills == null || supportSkills.Length <= i) {
				helpTexts[i].Text = string.Empty;
			} else {
				MonsterSkill skill = supportSkills[i];
				helpTexts[i].Text = skill.Name;
			}
        }


		// The monster is placed under monsterOffset. Go and Close both call RecallMonsterFromMenu
		// to take it back.
		manager.SetMonsterOnMenu(monsterOffset.transform);

		if(isTutorial) {
			// During the tutorial the guide points at the go button and the close button is
			// hidden, so the menu is left through Go.
			TutorialManager.Instance.StartTutorial("t_Raid03", goButton.gameObject, false, null);
			UIController.Instance.HideCloseButton(true);
        }
		UIMenuBar.Instance.HideButton(true);
	}
	
	void Update() {
	}

	void OnEnable() {
	}
	
	void OnDisable() {
	}
	
	// スキルボタン
	private void SkillButton1() { SkillButton(0); }
	private void SkillButton2() { SkillButton(1); }
	private void SkillButton3() { SkillButton(2); }
	/// <summary>
	/// A popup appears only when both the SkillDetail data and the slot's skill exist. The text
	/// template receives the skill name as {0} and its comment as {1}.
	/// </summary>
	private void SkillButton(int index) {
		PopUpData data = PopUpLibrary.GetData("SkillDetail");
		RaidManager manager = RaidManager.Instance;
		MonsterSkill skill = manager.GetSkill(index);
		if(data != null && skill != null) {
			string s_title  = LanguageLibrary.GetText(data.Title);
			string s_detail = string.Format(LanguageLibrary.GetText(data.Text), skill.Name, skill.Comment); 
			UIController.Instance.CallPopUp(s_title, s_detail, data.Icon, this);
		}
	}

	private void AttributeHelp() {
		UIController.Instance.CallPopUp("RaidHelpAttribute", this);
	}

	private void SupportSkillHelp() {
		UIController.Instance.CallPopUp("RaidHelpSupport", this);
	}


	private void Go() {
		if(isTutorial) {
			TutorialManager.Instance.EndTutorial();
		} else {
			// GoRaid runs only outside the tutorial, so the tutorial raid skips it.
			CopWarningLevel.Instance.GoRaid();
		}
		EndMenu(-1);
		RaidManager.Instance.RecallMonsterFromMenu();
		RaidManager.Instance.StartRaidMode();
	}

	/// <summary>
	/// Closing recalls the monster without starting raid mode.
	/// </summary>
	public override void Close() {
		RaidManager.Instance.RecallMonsterFromMenu();
	}

	public override void End() {
	}
}
