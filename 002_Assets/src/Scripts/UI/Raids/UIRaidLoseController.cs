using static Constants;
using UnityEngine;
using System.Collections;

/// <summary>
/// レイド:負け画面を管理するコントローラー
/// </summary>
public class UIRaidLoseController : UISubController {

	/// <summary>
	/// メニュー遷移ボタン
	/// </summary>
	public UISpriteGroupButton next;

	/// <summary>
	/// 結果スプライト
	/// </summary>
	public tk2dSprite resultSprite;

	/// <summary>
	/// 逃げたラベル
	/// </summary>
	public SpriteText runAwayLabel;

	/// <summary>
	/// 敗因ラベル
	/// </summary>
	public SpriteText tipsLabel;

	/// <summary>
	/// 敗因テキスト
	/// </summary>
	public SpriteText tips;

	/// <summary>
	/// SE
	/// </summary>
	public AudioClip[] se;

	/// <summary>
	/// ボタンSE
	/// </summary>
	public AudioClip seButton = null;

	/// <summary>
	/// タワー名ラベル
	/// </summary>
	public SpriteText towerLabel;

	/// <summary>
	/// 属性ラベル
	/// </summary>
	public SpriteText attributeLabel;

	/// <summary>
	/// タワー画像
	/// </summary>
	public RaidTowerIcon towerIcon;

	/// <summary>
	/// 現在階数ラベル
	/// </summary>
	public SpriteText currentFloor;

	/// <summary>
	/// 総階数ラベル
	/// </summary>
	public SpriteText floorMax;

	/// <summary>
	/// 階属性アイコン
	/// </summary>
	public tk2dSprite floorIcon;

	/// <summary>
	/// サウンドID
	/// </summary>
	private int soundId = 0;

	/// <summary>
	/// アニメーション再生フラグ
	/// </summary>
	private bool isPlay = false;

	/// <summary>
	/// 大きさ
	/// </summary>
	public float maxScale = 5.0f;

	/// <summary>
	/// スピード
	/// </summary>
	public float speed = 0.5f;

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init() {

		// BGMを停止
		BriterenSoundManager.stopAllBgm();

		// 再生
		soundId = BriterenSoundManager.playSe(se[0]);

		// メニュー遷移ボタンを表示
		if (next != null) {
			next.button.scriptWithMethodToInvoke = this;
			next.button.methodToInvoke = "BattleEnd";
			next.Hide(false);
		}

		// 逃走者ラベル
		this.runAwayLabel.Text = LanguageLibrary.GetText("RunAwayLabel");
		// 敗因テキスト
		if (this.tipsLabel != null) {
			this.tipsLabel.Hide(false);
		}

		// ランダムで敗因選択
		if (tips != null) {
			int tipsMax = Constants.Raid.TipsNumMax;
			int i = Random.Range(0, tipsMax);
			this.tips.Text = LanguageLibrary.GetText(string.Format("RaidTips{0:D2}", i));
			this.tips.Hide(false);
		}

		// データ取得
		var data = RaidManager.Instance;

		Constants.ERaidTowerGrade grade = data.TowerData.Grade;
		Constants.EAbilityType ability = data.TowerData.Attribute;

		// タワー名を表示
		this.towerLabel.Text = RaidManager.GetTowerName(grade);
		// 属性名を表示	
		this.attributeLabel.color = Constants.IndustryColor.GetAbilityColor(ability);
		this.attributeLabel.Text = string.Format("{0}{1}", ShopData.GetAbilityName(ability), LanguageLibrary.GetText("TowerUnit"));
		// タワー画像を表示
		this.towerIcon.SetTower(grade, ability);
		// 現在階数を表示
		this.currentFloor.Text = (data.CurrentFloor + 1).ToString();
		// 総階数を表示
		this.floorMax.Text = string.Format("/{0}{1}", data.FloorMax, LanguageLibrary.GetText("FloorUnit"));
		// 階属性を表示
		int industryType = data.GetCurrentFloorData().IndustryType;
		this.floorIcon.spriteId = floorIcon.GetSpriteIdByName(ShopData.GetIndustryImageName(industryType));

		// 初期化
		this.isPlay = false;
		this.isInit = true;
		StartCoroutine(Production("faild"));
	}

	void Update() {
		// 再生が開始され、終了したのでループを再生
		if (this.isInit && !BriterenSoundManager.IsPlaySe(soundId) && !isPlay) {
			this.soundId = BriterenSoundManager.playBgm(se[1]);
			this.isPlay = true;
		}
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public override void Close() {

		// 敗因テキストを破棄
		if (this.tips != null) {
			this.tips.Text = string.Empty;
			this.tips.Delete();
		}

		// 初期化
		this.isInit = false;

		// タワーを破棄
		RaidManager.Instance.TerminateRaidMode();
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public override void End() {
		this.Close();
	}

	/// <summary>
	/// 戦闘終了
	/// </summary>
	private void BattleEnd() {
		// ボタンのSE
		BriterenSoundManager.playSe(this.seButton);

		// 閉じる
		this.EndMenu();
	}

	/// <summary>
	/// スプライトの更新
	/// </summary>
	private IEnumerator Production(string spriteName) {
		if (resultSprite != null) {
			resultSprite.Hide(true);
			while (this.panel.IsTransitioning) {
				yield return null;
			}
			resultSprite.spriteId = resultSprite.GetSpriteIdByName(spriteName);
			resultSprite.Hide(false);
			float scale = maxScale;
			while (1 <= scale) {
				resultSprite.scale = Vector3.one * scale;
				scale -= speed;
				yield return null;
			}
			resultSprite.scale = Vector3.one;
		}
		yield return null;
	}
}
