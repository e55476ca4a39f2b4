/*
 * Drives one row of the egg shop list: it loads an egg icon prefab, then fills in the egg's
 * localized name, price, price icon and egg sprite, and reports taps back to the list's owner.
 * InitSetting is the entry point. Its first call starts the LoadEggResorce coroutine, which adds
 * the prefab as a child and then calls InitSettingProcess; once loading has succeeded, later calls
 * go straight to InitSettingProcess. Setup looks up child sprites by path, and some of those sit
 * under the loaded prefab, so it runs only from InitSettingProcess. A tap runs TapSelect, which
 * starts the owner's "BuyButton" coroutine with this row's egg data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBuyMonsterMenu : MonoBehaviour
{
	private Transform myTransform;
	private UISpriteGroupButton mSpriteGroup;
	private UIListButton button;
	private tk2dSprite mFrame;
	public tk2dSprite quararixIcon;
	private tk2dSprite mEggIcon;
	private tk2dSprite mStrawIcon;
	private tk2dSprite mPriceIcon;
	private SpriteText mPriceValue;
	private SpriteText mNameLabel;
	public static readonly string coinIconName = "coin_big";
	public static readonly string jewelIconName = "jewel_big";
	/// <summary>
	/// True once Setup has cached the child references; Awake resets it to false.
	/// </summary>
	private bool IsSetup { get; set; }
	private int mIndex;
	private MonoBehaviour mParent;

	private bool IsLoading { get; set; }
	private bool IsLoadComplete { get; set; }

	public MonsterEggData MonsterEggDataInstance { get; set; }
	
	// Use this for initialization
	private void Awake()
	{
		myTransform = transform;
		IsSetup = false;
	}
	
	// Use this for initialization
	private void Setup()
	{
		if(button == null) {
			button = GetComponent<UIListButton>();
		}
		if(mFrame == null) {
			mFrame = myTransform.Find("Frame").GetComponent<tk2dSprite>();
			float x = 0, y = 0;
			mFrame.GetMeshSize(ref x, ref y);
		}
		if(mEggIcon == null) {
			// "EggIcon(Clone)" is the name Unity gives the prefab instance that LoadEggResorce
			// parents under this row, so this lookup works only after a successful load.
			mEggIcon = myTransform.Find("EggIcon(Clone)/EggIcon").GetComponent<tk2dSprite>();
		}
		if(mStrawIcon == null) {
			mStrawIcon = myTransform.Find("EggIcon(Clone)/StrawIcon").GetComponent<tk2dSprite>();
			
		}
		if(mPriceIcon == null) {
			mPriceIcon = myTransform.Find("Price/PriceIcon").GetComponent<tk2dSprite>();
		}
		if(mPriceValue == null) {
			mPriceValue = myTransform.Find("Price/PriceValue").GetComponent<SpriteText>();
		}
		if(mNameLabel == null) {
			mNameLabel = myTransform.Find("NameLabel").GetComponent<SpriteText>();
			// Placeholder text; InitSettingProcess overwrites it with the egg's localized name.
			mNameLabel.Text = LanguageLibrary.GetText("MonsterEgg");
		}
		IsSetup = true;
	}
	
	public void InitSetting(int index, MonsterEggData data, MonoBehaviour script)
	{
		// Calls made while a load is in flight are dropped, not queued; the pending load finishes
		// with the arguments it started with.
		if(IsLoading) { return; }

		if (!IsLoadComplete) { StartCoroutine(LoadEggResorce(index, data, script)); }
		else { InitSettingProcess(index, data, script); }
	}

	// Use this for initialization
	public void InitSettingProcess(int index, MonsterEggData data, MonoBehaviour script)
	{
		if(data == null) {
			return;
		}
		if(!IsSetup) {
			Setup();
		}
		// Skips a refresh when the same egg is already shown. The eAny type is the exception,
		// because its price changes once the egg ID is recorded as bought.
		if(MonsterEggDataInstance != null && MonsterEggDataInstance.ID == data.ID && MonsterEggDataInstance.CostType != (int)MonsterEggData.EPriceType.eAny) {
			return;
		}
		mIndex = index;
		MonsterEggDataInstance = data;
		mParent = script;
		if(button != null) {
			button.scriptWithMethodToInvoke = this;
			button.methodToInvoke = "TapSelect";
		}
		
		if(LibraryManager.IsJapaneseLanguage()) {
			mNameLabel.Text = MonsterEggDataInstance.NameJ;
		}
		else if(LibraryManager.IsKoreanLanguage()) {
			mNameLabel.Text = MonsterEggDataInstance.NameK;
		}
		else {
			mNameLabel.Text = MonsterEggDataInstance.NameE;
		}
		// Stays 0, with the icon left unchanged, for any cost type not handled below.
		int pirce = 0;
		if(MonsterEggDataInstance.CostType == (int)MonsterEggData.EPriceType.eCoin) {
			mPriceIcon.spriteId = mPriceIcon.GetSpriteIdByName(coinIconName);
			pirce = MonsterEggDataInstance.Cost;
		}
		else if(MonsterEggDataInstance.CostType == (int)MonsterEggData.EPriceType.eJewel) {
			mPriceIcon.spriteId = mPriceIcon.GetSpriteIdByName(jewelIconName);
			pirce = MonsterEggDataInstance.Cost;
		}
		else if(MonsterEggDataInstance.CostType == (int)MonsterEggData.EPriceType.eAny) {
			// For eAny, the first purchase costs jewels (Cost) and any later one costs coins
			// (Cost2). This matches how the controller charges.
			if(IsBuyEgg(data.ID)){
				mPriceIcon.spriteId = mPriceIcon.GetSpriteIdByName(coinIconName);
				pirce = MonsterEggDataInstance.Cost2;
			} else {
				mPriceIcon.spriteId = mPriceIcon.GetSpriteIdByName(jewelIconName);
				pirce = MonsterEggDataInstance.Cost;
			}
		}
		
		if (TutorialManager.IsLockBreeding()) {
			mPriceValue.Text = LanguageLibrary.GetText("MonsterEggFreePrice");
		}
		else {
			// "#,0" adds group separators, so 12500 becomes "12,500" (the separator depends on the
			// current culture) and 0 stays "0".
			mPriceValue.Text = string.Format("{0:#,0}", pirce);
		}
		mEggIcon.spriteId = mEggIcon.GetSpriteIdByName(MonsterEggDataInstance.TextureName);
		
		if(quararixIcon != null) {
			if(data.FunctionType == (int)MonsterEggData.EFunctionType.eQuararixeg) {
				quararixIcon.Hide(false);
			}
			else {
				quararixIcon.Hide(true);
			}
		}
	}
	
	void TapSelect()
	{
		if(mParent != null) {
			// Starts a coroutine by method name on the owner, so the owner needs a method called
			// BuyButton that takes a MonsterEggData.
			mParent.StartCoroutine("BuyButton", MonsterEggDataInstance);
		}
	}

	public IEnumerator LoadEggResorce(int index, MonsterEggData data, MonoBehaviour script)
	{
		IsLoading = true;
		
		IsLoadComplete = false;
		string path = "P_EggResorce:EggIcon";
		BriterenPatchManager.Instance.LoadAssetBundleObject(gameObject, path, false, true);
		// Polls once per frame, at end of frame, until the patch manager reports the bundle object
		// as done.
		while(!BriterenPatchManager.Instance.IsDoneAssetBundleObject(path)) {
			yield return new WaitForEndOfFrame();
		}
		BriterenPatchManager.ResultCode resultCode = BriterenPatchManager.Instance.CheckAssetBundleObject(path);
		// If the load fails or returns no object, IsLoadComplete stays false and nothing is filled
		// in. The next InitSetting call then tries the load again.
		if(resultCode == BriterenPatchManager.ResultCode.Success) {
			GameObject assetObject = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, path) as GameObject;
			if (assetObject != null) {
				GameObject eggIconObject = Instantiate(assetObject) as GameObject;
				eggIconObject.transform.parent = myTransform;
				eggIconObject.transform.localPosition = new Vector3(-0.3f, -0.1f, -0.1f);
				eggIconObject.transform.localRotation = Quaternion.identity;
				eggIconObject.transform.localScale = new Vector3(1.0f,1.0f,1.0f);

				IsLoadComplete = true;
				InitSettingProcess(index, data, script);
			}
		}	
		IsLoading = false;
	}
	
	bool IsBuyEgg(int id)
	{
		// Purchased egg IDs are stored as strings, so the int ID is compared through ToString().
		List<string> dataIdList = CrazyTowerDatabaseHelper.Instance.SelectEggIds();
		foreach (string dataId in dataIdList) { if(id.ToString() == dataId){ return true; } }
		return false;
	}
}
