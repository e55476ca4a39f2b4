/*
 * Runs one battle from setup to teardown through a static singleton. InitBattle loads the
 * mission's stored score and, once the battle tutorial is finished, checks that the enemy's asset
 * bundle is cached. It then starts EnemyCreate, which loads and spawns the enemy and chains
 * BattleSettings, ElvWait, PanCamera and EnemyHitPointGauge, ending with UIController.BattleReady.
 * BattleResult records the win or loss, pays rewards and saves the score, and BattleEnd restores
 * normal mode and frees the enemy bundle. A static item-cost pool is spent by GenerateBattleItem,
 * and the falling items call ItemEffect back when they land. The popup callbacks branch on the
 * popup's number to run the continue, abort and patch flows.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトル管理クラス
/// </summary>
public class BattleController : MonoBehaviour, IPopUpListener {
		public static class BattleMode { public const int BossBattle = 4; }
		
		/// <summary> やりすぎボムのダメージ </summary>
		private const int BombFixedDamage = 100;
		
		/// <summary>
		/// Points spent on battle items, shared through ItemCost, IsSubItemCost and SubItemCost.
		/// BattleSettings resets it to 0, or to 25 in a tutorial battle, or to 100 when isDebug is
		/// set.
		/// </summary>
		private static int itemCost = 0;
	
		/// <summary> アプリケーションデータ </summary>
		private ApplicationData myAppData = null;	
		/// <summary> 勝ったかどうか </summary>
		private bool isVictory = false;
		/// <summary> バトル中 </summary>
		private bool isBattle = false;
		/// <summary> 敵オブジェクト </summary>
		private GameObject emObject = null;
		/// <summary> 敵制御 </summary>
		private EnemyController emCtrl = null;	
	
		/// <summary> デバッグ用 </summary>
		public bool isDebug = false;
	
		/// <summary> アーム </summary>
		public ArmController arm;	//外側で設定
		/// <summary> 敵のエサ </summary>
		public tk2dSprite enemyFood;	//シーン上で固定
		/// <summary> 敵のエサの位置 </summary>
		public Transform enemyFoodPoint;	//シーン上で固定
	
		/// <summary> SE : 網 </summary>
		public AudioClip seNet;
		/// <summary> SE : 毒 </summary>
		public AudioClip sePoison;
		/// <summary> SE : 鍋 </summary>
		public AudioClip sePot;
		/// <summary> SE : やりすぎボム </summary>
		public AudioClip seBomb;
	
		/// <summary> 現在の挑戦者情報 </summary>
		private MissionData missionData = null;
		/// <summary> 現在の挑戦者バトル結果 </summary>
		private BattleScoreData score = null;
		/// <summary> ポップアップメニュー </summary>
		private UIPopUpMenu popup = null;
		
		/// <summary> カメラ </summary>
		private Transform transformCamera = null;

		/// <summary> チュートリアル戦のフラグ </summary>
		private bool isTutorialBattle = false;
		/// <summary> アイテム選択のロック </summary>
		private bool isItemLock = false;
		/// <summary> バトル準備UIスクリプト </summary>
		private UIBattleInfoController uiBattleInfoController = null;

		/// <summary> 入手した猛者のID </summary>
		private string getItemId = string.Empty;
	
		/// <summary> 入手した猛者のインデックス。AvatarDataLibraryのインデックスを参照する </summary>
		private int getItemIndex = -1;
	
		/// <summary> 猛者を倒した粛清階 </summary>
		private int mKillFloor = -1;
		
		/// <summary> プレハブアセットバンドル名 </summary>
		private string assetName = string.Empty;
	
		/// <summary> 継続バトル開始に必要なジュエル </summary>
		private const int mNeedJewel = 10;
	
		/// <summary> 体力回復アイテム使用チケットの枚数 </summary>
		private int[] tickets = new int[4];
	
		/// <summary>
		/// このクラスへの参照を取得をする
		/// </summary>
		public static BattleController self = null;
		/// <summary>
		/// Returns the first BattleController that ran Awake; later instances never replace it.
		/// </summary>
		public static BattleController Instance {
				get {					
						return self;
				}
		}
		
		public static int ItemCost {
				get {
					return BattleController.itemCost;
				}
				set {
						BattleController.itemCost = value;
				}	
		}
		
		public static bool IsSubItemCost (int val)
		{
				// This only checks and changes nothing. For example, a cost of 30 and val 25
				// leaves 5, so it returns true; val 40 leaves -10, so it returns false.
				int temp = BattleController.itemCost - val;
				
				if (temp < 0) {
						//出来ない
						return false;
				}
				
				return true;
		}
		
		public static bool SubItemCost (int val)
		{
				// Same check as IsSubItemCost, but this one commits the subtraction. When the
				// check fails, itemCost keeps its old value.
				int temp = BattleController.itemCost - val;
				if (temp < 0) {
						//出来ない
						return false;
				}
				
				BattleController.itemCost = temp;
				
				return true;
				
		}
	
		/// <summary>
		/// 入手した猛者のID
		/// </summary>
		public string GetItemId {
				get {
						return getItemId;
				}
		}
	
		/// <summary>
		/// 入手した猛者のインデックス。AvatarDataLibraryのインデックスを参照する
		/// </summary>
		public int GetItemIndex {
				get {
						return getItemIndex;
				}
		}
	
		/// <summary>
		/// 猛者を倒した粛清階
		/// </summary>
		public int KillFloor {
				get {
						return mKillFloor;
				}
		}
	
	
		/// <summary>
		/// バトルの勝利判定
		/// <returns>
		/// 勝ったかどうか
		/// </returns>
		/// </summary>
		public bool IsVictory {
				get {
						return isVictory;
				}
		}
	
		/// <summary>
		/// バトルの進行状態
		/// <returns>
		/// バトル中かどうか
		/// </returns>
		/// </summary>
		public bool IsBattle {
				get {
						return isBattle;
				}
		}
	
		/// <summary>
		/// 敵オブジェクト
		/// <returns>
		/// 敵オブジェクト
		/// </returns>
		/// </summary>
		public EnemyController Enemy {
				get {
						return emCtrl;
				}		
		}
	
		/// <summary>
		/// 敵のエサ画像の表示非表示切替
		/// </summary>
		/// <param name='isHidden'>
		/// Is hidden.
		/// </param>
		public void HideEnemyFood (bool isHidden)
		{
				if (enemyFood != null) {
						enemyFood.Hide (isHidden);	
				}
		}
	
		/// <summary>
		/// チュートリアル戦のフラグ
		/// <returns>
		/// チュートリアル戦かどうか
		/// </returns>
		/// </summary>
		public bool IsTutorialBattle {
				get {
						return isTutorialBattle;	
				}
		}
	
		/// <summary>
		/// アイテム選択のロック
		/// <returns>
		/// アイテム選択が出来るかどうか
		/// </returns>
		/// </summary>
		public bool IsItemLock {
				get {
						return isItemLock;	
				}		
		}
	
		/// <summary>
		/// チケット数
		/// </summary>
		public int[] Tickets {
				get {
						return tickets;
				}
		}
	
		/// <summary>
		/// 体力回復アイテム使用チケットを追加する
		/// </summary>
		public void AddTicket (int type)
		{
				// Each of the four ticket types is capped at 100, and type must be 0 to 3 to index
				// the array. The counter UI is refreshed only when a UITicketCounter instance
				// exists.
				if (tickets [type] < 100) {
						tickets [type]++;
						if (UITicketCounter.Instance != null) {
								UITicketCounter.Instance.UpdateCount (type, tickets [type]);
						}
				}
		}
	
		/// <summary>
		/// 体力回復アイテム使用チケットの合計枚数
		/// </summary>
		public int TotalTicket {
				get {
						int temp = 0;
					
						// Sums all four ticket slots. For example, [2,0,1,3] gives 6.
						for (int i = 0; i < 4; i++) {
								temp += tickets [i];
						}
					
						return temp;
				}
		}
	
	
		/// <summary>
		/// 初期化
		/// </summary>
		void Awake () {
			
				// Keeps the first instance as the shared reference that items, bullets and other
				// classes reach through Instance.
				if (self == null) {
						self = this;
				}

				myAppData = ApplicationDataManager.AppData;
			
				//カメラの取得
				if (Camera.main != null) {
						transformCamera = Camera.main.transform;
				}
			
				if (enemyFood != null) {
						//敵のエサは非表示にしておく
						enemyFood.Hide (true);
				}		
		}	
	
		/// <summary>
		/// バトルを初期化する
		/// </summary>
		public void InitBattle (MissionData data, bool _isTutorialBattle = false, UIBattleInfoController _uiBattleInfoController = null)
		{
				// A null mission returns at once and leaves every field unchanged.
				if (data == null) {
						return;
				}
			
				missionData = data;
				isTutorialBattle = _isTutorialBattle;
				uiBattleInfoController = _uiBattleInfoController;	//nullの時あります
			
				// Later steps read score.Win to pick the enemy, so this lookup has to succeed for
				// the battle to proceed.
				score = CrazyTowerDatabaseHelper.Instance.SelectBattleInfo (data.Id);

				if (score == null) {
						Debug.LogError ("Mission BattleScoreData: " + missionData.Id);	
				}
			
				// Before the battle tutorial is finished, the enemy is created with no cache
				// check. After that, an uncached bundle shows the patch confirmation popup instead
				// of starting the battle.
				if (TutorialManager.IsFinishBattleTutorial ()) {
						if (!CacheCheck ()) {
								CallPopUpMenu (Constants.PatchPopupState.PPS_PATCH_CONFIRM);
								return;
						} else {
								// The coroutine is started by name so that StopInitBattle can stop
								// it with StopCoroutine(string).
								StartCoroutine ("EnemyCreate");
						}
				} else {
						StartCoroutine ("EnemyCreate");
				}
		}
	
		/// <summary>
		/// Resolves the enemy for the current win count, stores its bundle name in assetName as a
		/// side effect, and asks the patch manager whether that bundle is cached. A missing enemy
		/// definition also returns false.
		/// </summary>
		public bool CacheCheck ()
		{
				var data = EnemyLibrary.GetData (GetEnemyId ());
				if (data == null) {
						return false;
				}
			
				// Zero-pads the prefab id to three digits, so PrefabId 7 gives "P_Enemy007".
				assetName = string.Format ("P_Enemy{0:D3}", new object[] {data.PrefabId});
				return BriterenPatchManager.Instance.ChashCheck (assetName);
		}
	
		public void StopInitBattle ()
		{				
				// This stops the coroutine only because InitBattle and TapPopUpNextButton start it
				// by name.
				StopCoroutine ("EnemyCreate");
				if (UILoadingIndicator.Instance.IsPlaying ()) {
						UILoadingIndicator.Instance.Stop ();
				}
		}
	
		private int GetEnemyId ()
		{
				MissionData data = missionData;
				bool _isTutorialBattle = isTutorialBattle;	
				int index = 0;
				float rate = 0.0f;
			
				// Wins 0 to 3 pick EnemyId[Win], and four or more wins stay on EnemyId[3]. For
				// example, Win 6 gives index 3.
				if (score.Win < 4) {
						index = score.Win;
				} else {
						index = 3;
						rate = data.PowerUpRate * (float)(score.Win - 3);
				}			
			
				return data.EnemyId [index];
		}
	
		/// <summary>
		/// 敵を生成
		/// </summary>
		private IEnumerator EnemyCreate ()
		{
				// The loading indicator is started only if it isn't already playing, and it is
				// stopped after both outcomes below.
				if (!UILoadingIndicator.Instance.IsPlaying ()) {
						UILoadingIndicator.Instance.Play ();
				}

				MissionData data = missionData;
				bool _isTutorialBattle = isTutorialBattle;	
				int index = 0;
				float rate = 0.0f;
			
				// Beyond the fourth enemy, strength grows with extra wins. With Win 5 and
				// PowerUpRate 0.1, rate is 0.1 × 2 = 0.2, while wins under 4 give 0.
				if (score.Win < 4) {
						index = score.Win;
				} else {
						index = 3;
						rate = data.PowerUpRate * (float)(score.Win - 3);
				}
			
				int enemyId = data.EnemyId [index];
			
				EnemyData emData = EnemyLibrary.GetData (enemyId);
				if (emData == null) {
						// If the lookup fails, the enemy with id 1 is used instead.
						emData = EnemyLibrary.GetData (1);//0を取得出来ない
				}
				
				bool isDummy = false;
				
				assetName = string.Format ("P_Enemy{0:D3}", new object[] {emData.PrefabId});
				BriterenPatchManager.Instance.LoadAssetBundleObject(null, assetName);
				// Polls once per frame until the bundle load completes, whether it succeeded or
				// failed.
				while (!BriterenPatchManager.Instance.IsDoneAssetBundleObject(assetName)) {
						yield return new WaitForEndOfFrame();
				}
				
				// On success, the prefab is instantiated at the origin, initialised with the
				// power-up rate, and battle setup begins. On failure, the patch error popup opens
				// and the preparation UI is told that the start failed.
				BriterenPatchManager.ResultCode result = BriterenPatchManager.Instance.CheckAssetBundleObject(assetName);
				if (result == BriterenPatchManager.ResultCode.Success) {
						GameObject assetObject = BriterenPatchManager.Instance.GetAssetBundleObject(null, assetName) as GameObject;
						GameObject enemyObject = null;
						if (assetObject) {
								enemyObject = (GameObject)Instantiate(assetObject,
							              			new Vector3(0.0f,0.0f,0.0f),
							              			Quaternion.identity);
						}
					
						//敵生成
						if (enemyObject != null) {
								emCtrl = enemyObject.GetComponent<EnemyController>();
								if (emCtrl != null) {
										emCtrl.InitSetting (emData, rate, isDummy);
								}
						}

						BattleSettings (data, _isTutorialBattle);
					
						if (uiBattleInfoController != null) {
								uiBattleInfoController.EndProcess ();
								UIController.Instance.HideMenuButton (true);
								UIController.Instance.HideHuntingButton (true);
						}
				} else {
						CallPopUpMenu (Constants.PatchPopupState.PPS_PATCH_ERROR);
						
						if (uiBattleInfoController != null) {
								uiBattleInfoController.FailureInitBattle ();
						}
				}
			
				// Stops the indicator on both the success and the failure path.
				if (UILoadingIndicator.Instance.IsPlaying ()) {
						UILoadingIndicator.Instance.Stop ();
				}

		}	
		
		/// <summary>
		/// バトル状態の設定
		/// </summary>
		/// <param name='data'>
		/// MissionData
		/// </param>
		private void BattleSettings (MissionData data, bool _isTutorialBattle)
		{	
				// Debug overrides tutorial, and tutorial overrides the default of 0.
				itemCost = 0;
				
				if (isTutorialBattle) {
						itemCost = 25;
				}
			
				if (isDebug) {
						itemCost = 100;	
				}
			
				// Items stay locked until BattleStart unlocks them outside the tutorial, or, in
				// the tutorial, until GenerateBattleItem receives a type 3 item.
				isItemLock = true;

				//挑戦費用減算
				int money = data.GetCost (data.GetCoin (score.Win));
						
				// The entry cost comes from GetCost of GetCoin(score.Win), so it changes with the
				// win count. Type 3 missions charge jewels, and the two hunting ids pass a
				// different second argument; all other types charge battle coins.
				if (data.Type == 3) {//ジュエル
					
						//リミテッドダンジョンの場合
						if (data.Id == QuararixManager.Instance.huntingId1 || data.Id == QuararixManager.Instance.huntingId2) {
								myAppData.AddJewel (-money, 95, true, true);
						} else {
								myAppData.AddJewel (-money, 92, true, true);
						}
				} else {//バトルコイン
						myAppData.AddCoin (-money, false, true);
				}
			
				myAppData.SetBattleMode ();
			
				//自動取り込みイベントを停止
				if (!isTutorialBattle) {
						// BattleEnd resumes this under the same tutorial check before it clears
						// isTutorialBattle, so the pause and the resume stay paired.
						LuckyTimeController.Instance.Pause (true);
				}

				//入力の無効化
				InfMobileInputManager.Instance.Disable ();
			
				//UIの設定
				UIController.Instance.InitBattle ();
			
				//アイテム使用チケットの初期化
				for (int i = 0; i < 4; i++) {
						// Clears all four ticket counts at the start of each battle.
						tickets [i] = 0;
				}

				// Starts the intro chain: ElvWait, then PanCamera, then EnemyHitPointGauge.
				StartCoroutine(ElvWait());			
		}
	
		/// <summary>
		/// エレベーター待ち
		/// </summary>
		private IEnumerator ElvWait ()
		{	
				InputManipulation.Instance.CompulsionUpperMovePosition ();
				ApplicationDataManager.PlayBGM(ETrack.eBattleBGM);
			
				//エレベーター待ち
				if (!isTutorialBattle) {
						
						// The one-second wait happens only when enemyFood is assigned, and
						// enemyFoodPoint must then be assigned too. Without the food sprite, the
						// camera pan starts at once.
						if (enemyFood != null) {
						//エサを敵エリアに移動
								enemyFood.transform.position = enemyFoodPoint.position;
								enemyFood.Hide (false);						
								yield return new WaitForSeconds(1.0f);
							}
			

				} else {
						//チュートリアルバトルは明示的に挑戦と判るように早くバトルに突入させる。
						yield return new WaitForSeconds(1.0f);
				}
			
				StartCoroutine(PanCamera());
			
				yield return null;
		}	
	
		/// <summary>
		/// カメラを敵が見えるところまでパンする
		/// </summary>
		private IEnumerator PanCamera ()
		{					
				// Eases the camera's y toward 0.7, and the smoothing time shrinks as the tower
				// grows. For example, 20 floors gives 1.0 − 0.1 = 0.9 seconds.
				float yVelocity = 0.0f;
				float targetY = 0.7f;
				float smoothTime = 1.0f - FloorManager.FloorCount * 0.005f;

				while (true) {
						Vector3 pos = transformCamera.position;
						pos.y = Mathf.SmoothDamp(pos.y, targetY, ref yVelocity, smoothTime);
						transformCamera.position = pos;

						// The pan stops once the vertical speed is within ±0.05. A camera already
						// resting at 0.7 stops on the first frame.
						if (yVelocity > -0.05f && yVelocity < 0.05f) {
								break;
						}
					
						yield return null;
				}

				StartCoroutine(EnemyHitPointGauge());
			
				yield return null;
		}
	
		/// <summary>
		/// HPゲージを増やす
		/// </summary>
		private IEnumerator EnemyHitPointGauge ()
		{					
				if (emCtrl != null) {
						// Unpauses the enemy before the gauge starts to fill.
						emCtrl.SetPause (false);	//再開

						int hp = 0;
						// The fill takes HitPoint/5000 seconds, clamped to between 1 and 5. For
						// example, 12000 HP gives 2 seconds (rate 0.5), 3000 HP gives 1 second,
						// and 40000 HP is capped at 5 seconds.
						int temp = emCtrl.HitPoint / 5000;
						if (temp <= 0) {
								temp = 1;
						} else if(temp > 5) {
							temp = 5;
						}
						
						float rate = 1.0f / (float)temp;
						float deltaTime = 0.0f;
						// Mathf.Lerp clamps its t to 1, so hp always reaches HitPoint and the loop
						// ends. With HitPoint 0, the loop is skipped.
						while (hp < emCtrl.HitPoint) {
								hp = (int)Mathf.Lerp (0.0f, emCtrl.HitPoint, deltaTime * rate);
								UIController.Instance.SetEnemyHpGauge (hp, emCtrl.HitPoint);
								deltaTime += Time.deltaTime;
								yield return null;
						}
				}
			
				// Signals the UI once the gauge is full, or at once when there is no enemy.
				UIController.Instance.BattleReady ();
			
				yield return null;
		}
		
		/// <summary>
		/// バトル開始
		/// </summary>
		public void BattleStart ()
		{
				isBattle = true;
				myAppData.IsContinueJewel = false;
			
				// In a tutorial battle the items stay locked here; GenerateBattleItem unlocks them
				// when the bomb is chosen.
				if (!isTutorialBattle) {
						isItemLock = false;
				}

				//敵を動かす
				if (emCtrl != null) {
						emCtrl.MoveStart ();
				}

				UIController.Instance.BattleStart (isTutorialBattle);			
		}
	
		/// <summary>
		/// バトル結果
		/// </summary>
		public void BattleResult ()
		{			
				//敵を止める
				emCtrl.MoveEnd ();
			
				// BattleResult needs emCtrl to be set, because it stops the enemy and reads
				// IsDead, IsItemKill and KillFloor from it.
				isBattle = false;
				CrazyTower.GameSpeed = 1.0f;
				myAppData.IsContinueJewel = false;

				// Attack counts every finished battle, won or lost.
				score.Attack = score.Attack + 1;

				//猛者の獲得アイテムの初期化
				getItemIndex = -1;
				// Clears the reward outputs so the result panels don't show the previous battle's
				// item or floor.
				getItemId = string.Empty;
			
				//倒した階の初期化
				mKillFloor = -1;
			
				//ビクトリー
				if (emCtrl.IsDead) {

						isVictory = true;

						//アイテム獲得
						for (int i = 0; i < 4; i++) {
								// Awards the first floor slot whose flag is 0 and whose item isn't
								// "none", then flags it 1. Only one slot is awarded per win. For
								// example, flags [1,0,0,0] with items [a,b,none,d] award slot 1,
								// which is "b".
								if (score.CrazyMenuList [i] == 0 && missionData.ItemId [i] != "none") {
										score.CrazyMenuList [i] = 1;
									
										//入手アイテムのIDを取得する　エリアパーツIDまたはパーツIDが設定されている
										getItemId = missionData.ItemId [i];//i=階の透明アイテムのインデックス
										getItemIndex = i;//i=階の透明アイテムのインデックス
										break;
								}
						}

						// Coins are paid for the win count before it is incremented.
						myAppData.AddCoin (missionData.GetCoin (score.Win), false, true);
						myAppData.AddJewel (missionData.Jewel, -40, true, true);
					
				 		// Raising Win moves the next battle to the next enemy index and, past 3,
				 		// raises the power-up rate.
				 		score.Win = score.Win + 1;	
	
						//投販機で倒していたら
						if (!emCtrl.IsItemKill) {
								//タワーパワーを変化させる
								AvatarManager.FloorTensionUp (emCtrl.KillFloor);
								// Tower tension and KillFloor are set only when IsItemKill is
								// false.
								mKillFloor = emCtrl.KillFloor;
						}
				 
				} else {
						//敗北
						isVictory = false;
					
						//負け回数
						score.Lose = score.Lose + 1;
						// A lost type 3 mission still pays GetCoin(0) coins.
						if (missionData.Type == 3) {
								myAppData.AddCoin (missionData.GetCoin (0), false, true);
						}
				}

				// Saves the score after Attack, Win or Lose and CrazyMenuList have all been
				// updated.
				CrazyTowerDatabaseHelper.Instance.InsertBattleInfo (score);
				
				//リミテッドミッション以外はGoeParts or AvatorPartsを取得する
				if (!string.IsNullOrEmpty(getItemId)) {
						// ItemType 0 updates the floor, ItemType 1 unlocks an avatar part, and any
						// other type grants nothing here.
						if (missionData.ItemType[getItemIndex] == 0) {
								//BriterenPartsのみ追加する
								FloorManager.FloorUpdateFromBattle(missionData.Id, getItemIndex);
						} else if (missionData.ItemType[getItemIndex] == 1) {
								//AvatorPartsを追加する
								AvatarPartsManager.Instance.UnLockParts(getItemId);
						}
				}
				
				//UIコントローラへ
				UIController.Instance.BattleResult ();
			
				if (isVictory) {
						UIController.Instance.CallMenu ("BattleWinPanel", missionData.Id, true);
				} else {
						UIController.Instance.CallMenu ("BattleLosePanel", missionData.Id, true);
				}
				
				
		}
	
		/// <summary>
		/// 終幕戦終了
		/// </summary>
		public void BattleEnd ()
		{
				// BattleEnd undoes BattleSettings: it re-enables input, returns to normal mode and
				// the main BGM, destroys the enemy and releases its bundle.
				ApplicationDataManager.PlayBGM(ETrack.eMainBGM);
				
				isBattle = false;
				CrazyTower.GameSpeed = 1.0f;
				myAppData.IsContinueJewel = false;
			
				InfMobileInputManager.Instance.Enable ();
				UIController.Instance.BattleEnd ();
			
				emCtrl.Destroy ();
				emObject = null;

				//敵データの開放
				BriterenPatchManager.Instance.ReleaseAssetBundleObject(null, assetName);
				
				BriterenPatchManager.Instance.ReleaseAssetBundleObject(null, assetName);
				// Clearing the name stops a later call from releasing the same bundle.
				assetName = string.Empty;
			
				if (enemyFood != null) {
						enemyFood.Hide (true);
				}
				myAppData.IsPause = false;
			
				//通常モード
				myAppData.SetNormalMode ();
			
				//自動取り込みイベントを再開
				if (!isTutorialBattle) {
						LuckyTimeController.Instance.Pause (false);
				}
			
				//チュートリアルバトルの終了
				isTutorialBattle = false;

				// Frees assets that nothing references any more now that the enemy is gone.
				StartCoroutine(UnLoadResources());

				// The build button is hidden when the tower isn't at its maximum dimension, or
				// when the dimension is above 5 and the floor count exceeds MaxFloorPerDim.
				// Otherwise it is shown.
				if ((MoveTowerDimension.Instance.CurrentDimension > 5	&& 
							FloorManager.FloorCount >= Constants.TowerDimension.MaxFloorPerDim + 1) ||
						MoveTowerDimension.Instance.CurrentDimension != MoveTowerDimension.Instance.MaxDimension) {
					RoofController.Instance.HideBuildButton();
				}
				else {
					RoofController.Instance.ShowBuildButton ();
				}
		}
		
		private IEnumerator UnLoadResources() {
				yield return Resources.UnloadUnusedAssets();				
		}
	
		/// <summary>
		/// バトルコンティニュー
		/// </summary>
		public void BattleContinue ()
		{
				// Items stay locked while the continue prompt is open. ContinueProduction's
				// BattleReStart unlocks them.
				isItemLock = true;
				myAppData.IsContinueJewel = true;
			
				// A tutorial battle offers no continue and is ended through the TutorialManager
				// instead.
				if (isTutorialBattle) {
						//チュートリアルとして戦闘を中止する
						TutorialManager.Instance.TutorialBattleEnd (false);
						return;
				}
			
				//ジュエル消費で戦闘の続開
				UIController.Instance.BattleContinue ();
			
				//ポップアップ
				PopUpData popData = PopUpLibrary.GetData ("BattleContinue");
				if (popData != null) {
						string title = LanguageLibrary.GetText (popData.Title);
						// The prompt text gets mNeedJewel, which is 10, filled into its
						// placeholder.
						string text = string.Format (LanguageLibrary.GetText (popData.Text), mNeedJewel);
						// The popup is stored so that the Tap handlers can branch on its No.
						popup = UIController.Instance.CallPopUp (title, text, popData.Icon, this, true);
				}
				return;
		}
	
		/// <summary>
		/// ポップアップを進める
		/// </summary>
		public void TapPopUpNextButton ()
		{	
				if (popup != null) {
				
						popup.Hide (true);
						int no = popup.No;
						popup = null;
				
						// Number 0 pays 10 jewels and plays the continue sequence. If the player
						// has too few jewels, the insufficient-jewel popup is shown and becomes
						// the active popup.
						if (no == 0) {
								//ジュエル消費でコンティニュー（戦闘続開）
								if (myAppData.IsSubJewel (mNeedJewel)) {
										myAppData.AddJewel (-mNeedJewel, 6, true, true);
										UIController.Instance.HideMenuBar (true);
										myAppData.IsContinueJewel = false;
										StartCoroutine (ContinueProduction ());
								} else {
										//ジュエル不足
										popup = UIController.InsufficientJewel (1, this);
										popup.Hide (false);
								}
						} else if (no == BombFixedDamage) {
								//エレベーターの待機に戻る
								StartCoroutine ("EnemyCreate");
						} else {
								//ジュエルショップ
								UIController.Instance.HideEnemyGauge (true);
								// Any other number opens the jewel shop with the enemy gauge
								// hidden.
								UIController.Instance.CallMenu ("JewelMenuPanel", 1, true, false, true);
						}
				}
		}	
	
		/// <summary>
		/// ポップアップで戻る
		/// </summary>
		public void TapPopUpBackButton ()
		{
				if (popup != null) {
							
						int no = popup.No;
				
						// Number 0 aborts the battle through the enemy, and number 101 only closes
						// the popup. Any other unhandled number closes it and reopens the continue
						// prompt by calling BattleContinue again.
						if (no == 0) {
								//戦闘中止
								popup.Hide (true);
								popup = null;
								if (emCtrl != null) {
										emCtrl.BattleEnd (false);
								}
						} else if (no == BombFixedDamage) {
								//初期ポップアップメニューに戻る
								popup.Hide (true);
								popup = null;
							
								//バトル準備画面に戻る
								if (uiBattleInfoController != null) {
										uiBattleInfoController.FailureInitBattle ();
								}			
						} else if (no == 101) {
								//何もしない
								popup.Hide (true);
								popup = null;
						} else {
								popup.Hide (true);
								popup = null;
									
								//バトルコンティニュー
								BattleContinue ();	
						}
				}
		}
	
		/// <summary>
		/// ポップアップを中止する
		/// </summary>
		public void TapPopUpCloseButton ()
		{
				// Closing a popup is handled exactly like pressing back.
				TapPopUpBackButton ();	
		}

		/// <summary>
		/// コンティニューの準備
		/// </summary>
		private IEnumerator ContinueProduction ()
		{	
				//アームを動かす
				if (arm != null) {
						// The arm attack plays first, the sequence waits for IsHit, and the arm
						// then switches to its looping idle animation.
						arm.Reset ();
						arm.PlayAnimation ("Arm_atack", 1.0f, WrapMode.Once);	//アーム出現,敵のHPのゲージが増えてからアニメーション再生
					
					while (!arm.IsHit) {
						yield return null;
					}
						
						arm.PlayAnimation ("Arm_wait", 1.0f, WrapMode.Loop);
				}

				//敵にbetle_continue
				if (emCtrl != null) {
						// Tells the enemy to resume, then polls each frame until it reports
						// moving.
						emCtrl.BattleContinue ();
				}
			
				//必ず移動状態になるまで待つ
				while (!emCtrl.IsMove) {
						yield return null;
				}
			
				// The battle UI and item unlock come back only after the enemy is moving again.
				BattleReStart ();

				yield return null;
		}
	
		/// <summary>
		/// バトルのロストからの再開
		/// </summary>
		private void BattleReStart ()
		{
				if (enemyFood != null) {
						//エサ表示
						enemyFood.Hide (false);
				}
		
				// Unlocks items whether or not this is a tutorial battle.
				isItemLock = false;
			
				UIController.Instance.BattleStart (isTutorialBattle);
		}
	
		/// <summary>
		/// アイテム獲得のフラグが立っていたら生成する
		/// </summary>
		public bool GenerateBattleItem (int type, int cost)
		{
				//バトル準備中かつロックがかかっている時はバトル前にアイテムを選ばれても無効
				if (isItemLock) {
						// While items are locked, a normal battle refuses every item. A tutorial
						// battle goes on to the cost check, and a type 3 item also unlocks all
						// four item slots. The pause check applies only when items are unlocked.
						if (isTutorialBattle) {
								if (type == 3) {
										UIBattleItem item = UIController.Instance.BattleItem;
										for (int i = 0; i < 4; i++) {
												item.UnLock (i);
										}
										isItemLock = false;
								}
						} else {
								return false;
						}
				} else if (myAppData.IsPause) {
						return false;
				}

				// The cost is checked before any spawn, so a refused item costs nothing. For
				// example, the tutorial pool of 25 with a cost of 25 leaves 0.
				if (!IsSubItemCost (cost)) {
						return false;
				}
			
				SubItemCost (cost);
								
				// The item falls onto the enemy through BattleItemController, and its landing
				// calls ItemEffect with the same type.
				GameObject itemPrefab = Instantiate (Resources.Load ("BattleRes/BattleItem", typeof(GameObject))) as GameObject;
				if (itemPrefab != null) {
						BattleItemController itemCtrl = itemPrefab.GetComponent<BattleItemController> ();
						if (itemCtrl != null) {
								itemCtrl.InitSetting (emCtrl.transform.position, type);
						}
				}
			
				//チュートリアルバトル時
				if (isTutorialBattle) {
						TutorialManager.Instance.EndTutorial ();
				}
			
				return true;
		}
	
		/// <summary>
		/// バトルアイテムの効果
		/// </summary>
		public void ItemEffect (int type)
		{
				// The types match BattleItemController's sprites: 0 net (slow), 1 poison, 2 pot
				// (fall) and 3 bomb (damage).
				switch (type) {
				
						case 0:
								emCtrl.SpeedDown ();
								BriterenSoundManager.playSe (seNet, 1.0f, 1.0f, false, 1);
								break;
						case 1:
								emCtrl.Poison ();
								BriterenSoundManager.playSe (sePoison, 1.0f, 1.0f, false, 1);
								break;
						case 2:
								emCtrl.Fall ();
								BriterenSoundManager.playSe (sePot, 1.0f, 1.0f, false, 1);
								break;
						case 3:
								{
									// The bomb always deals 100 damage, except that in debug after
									// the tutorial it deals the enemy's full max HP.
									int damage = BombFixedDamage;
									if (isDebug && TutorialManager.IsFinishBattleTutorial()) {
											//一撃で倒す
											damage = emCtrl.MaxHitPoint;
									}					
									emCtrl.ItemDamage (damage);
									
									BriterenSoundManager.playSe (seBomb, 1.0f, 1.0f, false, 1);
								}
								break;
						default:
								// Unknown types only log a warning and change nothing.
								Debug.LogWarning ("Non Battle Item Type: " + type);
								break;
				}
		}	
	
		public void CheckTutorial (int floor)
		{
				//チュートリアル戦を経由
				if (isTutorialBattle) {
						TutorialManager.Instance.UpdateTutorialBattle (floor);
				}
		}
	
		/// <summary>
		/// エネミーのIDを取得
		/// </summary>
		/// <returns>
		/// エネミーのID
		/// </returns>
		public int GetenemyIdFromMissionData (MissionData data)
		{
				// A null mission returns -1.
				if (data == null) {
						return -1;	
				}
					
				// This overwrites the score field with the queried mission's score, which changes
				// what GetMissionIndex and later battle steps read.
				score = CrazyTowerDatabaseHelper.Instance.SelectBattleInfo (data.Id);

				if (score == null) {
						Debug.LogError ("Mission BattleScoreData: " + missionData.Id);	
				}
				
				int index = 0;
				
				// Uses the same clamp as GetEnemyId: wins 0 to 3 map directly, and four or more
				// wins map to 3.
				if (score.Win < 4) {
						index = score.Win;
				} else {
						index = 3;
				}
			
				return data.EnemyId [index];
		}
	
	
		public void CallPopUpMenu (Constants.PatchPopupState popupState)
		{
				// Only the confirm and error states open a popup. Any other state leaves the
				// current popup unchanged.
				if (popupState == Constants.PatchPopupState.PPS_PATCH_CONFIRM) {
						popup = UIController.Instance.CallPopUp("PatchContentsStart", this, true, (int) popupState, true);
				} else if (popupState == Constants.PatchPopupState.PPS_PATCH_ERROR) {
						popup = UIController.Instance.CallPopUp("PatchContentsError", this, false, (int) popupState, true);
				}
		}
	
		public MissionData GetMissionData ()
		{
			if (missionData == null)
				return null;
			
			return missionData;
		}
	
		public int GetMissionIndex ()
		{
			if (score == null)
				return 0;
			
			// Uses the same enemy-index clamp, and returns 0 before any score is loaded.
			int index = score.Win < 4 ? score.Win : 3;
				
			return index;
		}
	
}
