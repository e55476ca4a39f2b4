/*
 * Drives the battle item cost gauge. Once InitSetting has run, each unpaused frame adds one point
 * to the shared BattleController.ItemCost every chargeTime seconds of game-speed-scaled time, up
 * to a cap. It then eases the gauge toward the new fill and prints the cost. InitSetting reads the
 * cost and charge levels from ApplicationData to pick the cap, gauge scale, charge time and icon
 * sprites.
 */
using UnityEngine;

public class UIBattleItemCost : MonoBehaviour
{	
	private Transform myTransform;			// Transformを格納
	private ApplicationData myAppData;
	
	[SerializeField]tk2dSprite labelSprite;
	[SerializeField]tk2dSprite armIcon	;	// たくさんの手のイメージ
	[SerializeField]tk2dSprite tankIcon	;	// タンクのイメージ
	
	// ゲージ設定
	[SerializeField]UIGauge 	  gauge;
	[SerializeField]SpriteText    label;

	// 溜まっていくためのTimer
	private float deltaTime;
	/// <summary>
	/// Update does nothing until InitSetting sets this, so the level-based values are in place
	/// first.
	/// </summary>
	private bool isInit;	// 初期化が始まっているかどうか
	
	/// <summary>
	/// Both arrays are indexed by BattleItemCostLevel - 1, so that level must lie in 1 to 5.
	/// </summary>
	private int[] maxItemCost = new int[5] { 100, 100, 100, 100, 100 };
	private float[] scale     = new float[5] { 1f , 1f , 1f , 1f, 1f };
	
	/// <summary>
	/// Indexed by BattleItemChargeLevel - 1; charge level 3 gives 0.8 seconds per point.
	/// </summary>
	public float[] chargeTimes = new float[5] { 1f, 0.9f, 0.8f, 0.7f, 0.6f };	// 溜めるスピードの段階ごとの時間
	private float chargeTime = 1f; // 1ジュエル溜める時間
	
	void Awake()
	{
		myTransform = transform;
		
		if(labelSprite == null){
			labelSprite = myTransform.Find("LabelFrame").GetComponent<tk2dSprite>();
		}
		if(gauge == null){
			gauge = myTransform.Find("Gauge").GetComponent<UIGauge>();
		}
		if(label == null){
			label = myTransform.Find("LabelFrame/ItemCostLabel").GetComponent<SpriteText>();
		}
		if(armIcon == null){
			armIcon = myTransform.Find("ArmIcon").GetComponent<tk2dSprite>();
		}
		if(tankIcon == null){
			tankIcon = myTransform.Find("ArmIcon/TankIcon").GetComponent<tk2dSprite>();
		}
		myAppData = ApplicationDataManager.AppData;
	}
	
	void Start()
	{ 
		Hide (true);
	}
	
	void Update()
	{	
		if(isInit){
			if(myAppData.IsPause){
				return;
			}
			
			// ゲージ
			if(gauge != null && !gauge.IsHidden()){
				// MAXがある
				float maxCost = (float) maxItemCost[myAppData.BattleItemCostLevel-1];
						
				// 時間経過で増加
				if(BattleController.ItemCost < maxCost)
				{
					deltaTime += Time.deltaTime * CrazyTower.GameSpeed;
					// The timer is reset to zero rather than reduced, so time past chargeTime in
					// that frame is dropped.
					if (deltaTime >= chargeTime)
					{
						BattleController.ItemCost ++;
						deltaTime = 0;
					}
				} 
			
				// E.g. 30 points of a 100 cap gives 0.3; the Lerp below moves the gauge only part
				// of the way each frame, so the bar trails the count.
				float itemLevel = BattleController.ItemCost / maxCost; // 現状のレベルをゲージの％に変換する
				float value     = gauge.Value; 	// 現在のゲージのレベルを保存
				
				gauge.Value = Mathf.Lerp(value, itemLevel, Time.deltaTime * CrazyTower.GameSpeed); // 前回の値から今回の値に向かって補間する
			
				// コストの数字
				if(label != null && !label.IsHidden()){
					label.Text = BattleController.ItemCost.ToString();
				}
			}
		}
	}
	
	public void InitSetting(){
		// ゲージの伸び初期化
		int itemLevel = myAppData.BattleItemCostLevel - 1;
		float scaleX = scale[itemLevel];
		gauge.transform.localScale = new Vector3(scaleX, 1f, 1f);
		
		gauge.Value = 0;	// ゲージを初期化
		label.Text  = "0";
		
		chargeTime = chargeTimes[myAppData.BattleItemChargeLevel-1];
		
		// The sprite name carries the level number, e.g. charge level 2 selects btArmIcon2.
		armIcon.spriteId  = armIcon.GetSpriteIdByName("btArmIcon" + myAppData.BattleItemChargeLevel);
		tankIcon.spriteId = tankIcon.GetSpriteIdByName("btTankIcon" + myAppData.BattleItemCostLevel);
		
		isInit = true;
	}
	
	public void Hide(bool isHidden){
		labelSprite.Hide (isHidden);
		gauge.Hide(isHidden);
		label.Hide (isHidden);
		armIcon.Hide (isHidden);
		tankIcon.Hide (isHidden);
	}
}
