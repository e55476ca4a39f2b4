/*
 * Marks the business tutorial finished, shows the coin and jewel reward read from tutorial data,
 * plays the sound, uploads the save file and starts the cowork and Quararix activities if their
 * managers exist. The next button ends the menu and then triggers the URL scheme activity.
 */
using UnityEngine;

public class UITutorialEndMenuController : UISubController
{
	#region メンバ変数
	/// <summary>
	/// 次へボタン
	/// </summary>
	public UISpriteGroupButton next;
	
	/// <summary>
	/// コインのラベル
	/// </summary>
	public SpriteText coinLabel;
	
	/// <summary>
	/// ジュエルのラベル
	/// </summary>
	public SpriteText jewelLabel;

	/// <summary>
	/// SE
	/// </summary>
	public AudioClip se;
	#endregion メンバ変数
	
	#region メソッド
	/// <summary>
	/// 終了処理
	/// </summary>
	public override void Init()
	{
		// 終了
		const string key = "t_FinishBusiness";
		// Finish is called with the same key that is then used to look up the reward values.
		TutorialManager.Finish(key);
		
		// 報酬受け取り
		int bonusCoin = 5000;
		// 5000 coins and 10 jewels are only shown when TutorialLibrary has no data for the key.
		int bonusJewel = 10;
		TutorialData data = TutorialLibrary.GetData(key);
		if(data != null)
		{
			bonusCoin = data.Coin;
			bonusJewel = data.Jewel;
		}
		
		// 次へボタン
		if(next != null)
		{
			next.button.scriptWithMethodToInvoke = this;
			next.button.methodToInvoke = "NextButton";
		}
		
		// 報酬ラベル
		if(this.coinLabel != null)
		{
			string text = LanguageLibrary.GetText("TutorialBonusCoin");
			this.coinLabel.Text = string.Format(text, bonusCoin);
		}
		if(this.jewelLabel != null)
		{
			string text = LanguageLibrary.GetText("TutorialBonusJewel");
			this.jewelLabel.Text = string.Format(text, bonusJewel);
		}
		
		// SE開始
		BriterenSoundManager.playSe(this.se);

		// セーブデータ送信
		StartCoroutine(SaveFileManager.Instance.UploadSaveFile());

		// 協業会社活動開始
		if(CoworkManager.Instance != null) {
			// Each manager is null-checked, so a missing one simply skips its start.
			CoworkManager.Instance.StartCoworkActivity(1);
		}

		if(QuararixManager.Instance != null) {
			QuararixManager.Instance.StartActivity();
		}
	}
	
	/// <summary>
	/// 次へボタン
	/// </summary>
	private void NextButton()
	{
		this.EndMenu();

		// チュートリアル終了時にURLスキーム起動
		if(ApplicationDataManager.Instance != null) {
			ApplicationDataManager.Instance.TriggerURLSchemeActivity();
		}
	}
	#endregion メソッド
}
