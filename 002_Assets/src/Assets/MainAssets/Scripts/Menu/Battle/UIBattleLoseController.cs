/*
 * Runs the screen shown after a lost battle. Init stops background music, plays the first sound
 * effect and loads the mission chosen in UIController. It then wires the next and upgrade buttons,
 * fills the reward, tips and logo parts through LoseSetting and sets isInit. After that, Update
 * starts the second clip once the first has ended. Either button plays a click and calls EndMenu.
 * End then closes the battle through Close and, if the upgrade button set isUpgrade, opens the
 * upgrade menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBattleLoseController : UISubController
{
	public UISpriteGroupButton next;
	public UISpriteGroupButton upgrade;
	
	public tk2dSprite resultSprite;
	public UIMissionItem uiMissionItem;
	
	public SpriteText tipsLabel;
	public SpriteText tips;
	
	public AudioClip[] se;
	public AudioClip seButton;
	
	public SpriteText rewardLabel;
	public tk2dSprite coinIcon;
	public SpriteText coinValue;
	public tk2dSprite jewelIcon;
	public SpriteText jewelValue;
	
	public tk2dSprite quararixLogo;	// 卯工藤ロゴ
	
	private MissionData missionData;					// ミッションデータ
	private bool isUpgrade = false;
	
	/// <summary>
	/// Holds the id from playSe in Init, then the id returned by playBgm once Update starts se[1].
	/// </summary>
	private int soundId = 0;
	private bool isPlay = false;
	
	public float maxScale = 5.0f;     //最大サイズ
	public float speed = 0.5f;        //縮小する速度
	
	void Update(){
		// isPlay keeps se[1] from being started again on later frames; Init clears it for the next
		// showing.
		if(isInit && !BriterenSoundManager.IsPlaySe(soundId) && !isPlay){
			soundId = BriterenSoundManager.playBgm(se[1]);
			isPlay = true;
		}
	}
	
	// Menuが開かれたときの初期化処理
	public override void Init(){
		BriterenSoundManager.stopAllBgm(0);
		soundId = BriterenSoundManager.playSe(se[0],1.0f,1.0f,false,1);
		
		int questId = UIController.Instance.CurrentID;
		// 保存したIDから指定したMissionDataを取得
		missionData = MissionLibrary.GetData(questId);
		
		if(uiMissionItem != null){
			uiMissionItem.InitSetting (0, missionData);
		}
		if(next != null){
			// The buttons call methods by name string, so BattleEnd and UpgradeButton must keep
			// these exact names.
			next.button.scriptWithMethodToInvoke = this;
			next.button.methodToInvoke = "BattleEnd";
			next.Hide(false);
		}
		if(upgrade != null){
			upgrade.button.scriptWithMethodToInvoke = this;
			upgrade.button.methodToInvoke = "UpgradeButton";
			upgrade.Hide(false);
		}
		
		LoseSetting();
		
		isUpgrade = false;
		
		isPlay = false;
		
		isInit = true;								// 初期化完了
	}
	
	// 戦闘メニューの終了
	public override void Close(){
		
		if(tips != null) {
			tips.Text = string.Empty;
			tips.Delete();
		}
		
		// Clearing isInit stops Update from starting the second clip after the menu has closed.
		isInit = false;
		
		BattleController.Instance.BattleEnd();
	}
	
	// 戦闘終了後のサブUIメニューの終了
	public override void End(){
		Close();
		
		// アップグレードだった場合にはアップグレードメニューに遷移
		if(isUpgrade){
			UIController.Instance.CallMenu("BattleUpgradeMenuPanel", 0, true, false);
		}
	}
	
	// Loseクエストのセッティング
	void LoseSetting(){
		// 失敗のSpriteを演出に使って表示させる
		StartCoroutine(Production("faild"));
		
		// ミッションのタイプがジュエルミッションかどうか
		if(missionData.Type == (int)MissionData.TYPE.JEWEL){
			if(tipsLabel != null){
				tipsLabel.Hide( true );	// Tipsラベルを非表示にする
			}
			
			// どのWinカウントだったかを探しだしてコイン量を決定する
			int coin = 0;
			int jewel = 0;
			BattleScoreData scoreData = CrazyTowerDatabaseHelper.Instance.SelectBattleInfo(missionData.Id);
			if(scoreData != null){
				coin = missionData.GetCoin(scoreData.Win);
				jewel = missionData.Jewel;
			}
			
			// リワードコインの格納
			if(coinValue != null){
				coinValue.Text = coin.ToString();
				coinValue.Hide(false);
			}
			if(rewardLabel != null){
				rewardLabel.Text = LanguageLibrary.GetText("RewardLabel");
				rewardLabel.Hide( false);	// リワードラベルを表示させる
			}
			if(coinIcon != null){
				coinIcon.Hide(false);		// アイコンを表示させる
			}
			
			// ジュエルの報酬があるかどうか
			if(jewel <= 0)
			{
				if(jewelIcon != null){
					jewelIcon.Hide(true);		// アイコンを非表示にする
				}
				if(jewelValue != null){
					jewelValue.Hide(true);		// リワードラベルを非表示にする
				}
			} else {
				// リワードジュエルの格納
				if(jewelIcon != null){
					jewelIcon.Hide(false);		// アイコンを表示させる
				}
				if(jewelValue != null){
					jewelValue.Text = jewel.ToString();
					jewelValue.Hide(false);		// リワードラベルを表示させる
				}
			}
		} else {
			if(tipsLabel != null){
				tipsLabel.Hide( false );	// Tipsラベルを表示させる
			}
			if(rewardLabel != null){
				rewardLabel.Hide( true );	// リワードラベルを非表示にする
			}
			if(coinIcon != null){
				coinIcon.Hide(true);		// アイコンを非表示にする
			}
			if(coinValue != null){
				coinValue.Hide(true);		// リワードラベルを非表示にする
			}
			if(jewelIcon != null){
				jewelIcon.Hide(true);		// アイコンを非表示にする
			}
			if(jewelValue != null){
				jewelValue.Hide(true);		// リワードラベルを非表示にする
			}
		}
		
		// 卯工藤ミッションだったかどうか
		if(missionData.Id == QuararixManager.Instance.huntingId1 ||
			missionData.Id == QuararixManager.Instance.huntingId2)
		{
			if(quararixLogo != null){
				quararixLogo.Hide( false );
			}
		} else {
			if(quararixLogo != null){
				quararixLogo.Hide( true );
			}
		}
		
		// Tipsの表示
		if(tips != null){
			// Integer Random.Range excludes its upper bound, so tipsNo is 0 to 8, and D3 gives the
			// keys BattleTips000 to BattleTips008.
			int tipsNo = Random.Range(0, 9);
			tips.Text = LanguageLibrary.GetText(string.Format("BattleTips{0:D3}", tipsNo));
			tips.Hide(false);
		}
	}
	
	// 戦闘の終了処理
	void BattleEnd(){
		BriterenSoundManager.playSe(seButton,1.0f,1.0f,false,1);
		EndMenu(-1);
	}
	
	// 結果スプライトの縮小演出
	IEnumerator Production(string spriteName){
		if(resultSprite != null){
			resultSprite.Hide( true );
			while(panel.IsTransitioning){
				yield return null;
			}
			resultSprite.spriteId = resultSprite.GetSpriteIdByName(spriteName);
			resultSprite.Hide( false );
			
			float scale = maxScale;
			while(scale > 1.0f)
			{
				resultSprite.scale = Vector3.one * scale;
				scale -= speed;
				yield return null;
			}
			resultSprite.scale = Vector3.one;
		}
		yield return null;
	}
	
	void UpgradeButton(){
		BriterenSoundManager.playSe(seButton,1.0f,1.0f,false,1);
		
		EndMenu(-1);
		// IsUpgradeがtrueの場合にはEndを通ったあとに
		// バトルアップグレードメニューへ進むようになっている
		isUpgrade = true;
	}
}
