/*
 * Runs a shop panel that sells five fixed avatars for jewels. Init reads the ids of avatars
 * already bought from the database, marks each slot as sold out or shows its price, and wires each
 * unsold button to Press0 through Press4 by method name. The first Init also starts a coroutine
 * that builds each slot's AvatarData and places an animated avatar in that slot's container.
 * Pressing an item opens a confirmation popup; confirming either buys the avatar for the current
 * floor or switches to an insufficient-jewel popup, whose confirm opens the jewel shop. The public
 * arrays and the five-entry private arrays are indexed in parallel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIQuararixAvatarPanel : UISubController
{
	public SpriteText[] ItemName			= null;
	public SpriteText[] ItemJewels			= null;
	public tk2dSprite[] JewelIcons			= null;
	public UIButton[] ItemButtons			= null;
	public GameObject[] ItemContainers		= null;
	
	/// <summary>
	/// Combined with quararixSeqNum and a name, this forms the ids matched against bought avatars,
	/// e.g. "COWORK_" + "1" + avatarNames[0].
	/// </summary>
	private readonly string quararixLastNameIdPrefix	= "COWORK_";
	private readonly int quararixSeqNum				= 1;
	
	/// <summary>
	/// The coroutine fills this array, and TapPopUpNextButton reads it at curAvatarIndex, so a
	/// purchase uses whatever data has been loaded for that slot.
	/// </summary>
	private AvatarData[] quararixAvatarDataList = new AvatarData[5];
	private string[] avatarNames	= new string[5]{"Putin","Kirenenko","Amuroch", "Zrzolov", "ZrzolovsMen",};
	private int mFloorId			= -1;
	private int curAvatarIndex		= -1;
	/// <summary>
	/// Each price is shown on its item, inserted into the popup text, and checked and then deducted
	/// on purchase.
	/// </summary>
	private int[] ItemPrice			= new int[5] {200, 200, 200, 50, 10};
	
	/// <summary>
	/// PressItem sets this when it opens the popup, and every popup button clears it, so a confirm
	/// only acts after an item press.
	/// </summary>
	private bool TapCheckFlag { get; set; }
	/// <summary>
	/// The coroutine resets this to false on a load failure, so the next Init starts avatar loading
	/// again.
	/// </summary>
	private bool isInited = false;
	
	public override void Init()
	{
		// This floor id is captured at Init and later passed to AddAvatar.
		mFloorId = UIController.Instance.CurrentID;
		
		List<string> boughtAvatarIdList = CrazyTowerDatabaseHelper.Instance.SelectCoworkAvatarIdList();
		
		if ( null == boughtAvatarIdList )
			boughtAvatarIdList = new List<string>();
		
		List<bool> boughItemFlg = null;
		if ( null != boughtAvatarIdList )
		{
			boughItemFlg = new List<bool>();
			for ( int i = 0; i < avatarNames.Length; ++i )
			{
				boughItemFlg.Add(false);
				
				string curCoworkStr = quararixLastNameIdPrefix + quararixSeqNum.ToString() + avatarNames[i];
				for ( int j = 0; j < boughtAvatarIdList.Count; ++j )
				{
					if ( curCoworkStr == boughtAvatarIdList[j] )
					{
						boughItemFlg.Insert( i, true );
					}
				}
			}
		}
		
		// The loop runs to ItemJewels.Length but indexes boughItemFlg, ItemPrice and JewelIcons
		// with the same i, so each must be at least that long.
		if ( null != ItemJewels && null != JewelIcons )
		{
			for ( int i = 0; i < ItemJewels.Length; ++i )
			{
				if ( boughItemFlg[i] )
				{
					ItemJewels[i].Text = LanguageLibrary.GetText("SaleOut");
					ItemJewels[i].SetAnchor(SpriteText.Anchor_Pos.Middle_Center);
					ItemJewels[i].SetCharacterSize(0.08f);
					JewelIcons[i].Hide(true);
				}
				else
				{
					ItemJewels[i].Text = ItemPrice[i].ToString();
					ItemJewels[i].SetAnchor(SpriteText.Anchor_Pos.Middle_Left);
					ItemJewels[i].SetCharacterSize(0.10f);
					JewelIcons[i].Hide(false);
				}
			}
		}
		
		if ( null != ItemButtons )
		{
			for ( int i = 0; i < ItemButtons.Length; ++i )
			{
				if ( boughItemFlg[i] )
				{
					ItemButtons[i].controlIsEnabled = false;
				}
				else
				{
					ItemButtons[i].controlIsEnabled = true;
					ItemButtons[i].scriptWithMethodToInvoke = this;
					// The button calls the method by its name, e.g. i = 2 gives "Press2", so only
					// indexes 0 to 4 have handlers.
					ItemButtons[i].methodToInvoke = "Press" + i;
				}
			}
		}
		
		// Labels and buttons are refreshed on every Init, but the avatars are built only until one
		// full load has started.
		if ( isInited )
			return;
		
		DisplayQuararixAvatars();
		
		isInited = true;
	}
	
	private void DisplayQuararixAvatars()
	{
		StartCoroutine("DisplayQuararixAvatarsCoroutine");
	}
	/// <summary>
	/// Each slot loads the same bundle path and polls every 0.01 s until it is done.
	/// </summary>
	private IEnumerator DisplayQuararixAvatarsCoroutine()
	{
		int parentLayer = this.gameObject.layer;
		
		for ( int i = 0; i < ItemButtons.Length; ++i )
		{
			#region Load the bundle object for employ panel
			string path				= "P_Avatar:Avatar";
			BriterenPatchManager.Instance.LoadAssetBundleObject(this.gameObject, path, false, false);
			while(!BriterenPatchManager.Instance.IsDoneAssetBundleObject(path)) yield return new WaitForSeconds(0.01f);
			// Any failed load or missing asset stops the remaining slots and clears isInited.
			BriterenPatchManager.ResultCode resultCode = BriterenPatchManager.Instance.CheckAssetBundleObject(path);
			if(resultCode == BriterenPatchManager.ResultCode.Success)
			{
				var assetObject = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, path) as GameObject;
				if(assetObject != null)
				{
					// CREATE THE OBJECT
					var obj = Instantiate(assetObject, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
					
					// DISPLAY THE AVATAR
					quararixAvatarDataList[i]					= VIPLibrary.GetData( avatarNames[i] );
					// The AvatarData from VIPLibrary then has its name ids overwritten: "COWORK_1"
					// as the last name and the entry from avatarNames as the first name.
					quararixAvatarDataList[i].LastNameId			= quararixLastNameIdPrefix + quararixSeqNum.ToString();
					quararixAvatarDataList[i].FirstNameId		= avatarNames[i];
					
					if ( null != ItemName[i] )
					{
						if (LibraryManager.IsJapaneseLanguage())
						{
						    ItemName[i].Text = quararixAvatarDataList[i].AvatarNameJ;
						}
						else
						{
						    ItemName[i].Text = quararixAvatarDataList[i].AvatarNameE;
						}
					}
					
					var avatarCtrl = obj.GetComponent<AvatarController>();
					avatarCtrl.SetSprite(quararixAvatarDataList[i], Color.white, true, false);
					avatarCtrl.Setup(quararixAvatarDataList[i].AvatarId, quararixAvatarDataList[i], true, "Default");
					
					// SET PARAMETERS
					obj.transform.parent			= ItemContainers[i].transform;
					obj.transform.localPosition		= new Vector3(-0.4f, -0.09f, -0.17f);
					// The whole instantiated hierarchy takes the panel's layer.
					this.MoveToLayer( obj.transform, parentLayer );
					
					// SET ANIMATION
					obj.animation.enabled			= true;
					obj.animation.Play("wait");
				}
				else
				{
					isInited = false;
					yield break;
				}
			}
			else
			{
				isInited = false;
				yield break;
			}
			#endregion
		}
	}
	
	/// <summary>
	/// Recurses through every descendant of root.
	/// </summary>
	private void MoveToLayer(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		foreach (Transform child in root)
		{
			this.MoveToLayer(child, layer);
		}
	}
	
	private void Press0(){ PressItem(0); }
	private void Press1(){ PressItem(1); }
	private void Press2(){ PressItem(2); }
	private void Press3(){ PressItem(3); }
	private void Press4(){ PressItem(4); }
	private void PressItem(int index){
		PopUpData pData = PopUpLibrary.GetData("UseJewel");
		if(pData == null) return;
		
		if ( index < 0 || ItemJewels.Length < index )
			return;
		
		curAvatarIndex = index;
		
		string text = LanguageLibrary.GetText(pData.Title);
		// The price fills the localized message's format placeholder.
		string mess = string.Format(LanguageLibrary.GetText(pData.Text), ItemPrice[index]);
		popup.Setup(text, mess, pData.Icon, this, true, 0, false);
		// No 0 marks the purchase confirmation; TapPopUpNextButton treats any other value as the
		// jewel-shop prompt.
		popup.No = 0;
		popup.Hide(false);
		
		TapCheckFlag = true;
	}
	
	public override void Close()
	{
	}
	
	public override void End()
	{
	}
	
	protected override void TapPopUpNextButton()
	{
		ApplicationData appData = ApplicationDataManager.AppData;
		popup.Hide(true);
		
		if(popup.No == 0)
		{
			if ( !TapCheckFlag )
				return;
			else
			{
				// Jewels are deducted only after AddAvatar reports success, and EndMenu(-1) then
				// closes the menu.
				if ( appData.IsSubJewel( ItemPrice[curAvatarIndex] ) )
				{
					if ( AvatarManager.Instance.AddAvatar( mFloorId, false, false, string.Empty, quararixAvatarDataList[curAvatarIndex] ) == true)
					{
						appData.AddJewel(-ItemPrice[curAvatarIndex], 94, true, true);
						EndMenu(-1);
					}
					else
					{
						//MEMO:アイテム
					}
				}
				else
				{
					//MEMO:オタマジャクシが足りません
					popup = UIController.InsufficientJewel(0,this);
					popup.Hide(false);
					// Setting No to 1 makes the next confirm open JewelMenuPanel.
					popup.No = 1;
				}
			}
		}
		else
		{
			//ショップ開でオーーーぷん！
			UIController.Instance.CallMenu("JewelMenuPanel" ,0, true , false, true , null );
		}
		
		// The early return when TapCheckFlag is false skips this line, but the flag is already
		// false in that case.
		TapCheckFlag = false;
	}
	
	/// <summary>
	/// Dismissing the popup discards the pending purchase.
	/// </summary>
	protected override void TapPopUpBackButton()
	{
		popup.Hide(true);
		TapCheckFlag = false;
	}
	
	/// <summary>
	/// Has the same effect as the back button.
	/// </summary>
	protected override void TapPopUpCloseButton()
	{
		popup.Hide(true);
		TapCheckFlag = false;
	}
}
