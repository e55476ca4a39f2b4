/*
 * Shows a shop page of five cowork avatars, each with a price or a sold-out mark, and sells one
 * for jewels. Init reads the purchased ids from the user database, builds a sold-out flag per
 * slot, and uses those flags to set each price label and button. On the first successful Init, a
 * coroutine loads an animated avatar into each slot. A button tap opens a confirmation popup
 * through PressItem, and TapPopUpNextButton charges the jewels and adds the avatar to the current
 * floor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UICoworkAvatarPanel : UISubController
{
	#region Inspector Variables

	public SpriteText[] ItemJewels;
	public tk2dSprite[] JewelIcons;
	public UIButton[] ItemButtons;	
	public GameObject[] ItemContainers;
	
	#endregion
	
	#region Member Variables

	private bool isInited = false;
	private readonly int coworkSeqNum = 0;
	/// <summary>
	/// Joined with coworkSeqNum and a name to make the stored id, for example "COWORK_" + "0" +
	/// "Ono" gives "COWORK_0Ono".
	/// </summary>
	private readonly string coworkLastNameIdPrefix = "COWORK_";
	
	// Page items price values.
	private int[] ItemPrice = new int[5] {150, 100, 100, 50, 10};
	/// <summary>
	/// Filled by the load coroutine, one entry per slot; a slot whose load failed stays null, and
	/// that entry is what a purchase adds.
	/// </summary>
	private AvatarData[] coworkAvatarDataList = new AvatarData[5];
	private string[] avatarNames = {"Ono", "Kuma", "Nakamura", "Bosatsu", "Pavel"}; 

	private int mFloorId = -1;
	/// <summary>
	/// Records the slot chosen in PressItem so the popup's Yes handler knows which price and avatar
	/// to use.
	/// </summary>
	private int curAvatarIndex = -1;
	
	#endregion
	
	// Initialize ui components's values and informaions.
	public override void Init()
	{
		mFloorId = UIController.Instance.CurrentID;
		// Load aready user purchased avatar datas from user db and display jewel or sale out.
		List<string> avatarDataIdList = CrazyTowerDatabaseHelper.Instance.SelectCoworkAvatarIdList();
		// With an empty list, no id matches and every slot shows its price.
		if(avatarDataIdList == null) avatarDataIdList = new List<string>();
		List<bool> saleOutList = null;
		if(avatarDataIdList != null)
		{
			saleOutList = new List<bool>();
			for (int i = 0; i < avatarNames.Length; i++) {
				saleOutList.Add(false);
				string avatarLastName = coworkLastNameIdPrefix + coworkSeqNum.ToString() + avatarNames[i];
				for(int j = 0; j < avatarDataIdList.Count; j++) {
					if (avatarLastName == avatarDataIdList[j]) {
						saleOutList.Insert(i, true);
					}
				}
				
			}
		}
		
		// Reads saleOutList by the same slot index, so ItemJewels, JewelIcons and ItemPrice must
		// line up slot for slot.
		if(ItemJewels != null && JewelIcons != null)
		{
			//Display sale out/price
			for(int i = 0; i < ItemJewels.Length; i++)
			{
				if(saleOutList[i]) {
					ItemJewels[i].Text = LanguageLibrary.GetText("SaleOut");
					ItemJewels[i].SetAnchor(SpriteText.Anchor_Pos.Middle_Center);
					ItemJewels[i].SetCharacterSize(0.08f);
					JewelIcons[i].Hide(true);
				} else {
					ItemJewels[i].Text = ItemPrice[i].ToString();
					ItemJewels[i].SetAnchor(SpriteText.Anchor_Pos.Middle_Left);
					ItemJewels[i].SetCharacterSize(0.1f);
					JewelIcons[i].Hide(false);
				}
		
			}
		}
		// Assign button events when they are pressed and disable sale out items.
		if(ItemButtons != null)
		{
			for(int i = 0; i < ItemButtons.Length; i++)
			{
				if(saleOutList[i]) {
					ItemButtons[i].controlIsEnabled = false;	
				}
				else {
					ItemButtons[i].controlIsEnabled = true;
					ItemButtons[i].scriptWithMethodToInvoke = this;
					// The button calls the method by name, for example slot 2 becomes "Press2", so
					// Press0 to Press4 must exist.
					ItemButtons[i].methodToInvoke = "Press" + i.ToString();
				}
			}
		}
		
		// Prices and buttons are refreshed on every Init, but avatars are only instantiated once;
		// the coroutine clears isInited on failure, so a later Init tries again.
		if(isInited) return;
		
		DisplayCoworkAvatars();
		
		isInited = true;
		
	}
	
	private void DisplayCoworkAvatars() {
		StartCoroutine("DisplayCoworkAvatarsCoroutine");
	}
	
	private IEnumerator DisplayCoworkAvatarsCoroutine() {
		int parentLayer = gameObject.layer;
		
		// Every slot loads the same bundle path; each slot's look comes from the AvatarData set up
		// below.
		for(int i = 0; i < ItemButtons.Length; i++) {			
			string path = "P_Avatar:Avatar";
			BriterenPatchManager.Instance.LoadAssetBundleObject(gameObject, path, false);

			// Polls every 0.01 seconds until the bundle request has finished.
			while(!BriterenPatchManager.Instance.IsDoneAssetBundleObject(path))
			{
				yield return new WaitForSeconds(0.01f);
			}

			BriterenPatchManager.ResultCode result = BriterenPatchManager.Instance.CheckAssetBundleObject(path);
			if(result == BriterenPatchManager.ResultCode.Success)
			{
				GameObject prefab = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, path) as GameObject;
				if(prefab != null)
				{
					GameObject avatarObject = UnityEngine.Object.Instantiate(prefab, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
					coworkAvatarDataList[i] = VIPLibrary.GetData(avatarNames[i]);
					coworkAvatarDataList[i].LastNameId = coworkLastNameIdPrefix + coworkSeqNum.ToString();
					coworkAvatarDataList[i].FirstNameId = avatarNames[i];
					AvatarController avatarCtrl = avatarObject.GetComponent<AvatarController>();
					avatarCtrl.SetSprite(coworkAvatarDataList[i], Color.white, true);
					avatarCtrl.Setup(coworkAvatarDataList[i].AvatarId, coworkAvatarDataList[i], true, "Default");
					avatarObject.transform.parent = ItemContainers[i].transform;
					avatarObject.transform.localPosition = new Vector3(-0.4f, -0.09f, -0.17f);
					// Applies the panel's layer to the whole hierarchy so the avatar is drawn by
					// the same camera as the panel.
					MoveToLayer(avatarObject.transform, parentLayer);
					avatarObject.animation.enabled = true;
					avatarObject.animation.Play("wait");
				}
				else
				{
					// Stops loading the remaining slots; slots after this one get no avatar and no
					// data.
					isInited = false;
					yield break;
				}
			}
			else
			{
				// Error handling					
				isInited = false;
				yield break;
			}
		}

	}
	
	/// <summary>
	/// Recurses depth-first, setting the layer on every descendant.
	/// </summary>
	private void MoveToLayer(Transform root, int layer) {
		root.gameObject.layer = layer;
		foreach(Transform child in root) {
			MoveToLayer(child, layer);
		}
	}
	
	private void Press0() {
		PressItem(0);
	}
	
	private void Press1() {
		PressItem(1);
	}
	
	private void Press2() {
		PressItem(2);
	}
	
	private void Press3() {
		PressItem(3);
	}
	
	private void Press4() {
		PressItem(4);
	}
	
	private void PressItem(int index)
	{
		PopUpData pud = PopUpLibrary.GetData("UseJewel");
		if(pud == null)
		{
			return;
		}

		if(index < 0 || index > ItemJewels.Length)
		{
			return;
		}
		
		curAvatarIndex = index;
		
		string title = LanguageLibrary.GetText(pud.Title);
		string text = string.Format(LanguageLibrary.GetText(pud.Text), ItemPrice[index]);
		popup.Setup(title, text, pud.Icon, this, true, 0, false);
		// Popup number 0 marks the purchase-confirmation stage for TapPopUpNextButton.
		popup.No = 0;
		popup.Hide(false);
	}
	
	// Close this Menu Panel
	// User event handling for closing
	public override void Close()
	{
		//Nothing to do		
	}
	
	// End this Menu Panel
	// Application's data saving or another..
	public override void End()
	{
		// Nothing to do
	}

	/// <summary>
	/// User event handling on tap items on page1
	/// </summary>
	protected override void TapPopUpNextButton()
	{
		popup.Hide(true);

		if(popup.No == 0)
		{
			ApplicationData appData = ApplicationDataManager.AppData;
			if(appData.IsSubJewel(ItemPrice[curAvatarIndex]) == true)
			{
				// Jewels are only taken after AddAvatar succeeds, so a failed add costs nothing
				// and the menu stays open.
				if(AvatarManager.Instance.AddAvatar(mFloorId, false, false, string.Empty, coworkAvatarDataList[curAvatarIndex]))
				{
					appData.AddJewel(-ItemPrice[curAvatarIndex], 91);
					EndMenu(-1);
				}
			}
			else
			{
				// Insufficient Jewel, Goto Get Jewel Menu
				popup = UIController.InsufficientJewel(0, this);
				popup.Hide(false);
				// Number 1 makes the next Yes tap open the jewel shop instead of retrying the
				// purchase.
				popup.No = 1;
			}
		}
		else
		{
			UIController.Instance.CallMenu("JewelMenuPanel",
										   0,
										   isAdd:true,
										   isCloseBtn:false, isSePlay:true);
		}
	}

	protected override void TapPopUpBackButton()
	{
		popup.Hide(true);
	}

	protected override void TapPopUpCloseButton()
	{
		popup.Hide(true);
	}
}
