/*
 * Groups the battle item panel: a cost gauge, four item buttons and the frame sprite on this
 * object. Awake fills any reference not set in the inspector by looking up fixed child names.
 * Start hides everything, and InitSetting positions and scales the panel, initialises each child
 * with its type number and shows it. The type numbers are shared by InitSetting, GetGameObject and
 * UnLock: 0 speedDown, 1 poison, 2 floorDown, 3 bomb.
 */
using UnityEngine;

public class UIBattleItem : Layout2D
{
	[SerializeField]private UIBattleItemCost itemCost;
	[SerializeField]private UIBattleItemButton speedDown;
	[SerializeField]private UIBattleItemButton poison;
	[SerializeField]private UIBattleItemButton floorDown;
	[SerializeField]private UIBattleItemButton bomb;
	
	private tk2dSprite mFrame;
	
	public GameObject SpeedDownObject
	{
		get { return speedDown.gameObject; }
	}
	
	public GameObject PoisonObject
	{
		get { return poison.gameObject; }
	}
	
	public GameObject FloorDownObject
	{
		get { return floorDown.gameObject; }
	}
	
	public GameObject BombObject
	{
		get { return bomb.gameObject; }
	}
	
	protected override void Awake(){
		// myTransform is inherited rather than declared here, and base.Awake runs before the child
		// lookups below use it.
		base.Awake ();
		
		if(bomb == null){
			bomb = myTransform.Find("Bomb").GetComponent<UIBattleItemButton>();
		}
		
		if(speedDown == null){
			speedDown = myTransform.Find("SpeedDown").GetComponent<UIBattleItemButton>();
		}
		
		if(floorDown == null){
			floorDown = myTransform.Find("FloorDown").GetComponent<UIBattleItemButton>();
		}
		
		if(poison == null){
			poison = myTransform.Find("Poison").GetComponent<UIBattleItemButton>();
		}
		
		if(itemCost == null){
			itemCost = myTransform.Find("ItemCost").GetComponent<UIBattleItemCost>();
		}
		
		if(mFrame == null){
			mFrame = GetComponent<tk2dSprite>(); // メインのコマンドのフレームがUIBattleItemについているので取得
		}
		
	}
	
	void Start () {
		Hide (true);
	}
	
	public void InitSetting(){
		// 座標設定
		SetPoint (UIController.Instance.UICamera);
		
		// サイズ設定
		SetScale ();
		
		itemCost.InitSetting ();
		
		speedDown.InitSetting(0);
		poison   .InitSetting(1);
		floorDown.InitSetting(2);
		bomb.InitSetting(3);
		Hide(false);
	}
	
	/// <summary>
	/// Every child and the frame are switched together; none is null-checked, so Awake must have
	/// found them all first.
	/// </summary>
	public void Hide(bool isHidden){
		itemCost.Hide(isHidden);
		bomb.Hide(isHidden);
		speedDown.Hide(isHidden);
		floorDown.Hide(isHidden);
		poison.Hide(isHidden);
		mFrame.Hide(isHidden);
	}
	
	/// <summary>
	/// Returns null for any type outside 0 to 3, e.g. GetGameObject(4).
	/// </summary>
	public GameObject GetGameObject(int type){
		GameObject _obj = null;
		switch(type)
		{
		case 0:
			_obj = speedDown.gameObject;
			break;
		case 1:
			_obj = poison.gameObject;
			break;
		case 2:
			_obj = floorDown.gameObject;
			break;
		case 3:
			_obj = bomb.gameObject;
			break;
		default:
			break;
		}
		return _obj;
	}
	
	/// <summary>
	/// Types outside 0 to 3 are ignored without error.
	/// </summary>
	public void UnLock(int type)
	{
		switch(type)
		{
		case 0:
			speedDown.UnLock();
			break;
		case 1:
			poison.UnLock();
			break;
		case 2:
			floorDown.UnLock();
			break;
		case 3:
			bomb.UnLock();
			break;
		default:
			break;
		}
	}
}
