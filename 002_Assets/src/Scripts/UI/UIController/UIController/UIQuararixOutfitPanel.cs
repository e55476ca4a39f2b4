/*
 * Shows a fixed list of avatar parts for sale, each row with a title, a jewel price or sold-out
 * label, a button and an icon, and buys one through a confirmation popup. Init starts the
 * icon-loading coroutine and fills the rows through Reset. Reset wires each row's button by name
 * to a PressN method, which records the row in mIndex and opens the popup. Confirming with popup
 * number 0 buys partsId[mIndex] and redraws the rows, or shows the insufficient-jewel popup, whose
 * confirm opens the jewel menu. The UI arrays are indexed in step with partsId, so each needs at
 * least as many entries.
 */
using UnityEngine;
using System.Collections;

public class UIQuararixOutfitPanel : UISubController
{
#region UI
	public Transform[]		itemIcons;
	public SpriteText[]		itemTitles;
	public SpriteText[]		jewelLabels;
	public tk2dSprite[]		jewelIcons;
	public UIButton[]		buttons;
#endregion

#region 初期化
	/// <summary>
	/// Parts ids, one per row; index i here matches index i in every UI array and the Press method
	/// wired to row i.
	/// </summary>
	[SerializeField] private string[] partsId = { "DecoH_Putin", "Putin", "DecoH_Kirenenko", "Kirenenko", "DecoA_Matryoshka" };
#endregion

#region 選択情報
	/// <summary>
	/// Row chosen by the last PressItem, read by TapPopUpNextButton to pick the part to buy; Reset
	/// sets it back to -1.
	/// </summary>
	private int mIndex = -1;
#endregion

#region 初期処理
	/// <summary>
	/// Together with loadingIcon, guards LoadIcon so icons are built under itemIcons once, even if
	/// Init runs again.
	/// </summary>
	public bool loadCompleteIcon;
	public bool loadingIcon;
	
	public override void Init()
	{
		StartCoroutine("LoadIcon");
		Reset();
	}

	/// <summary>
	/// These handlers exist because Reset wires buttons by the name "Press" + i, so only rows 0 to
	/// 4 have one.
	/// </summary>
	private void Press0(){ PressItem(0); }

	private void Press1(){ PressItem(1); }

	private void Press2(){ PressItem(2); }

	private void Press3(){ PressItem(3); }
	private void Press4(){ PressItem(4); }

	private void PressItem(int index)
	{
		// Without the UseJewel popup definition the press does nothing and mIndex keeps its old
		// value.
		PopUpData pData = PopUpLibrary.GetData("UseJewel");
		if (pData == null)
		{
			return;	
		}

		mIndex = index;
		AvatarPartsData data = AvatarPartsManager.Instance.GetAvatarPartsData(partsId[index]);
		if (data != null)
		{
			string text = LanguageLibrary.GetText(pData.Title);
			// The localized text is a format string whose {0} receives the part price, so a price
			// of 300 shows as 300.
			string mess = string.Format(LanguageLibrary.GetText(pData.Text), data.Price);
			popup.Setup(text, mess, pData.Icon, this, true, 0, false);
			// Number 0 marks this popup as the purchase confirmation that TapPopUpNextButton
			// checks.
			popup.No = 0;
			popup.Hide(false);
		}
	}

	public override void Close()
	{
	}
	
	public override void End()
	{
	}
	
	public override void Reset ()
	{
		int length = partsId.Length;
		for (int i = 0; i < length; ++i)
		{
			AvatarPartsData data = AvatarPartsManager.Instance.GetAvatarPartsData(partsId[i]);
			if (data != null)
			{
				itemTitles[i].Text = data.GetName();
				buttons[i].scriptWithMethodToInvoke = this;
				// Row 2, for example, is wired to "Press2".
				buttons[i].methodToInvoke = "Press" + i;
				// Owned parts show a centered sold-out label, no jewel icon and a disabled button.
				if (data.IsBuy)
				{
					buttons[i].controlIsEnabled = false;
					jewelLabels[i].Text = LanguageLibrary.GetText("SaleOut");
					jewelLabels[i].SetAnchor(SpriteText.Anchor_Pos.Middle_Center);
					jewelIcons[i].Hide(true);
				}
				else
				{
					buttons[i].controlIsEnabled = true;
					jewelLabels[i].Text = data.Price.ToString();
					jewelLabels[i].SetAnchor(SpriteText.Anchor_Pos.Middle_Left);
					jewelIcons[i].Hide(false);
				}
			}
			else
			{
				// An id with no parts data shows the raw id and a disabled button with no handler.
				itemTitles[i].Text = partsId[i];
				jewelLabels[i].Text = "0";
				jewelIcons[i].Hide(true);
				buttons[i].scriptWithMethodToInvoke = null;
				buttons[i].methodToInvoke = string.Empty;
				buttons[i].controlIsEnabled = false;
			}
		}
		
		mIndex = -1;
	}
	
	public IEnumerator LoadIcon()
	{
		if (loadCompleteIcon || loadingIcon)
		{
			// 完了済み、または読み込みチェック中ならスキップ
			yield break;
		}
		
		loadingIcon = true;
		
		int length = partsId.Length;
		for (int i = 0; i < length; ++i)
		{
			AvatarPartsData data = AvatarPartsManager.Instance.GetAvatarPartsData(partsId[i]);
			if (data == null)
			{
				continue;
			}
		
			if (itemIcons[i] == null)
			{
				continue;
			}
			
			GameObject instance = null;
			string path;
			
			// Type 2 builds a full avatar from the avatar bundle; types 1, 3 and 4 use one
			// item-icon sprite chosen by the part id.
			if (data.PartsType == 2)
			{
				path = "P_Avatar:Avatar";
				// Polls every 0.01 s until the bundle load finishes; each failed step after it
				// skips the row and leaves its icon slot empty.
				BriterenPatchManager.Instance.LoadAssetBundleObject(this.gameObject, path, false, false);
				while(!BriterenPatchManager.Instance.IsDoneAssetBundleObject(path)) yield return new WaitForSeconds(0.01f);
				BriterenPatchManager.ResultCode resultCode = BriterenPatchManager.Instance.CheckAssetBundleObject(path);
				if (resultCode != BriterenPatchManager.ResultCode.Success)
				{
					continue;
				}
				
				var assetObject = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, path) as GameObject;
				if (assetObject == null)
				{
					continue;
				}
				
				instance = Instantiate(assetObject, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
				if (instance == null)
				{
					continue;
				}
				
				AvatarBodyData temp = AvatarLibrary.GetAvatarData(data.Id);
				if (temp == null)
				{
					continue;
				}

				AvatarController avatar = instance.GetComponent<AvatarController>();
				if (avatar == null)
				{
					continue;
				}
				
				avatar.BodyParts(temp);
  				avatar.SetSpriteHead("head_Air");
				avatar.SetLayer("UIComponent");
			}
			else if (
				data.PartsType == 1
				|| data.PartsType == 3
				|| data.PartsType == 4)
			{
				path					= "P_Avatar:ItemIcon";
				BriterenPatchManager.Instance.LoadAssetBundleObject(this.gameObject, path, false, false);
				while(!BriterenPatchManager.Instance.IsDoneAssetBundleObject(path)) yield return new WaitForSeconds(0.01f);
				BriterenPatchManager.ResultCode resultCode = BriterenPatchManager.Instance.CheckAssetBundleObject(path);
				if(resultCode != BriterenPatchManager.ResultCode.Success)
				{
					continue;
				}
				
				var assetObject = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, path) as GameObject;
				if(assetObject == null)
				{
					continue;
				}
			
				// CREATE THE OBJECT
				instance = Instantiate(assetObject, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
				if (instance == null)
				{
					continue;
				}
				
				tk2dSprite sprite = instance.GetComponent<tk2dSprite>();
				if (sprite == null)
				{
					continue;
				}
				
				// The sprite collection must hold a sprite whose name equals the part id.
				sprite.spriteId = sprite.GetSpriteIdByName(data.Id);
			}
			
			// Parenting with identity local values puts the icon exactly at the slot's position,
			// rotation and scale.
			instance.transform.parent = itemIcons[i];
			instance.transform.localPosition = Vector3.zero;
			instance.transform.localRotation = Quaternion.identity;
			instance.transform.localScale = Vector3.one;
		}
		
		// Set even when rows were skipped, so failed icons are not retried later.
		loadCompleteIcon = true;
		loadingIcon = false;
	}
#endregion

#region 完了時処理
	protected override void TapPopUpNextButton()
	{		
		popup.Hide(true);
		
		// Number 0 is the purchase confirmation from PressItem; any other number comes from the
		// popup that InsufficientJewel returns.
		if(popup.No == 0)
		{
			// On success Reset redraws the bought row as sold out and clears mIndex.
			if (AvatarPartsManager.Instance.BuyParts(partsId[mIndex], false, true, false))
			{
				Reset();
			}
			else
			{
				popup = UIController.InsufficientJewel(1,this);
			}
		}
		else
		{
			UIController.Instance.CallMenu("JewelMenuPanel" ,0, true , false, true , null );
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
#endregion
}
