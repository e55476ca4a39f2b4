/*
 * Shows the pre-battle panel for the mission whose ID the UIController holds: it loads the mission
 * and enemy, fills the labels, cost icon and attribute marks, then wires the attack button to
 * AttackButton. The saved win count picks which enemy and reward entry to show. AttackButton
 * checks jewels or coins against use_cost, which Init sets through SettingSpriteText, so Init must
 * run first. If the check passes, InitBattle starts the battle and disables the button until
 * FailureInitBattle enables it again. If it fails, a popup numbered 0 or 1 lets TapPopUpNextButton
 * open the jewel or trade menu.
 */
using UnityEngine;

public class UIBattleInfoController : UISubController
{	
	public SpriteText[] lbList;
	public UISpriteGroupButton attackButton;
	public UIMissionItem uiMissionItem;
	
	public tk2dSprite emergencyMark;	// スペシャルクエストマーク
	public tk2dSprite[] weakList;	// 敵の属性データのスプライト
	public tk2dSprite[] weakMarkList;	// 敵の属性が有利かどうかのマーク
	public tk2dSprite costIcon;	// コストのアイコン
	public tk2dSprite rewardIcon;	// 報酬のアイコン
	
	private MissionData missionData;
	private EnemyData emData;
	
	/// <summary>
	/// Cost of starting this mission, derived from the coin reward for the current win count and
	/// spent by AttackButton.
	/// </summary>
	private int use_cost;

	protected override void CheckTutorial()
    {
        if (!TutorialManager.IsFinish("t_EmergencyA"))
        {
            TutorialManager.Instance.StartTutorial("t_EmergencyA");
        }
        else
        {
            // t_BattleB
            if (TutorialManager.Instance.IsCurrentHelp("t_BattleB"))
            {
                TutorialManager.Instance.EndTutorial();
            }
        }
    }

	// Menuが開かれたときの初期化処理
	public override void Init(){
		
		int questId = UIController.Instance.CurrentID;
		// 保存したIDから指定したMissionDataを取得
		
		missionData = MissionLibrary.GetData(questId);
		// Returning early here or after the enemy lookup leaves isInit false and the attack button
		// unwired.
		if(missionData == null)
			return;
		
		BattleScoreData data = CrazyTowerDatabaseHelper.Instance.SelectBattleInfo(missionData.Id);
			
		int index = 0;
		// Wins 0 to 3 index directly and 4 or more are clamped to 3, so 6 wins shows EnemyId[3].
		if (data.Win < 4)
		{
			index = data.Win;
		}
		else
		{
			index = 3;
		}

		int enemyId = missionData.EnemyId[index];
		
		emData = EnemyLibrary.GetData(enemyId);
		if(emData == null)
			return;
		
		// スペシャルクエストだった場合にはマークを表示するかを決める
		if(emergencyMark != null){
			if(missionData.Type == (int)MissionData.TYPE.EMERGENCY){
				emergencyMark.Hide(false);
			} else {
				emergencyMark.Hide(true);
			}
		}
		// ラベルの設定
		SettingSpriteText(data.Win);
		
		// 弱点設定
		SettingWeakPoint();
		
		// コストのアイコンを設定する
		switch(missionData.Type){
		// Jewel missions show a jewel cost icon and every other type shows coins, matching the
		// currency AttackButton checks.
		case (int)MissionData.TYPE.JEWEL:	// ジュエル消費のクエストだった場合
			if(costIcon != null)
				costIcon.spriteId = costIcon.GetSpriteIdByName ("jewel_small");
			break;
		default:
			if(costIcon != null)
				costIcon.spriteId = costIcon.GetSpriteIdByName ("coin_small");
			break;
		}
		
		if(uiMissionItem != null){
			uiMissionItem.InitSetting (0, missionData);
		}
		if(attackButton != null){
			attackButton.button.scriptWithMethodToInvoke = this;
			attackButton.button.methodToInvoke = "AttackButton";
			attackButton.button.controlIsEnabled = true;
			attackButton.Hide(false);
		}
		
		isInit = true;								// 初期化完了
	}
	
	public override void End(){
		// 終了処理
		isInit = false;
	}
	
	public override void Close(){
		// 終了処理
		BattleController.Instance.StopInitBattle();
		
	}
	
	// ラベルなどテキスト関連を処理
	void SettingSpriteText(int win){
		int coin = missionData.GetCoin(win);
		// The cost is computed from the coin reward, so it changes with the win count.
		use_cost = missionData.GetCost (coin);
		
		foreach(SpriteText lb in lbList){
			if(lb != null){
				string text = string.Empty;
				// Labels are matched by GameObject name, and any other name is left with its
				// current text.
				switch(lb.name){
				case "EnemyName":
					text = emData.GetName();
					break;
				case "RewardValue":
					if(missionData.Type == (int)MissionData.TYPE.JEWEL)
					{
						int setIndex = win;
                        // The same clamp as in Init, so the reward item follows the shown enemy.
                        if(win >= 4)
                        {
                            setIndex = 3;
                        }
                        
						AvatarPartsData avatarPartsData = AvatarPartsManager.Instance.GetAvatarPartsData(missionData.ItemId[setIndex]);
						// When the item ID has no avatar part, the coin reward is shown instead,
						// left-anchored beside the reward icon.
						if(avatarPartsData != null)
						{
							text = avatarPartsData.GetName();
							lb.SetAnchor(SpriteText.Anchor_Pos.Middle_Center);
							if(rewardIcon)
								rewardIcon.Hide(true);
						}
						else
						{
							text = coin.ToString();
							lb.SetAnchor(SpriteText.Anchor_Pos.Middle_Left);
							if(rewardIcon)
								rewardIcon.Hide(false);
						}
					} else {
						text = coin.ToString();
						lb.SetAnchor(SpriteText.Anchor_Pos.Middle_Left);
						if(rewardIcon)
							rewardIcon.Hide(false);
					}
					break;
				case "CostValue":
					text = use_cost.ToString();
				break;
				case "InfoLabel":
				   text = LanguageLibrary.GetText(missionData.TextId);
				break;
				default:
					break;
				}
				
				// An empty result keeps the label's existing text rather than blanking it.
				if(text != string.Empty){
					lb.Text = text;
				}
			}
		}
	}
	
	// 弱点設定
	void SettingWeakPoint(){
		int count = 0;
		float weakValue = 0;
		Color color = Color.white;
		foreach(tk2dSprite weak in weakList){
			if(weak != null){
				// 弱点表示に使うマークのオブジェクト取得
				tk2dSprite mark = weakMarkList[count];
				
				if(weak.name == "Food"){
					weakValue = emData.Food / 100f;
				} else if(weak.name == "Enter"){
					weakValue = emData.Entertainment / 100f;
				} else if(weak.name == "Service"){
					weakValue = emData.Service / 100f;
				} else if(weak.name == "Retail"){
					weakValue = emData.Retail / 100f;
				}
				
				color = weak.color;
				// Example: a value of 120 gives 1.2, so full alpha and mark 1; 60 gives 0.6 and
				// mark 2; 30 gives 0.3, half alpha and no mark.
				if(weakValue >= 1){
					color.a = 1.0f;
					mark.spriteId = mark.GetSpriteIdByName("btWeakMark1");
					mark.Hide(false);
				} else if(weakValue >= 0.5f)	{
					color.a = 1.0f;
					mark.spriteId = mark.GetSpriteIdByName("btWeakMark2");
					mark.Hide(false);
				} else {
					color.a = 0.5f;
					mark.Hide(true);
				}
				weak.color = color;
			}
			count ++;
		}
	}
	
	public void AttackButton(){
		// 開始処理
		ApplicationData appData = ApplicationDataManager.AppData;
		// Popup number 0 means jewels ran short and 1 means coins did; TapPopUpNextButton reads it
		// to choose the menu.
		switch(missionData.Type){
			case (int)MissionData.TYPE.JEWEL:
				 if(appData.IsSubJewel(use_cost)){
					InitBattle();
				} else {
					// ポップアップを表示し、ジュエル購入メニューへの誘導
					popup = UIController.InsufficientJewel(0, this);
				}
				break;
			default:
				if(appData.IsSubCoin(use_cost)){
					InitBattle();
				} else {
					// ポップアップを表示し、トレードメニューへの誘導
					popup = UIController.InsufficientCoin(1, this);
				}
				break;
		}
	}
	
	// クエストのBattle開始
	public void InitBattle(){
		// This controller is passed along with the mission, and the button is then disabled so
		// repeated taps don't start the battle twice.
		BattleController.Instance.InitBattle(missionData, false, this);
		
		if(attackButton != null){
			attackButton.button.controlIsEnabled = false;
		}
	}
	
	public void EndProcess(){
		// 戦闘メニューの終了
		EndMenu(-1);
	}
	
	// 戦闘の開始に失敗した場合
	public void FailureInitBattle(){
		// Enables the button again so the player can retry after a failed start.
		if(attackButton != null){
			attackButton.button.controlIsEnabled = true;
		}
	}
	
	protected override void TapPopUpNextButton()
    {
		popup.Hide(true);
		
		// The default branch handles popup number 1 and any other value.
		switch(popup.No)
        {
		    // ジュエルが足りない場合にジュエル購入メニュー呼ぶ
		    case 0:
			    UIController.Instance.CallMenu("JewelMenuPanel");
			    break;
		    // コインが足りない場合にトレードメニュー呼ぶ
		    default:
			    UIController.Instance.CallMenu("TradeMenuPanel");
			    break;
		}
	}
	
	protected override void TapPopUpBackButton()
    {
		popup.Hide(true);
	}
}
