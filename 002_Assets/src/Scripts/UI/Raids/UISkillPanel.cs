using UnityEngine;
using static Constants;

/// <summary>
/// スキル画面のクラス.
/// </summary>
public class UISkillPanel : Layout2D {

	/// <summary>
	/// 最大のスキルボタン.
	/// </summary>
	public static readonly int SKILL_BUTTON_NUM_MAX = 3;

	/// <summary>
	/// スキルゲージ.
	/// </summary>
	public GameObject skillBar;

	/// <summary>
	/// 宝石のアイテムのコスト.
	/// </summary>
	public UIRaidItemCost itemCost;

	/// <summary>
	/// スキル画面のフレーム.
	/// </summary>
	public tk2dSprite frame;

	/// <summary>
	/// スキルボタン.
	/// </summary>
	public UIRaidSkillButton[] skillButtons = new UIRaidSkillButton[Constants.Raid.SkillSlotNumMax];

	/// <summary>
	/// サポートスキルパネル.
	/// </summary>
	public tk2dSprite supportSkillPanel;

	/// <summary>
	/// サポートスキルテキスト.
	/// </summary>
	public SpriteText[] supportSkillTexts = new SpriteText[Constants.Raid.SupportNumMax];

	/// <summary>
	/// Awake.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		for(int index = 0; index < this.skillButtons.Length; index++) {
			this.skillButtons[index].button.scriptWithMethodToInvoke = this;
			this.skillButtons[index].button.methodToInvoke = "OnSkill"+(index+1);
		}
	}

	// Use this for initialization.
	void Start() {

	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	public void InitSetting() {
		// ポイント設定
		this.SetSkillPoint(0, 100);
		this.SetPoint(UIController.Instance.UICamera);
		this.SetScale();
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	public void OnSetup() {
		// スキルボタンをオン.
		foreach(UIRaidSkillButton button in this.skillButtons) {
			button.OnSetup();
		}
	}

	/// <summary>
	/// スキルボタンを取得.
	/// </summary>
	/// <returns>The skill button.</returns>
	/// <param name="slot">Slot.</param>
	public UIRaidSkillButton GetSkillButton(int slot) {
		return this.skillButtons[slot];
	}

	/// <summary>
	/// スキルボタンを操作可能にする.
	/// </summary>
	/// <param name="slot">Slot.</param>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void EnableSkillButton(int slot, bool enable) {
		skillButtons[slot].Enable = enable;
	}

	/// <summary>
	/// スキルポイントを設定.
	/// </summary>
	/// <param name="skillPoint">Skill point.</param>
	/// <param name="skillPointMax">Skill point max.</param>
	public void SetSkillPoint(float skillPoint, float skillPointMax) {
		this.skillBar.transform.localScale = new Vector3(skillPoint / skillPointMax, 1, 1);
		this.itemCost.skillValue.Text = ((int)(skillPointMax * skillPoint / skillPointMax)).ToString();
	}

	/// <summary>
	/// スキルをセット.
	/// </summary>
	/// <param name="slot">Slot.</param>
	/// <param name="skillWork">Skill work.</param>
	public void SetSkill(int slot, SkillWork skillWork) {
		this.skillButtons[slot].cost.Text = skillWork.cost.ToString();
		if(skillWork.IsRandom()) {
			this.skillButtons[slot].SetIcon(skillWork.randomData.icon);
		} else {
			this.skillButtons[slot].SetIcon(skillWork.data.icon);
		}
	}

	/// <summary>
	/// スキルをロック.
	/// </summary>
	/// <param name="slot">Slot.</param>
	/// <param name="lock_">If set to <c>true</c> lock.</param>
	public void LockSkill(int slot, bool lock_) {
		this.skillButtons[slot].Lock = lock_;
	}

	/// <summary>
	/// サポートスキルをセット.
	/// </summary>
	/// <param name="slot">Slot.</param>
	/// <param name="supportSkillName">Support skill name.</param>
	public void SetSupportSkill(int slot, string supportSkillName) {
		this.supportSkillTexts[slot].Text = supportSkillName;
	}

	/// <summary>
	/// 非表示切替
	/// </summary>
	/// <param name="isHidden">true:非表示</param>
	public void Hide(bool isHidden) {
		this.frame.Hide(isHidden);
		foreach (UIRaidSkillButton skillButton in this.skillButtons) {
			skillButton.Hide(isHidden);
		}
		itemCost.Hide(isHidden);
		supportSkillPanel.Hide(isHidden);
		foreach(SpriteText supportSkillText in this.supportSkillTexts) {
			supportSkillText.Hide(isHidden);
		}
	}

	/// <summary>
	/// スキルボタンが押された処理
	/// </summary>
	private void OnSkill1() {
		RaidManager.Instance.OnMonsterSkillSelected(0);
	}
	private void OnSkill2() {
		RaidManager.Instance.OnMonsterSkillSelected(1);
	}
	private void OnSkill3() {
		RaidManager.Instance.OnMonsterSkillSelected(2);
	}
}
