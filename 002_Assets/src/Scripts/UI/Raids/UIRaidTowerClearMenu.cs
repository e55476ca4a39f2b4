/// <summary>
/// Raidタワー撃破メニュー.
/// </summary>
using UnityEngine;
using static Constants;

public class UIRaidTowerClearMenu : UISubController {
	/// <summary>
	/// OKボタン.
	/// </summary>
	public UISpriteGroupButton okButton;

	/// <summary>
	/// タワー名ラベル.
	/// </summary>
	public SpriteText towerName;

	/// <summary>
	/// タワー属性ラベル.
	/// </summary>
	public SpriteText towerType;

	/// <summary>
	/// なし崩しで終了させた際のラベル
	/// </summary>
	public SpriteText jobDone;

	/// <summary>
	/// Shows the earned evolution stone's color and grade together with the localized get label;
	/// the word order depends on the language, see Init.
	/// </summary>
	public SpriteText stoneGet;

	public tk2dSprite stone;

	/// <summary>
	/// 倒したモンスター表示用オフセット.
	/// </summary>
	public GameObject monsterOffset;

	/// <summary>
	/// エフェクト.
	/// </summary>
	public ParticleEmitter[] effects;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake() {
		base.Awake();
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Init() {
		// The button calls OnOK by its method name, so renaming OnOK stops the OK button from
		// working.
		okButton.button.scriptWithMethodToInvoke = this;
		okButton.button.methodToInvoke = "OnOK";

		RaidManager manager = RaidManager.Instance;

		// タワー名表示.
		towerName.Text = manager.GetTowerName();
		Constants.EAbilityType attribute = manager.GetAttribute();
		Color color = Constants.IndustryColor.GetAbilityColor(attribute);
		towerType.color = color;
		towerType.Text = string.Format("{0}{1}", ShopData.GetAbilityName(attribute), LanguageLibrary.GetText("TowerUnit"));
		jobDone.Text = LanguageLibrary.GetText("RaidDone");

		// The stone grade comes from the raid's static accumulated result rather than the manager
		// instance, and drives both the label text and the sprite below.
		EEvolutionStone stoneGrade = RaidManager.totalResultSeed.earnedStoneReward;
		// Japanese puts the get label after color and grade; other languages put it first.
		if (LibraryManager.IsJapaneseLanguage()) {
			this.stoneGet.Text = RaidManager.GetStoneColorLabel(stoneGrade)+
				RaidManager.GetStoneGradeLabel(stoneGrade)+
				LanguageLibrary.GetText("GetLabel");
		} else {
			this.stoneGet.Text = LanguageLibrary.GetText("GetLabel")+
				RaidManager.GetStoneColorLabel(stoneGrade)+
				RaidManager.GetStoneGradeLabel(stoneGrade);
		}
		this.stone.spriteId = stone.GetSpriteIdByName(RaidManager.GetStoneImageName(stoneGrade));

		// The defeated monster is shown under monsterOffset; End calls RecallMonsterFromMenu to
		// undo this.
		manager.SetMonsterOnMenu(monsterOffset.transform);

		// エフェクトをオン.
		if (this.effects != null) {
			// Null entries are skipped; End turns the same emitters off again.
			foreach (ParticleEmitter effect in this.effects) {
				if (effect != null) {
					effect.gameObject.active = true;
				}
			}
		}

		// During the tutorial the shared UIController close button is hidden.
		if (manager.IsTutorial()) {
			// チュートリアル中はUIControllerのクローズボタンを非表示
			UIController.Instance.HideCloseButton(true);
		}
	}

	// Update is called once per frame
	void Update() {

	}

	void OnEnable() {
	}

	void OnDisable() {
	}

	/// <summary>
	/// OKボタン.
	/// </summary>
	private void OnOK() {
		this.EndMenu();
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public override void End() {
		// エフェクトをオフ.
		if (this.effects != null) {
			foreach (ParticleEmitter effect in this.effects) {
				if (effect != null) {
					effect.gameObject.active = false;
				}
			}
		}
		// The monster is recalled from the menu before RaidManager is told the tower-clear screen
		// has ended.
		RaidManager.Instance.RecallMonsterFromMenu();
		RaidManager.Instance.OnTowerClearEnd();
	}
}
