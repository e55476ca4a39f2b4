/*
 * Shows one jewel purchase option: the jewel count with an optional sale bonus, its price, and an
 * optional gift item loaded from an asset bundle. InitSetting fills the labels and wires the
 * button, and a tap sends BuyJewel with the option's index to the parent. InitGiftSetting shows or
 * clears the gift balloon and expiry text and restarts CreateItemIcon. CreateItemIcon loads the
 * avatar or item-icon prefab for GiftItemId, instantiates it and parents it under GiftIcon at the
 * stored offset. Hide toggles every part, the gift included.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIBuyJewelButton : MonoBehaviour
{
	private int mIndex = 0;
	private UIButton button = null;
	private MonoBehaviour mParent = null;
	private SpriteText number = null;
	private SpriteText price = null;
	private SpriteText saleEffect = null;
	private tk2dSprite jewelIcon = null;
	private Transform giftIconParent = null;
	private tk2dSprite giftBalloon = null;
	private SpriteText giftExpire = null;
	private GameObject giftIconObject = null;
	private Vector3 giftOffsetPos = Vector3.zero;
	private Transform myTransform = null;
	private string GiftItemId { get; set; }

	private void Awake()
	{
		this.myTransform = transform;
		if( this.button == null ) {
			this.button = this.myTransform.Find("TransparentButton").GetComponent<UIButton>();
		}
		if( this.number == null ) {
			this.number = this.myTransform.Find("JewelNum").GetComponent<SpriteText>();
		}
		if( this.price == null ) {
			this.price = this.myTransform.Find("Price").GetComponent<SpriteText>();
		}
		if( this.saleEffect == null ) {
			this.saleEffect = this.myTransform.Find("JewelSaleEffectText").GetComponent<SpriteText>();
		}
		if( this.jewelIcon == null ) {
			this.jewelIcon = this.myTransform.Find("JewelIcon").GetComponent<tk2dSprite>();
		}
		if( this.giftIconParent == null ) {
			this.giftIconParent = this.myTransform.Find("GiftIcon");
		}
		if( this.giftBalloon == null ) {
			this.giftBalloon = this.myTransform.Find("GiftBalloon").GetComponent<tk2dSprite>();
		}
		if( this.giftExpire == null ) {
			this.giftExpire = this.myTransform.Find("GiftExpire").GetComponent<SpriteText>();
		}
	}

	public void InitSetting(int index, int num, MonoBehaviour parent, string itemPrice, int saleValue)
	{
		this.mIndex = index;
		this.mParent = parent;

		// The button is wired on every InitSetting, so the same component can be reused for a
		// different index.
		this.button.Setup(0.8f, 0.25f);
		this.button.scriptWithMethodToInvoke = this;
		this.button.methodToInvoke = "TapButton";

		if( this.number != null ) {
			// A positive saleValue is shown in place of num, and the bonus label is derived from
			// the two.
			if( saleValue > 0 ) {
				this.number.Text = string.Format("{0:#,0}", saleValue);

				// 100%‚©‚çŽZo‚³‚ê‚é“K—p‚—¦
				int percent = (saleValue * 100) / num - 100;
				int one = percent % 10;		// ˆê‚Ì˜g
				percent -= one;				// ˆê‚Ì˜g‚ð–³‚­‚·
				this.saleEffect.Text = string.Format(LanguageLibrary.GetText("JewelSaleEffectTitle"), percent.ToString());
				this.saleEffect.Hide(false);
			} else {
				this.number.Text = string.Format("{0:#,0}", num);
				this.saleEffect.Hide(true);
			}
		}

		if( this.price != null ) {
			this.price.Text = itemPrice;
		}
	}

	/// <summary>
	/// Passing null IDs takes the clearing branch of InitGiftSetting, which destroys any icon and
	/// hides the gift parts.
	/// </summary>
	public void DisibleGift()
	{
		this.InitGiftSetting(null, null, Vector3.zero);
	}

	public void InitGiftSetting(string giftItemId, string giftExpireStr, Vector3 offsetPos)
	{
		// Any previous gift icon is destroyed first, so a new setting never stacks a second placed
		// icon.
		if( this.giftIconObject != null ) {
			Destroy(this.giftIconObject);
			this.giftIconObject = null;
		}

		// Both the item ID and the expiry text must be non-empty to show a gift; otherwise every
		// gift part is hidden.
		if( !string.IsNullOrEmpty(giftItemId) && !string.IsNullOrEmpty(giftExpireStr) ) {
			if( this.giftIconParent != null ) {
				giftIconParent.gameObject.active = true;
			}
			if( this.giftBalloon != null ) {
				this.giftBalloon.Hide(false);
			}
			if( this.giftExpire != null ) {
				this.giftExpire.Hide(false);
			}
			this.GiftItemId = giftItemId;
			this.giftOffsetPos = offsetPos;
			// Stopping by name before starting abandons a load already in progress, so only the
			// newest request goes on to place an icon.
			StopCoroutine("CreateItemIcon");
			StartCoroutine("CreateItemIcon");
			if( this.giftExpire != null ) {
				this.giftExpire.Text = string.Format(LanguageLibrary.GetText("JewelBuyGiftExpire"), giftExpireStr);
			}
		} else {
			if( this.giftIconParent != null ) {
				giftIconParent.gameObject.active = false;
			}
			if( this.giftBalloon != null ) {
				this.giftBalloon.Hide(true);
			}
			if( this.giftExpire != null ) {
				this.giftExpire.Hide(true);
			}
		}
	}

	/// <summary>
	/// Each yield break ends the coroutine before the icon is parented. This happens when the parts
	/// data is missing, the bundle load fails, or an expected component or body data is absent.
	/// </summary>
	private IEnumerator CreateItemIcon()
	{
		if( this.giftIconParent == null ) {
			yield break;
		}

		AvatarPartsData partsData = AvatarPartsManager.Instance.GetAvatarPartsData(this.GiftItemId);
		if( partsData == null ) {
			yield break;
		}

		string path;
		// Parts type 2 is built as a full avatar from the Avatar prefab using the body data for
		// the item ID. Types 1, 3 and 4 use the ItemIcon prefab with the sprite named by the ID,
		// and any other type places nothing.
		if( partsData.PartsType == 2 ) {
			path = "P_Avatar" + ":" + "Avatar";
			BriterenPatchManager.Instance.LoadAssetBundleObject(this.gameObject, path, false, false);
			// Polls every 0.01 s until the patch manager reports the bundle load finished, then
			// checks the result code before fetching the object.
			while( !BriterenPatchManager.Instance.IsDoneAssetBundleObject(path) ) {
				yield return new WaitForSeconds(0.01f);
			}
			BriterenPatchManager.ResultCode resultCode = BriterenPatchManager.Instance.CheckAssetBundleObject(path);
			if( resultCode != BriterenPatchManager.ResultCode.Success ) {
				yield break;
			}
			GameObject assetObject = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, path) as GameObject;

			if( assetObject == null ) {
				yield break;
			}

			this.giftIconObject = Instantiate(assetObject, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
			if( this.giftIconObject == null ) {
				yield break;
			}
			AvatarBodyData abd = AvatarLibrary.GetAvatarData(partsData.Id);
			if( abd == null ) {
				yield break;
			}
			AvatarController avatarController = this.giftIconObject.GetComponent<AvatarController>();
			if( avatarController == null ) {
				yield break;
			}
			// Applies the body data, a fixed head sprite and the UIComponent layer to the
			// instantiated avatar.
			avatarController.BodyParts(abd);
			avatarController.SetSpriteHead("head_Air");
			avatarController.SetLayer("UIComponent");
		} else if( partsData.PartsType == 1 ||
		           partsData.PartsType == 3 ||
		           partsData.PartsType == 4 ) {
			path = "P_Avatar" + ":" + "ItemIcon";
			BriterenPatchManager.Instance.LoadAssetBundleObject(this.gameObject, path, false, false);
			while( !BriterenPatchManager.Instance.IsDoneAssetBundleObject(path) ) {
				yield return new WaitForSeconds(0.01f);
			}
			BriterenPatchManager.ResultCode resultCode = BriterenPatchManager.Instance.CheckAssetBundleObject(path);
			if( resultCode != BriterenPatchManager.ResultCode.Success ) {
				yield break;
			}
			GameObject assetObject = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, path) as GameObject;

			if( assetObject == null ) {
				yield break;
			}

			this.giftIconObject = Instantiate(assetObject, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
			if( this.giftIconObject == null ) {
				yield break;
			}
			tk2dSprite sprite = this.giftIconObject.GetComponent<tk2dSprite>();
			if( sprite == null ) {
				yield break;
			}
			sprite.spriteId = sprite.GetSpriteIdByName(partsData.Id);
		}
		// The new object is placed under GiftIcon at the offset passed to InitGiftSetting, with
		// identity rotation and unit scale.
		if( this.giftIconObject != null ) {
			this.giftIconObject.transform.parent = this.giftIconParent;
			this.giftIconObject.transform.localPosition = this.giftOffsetPos;
			this.giftIconObject.transform.localRotation = Quaternion.identity;
			this.giftIconObject.transform.localScale = Vector3.one;
		}
		yield return new WaitForSeconds(0.1f);
	}

	private void TapButton()
	{
		if( this.mParent != null ) {
			// The parent receives BuyJewel with the index stored by InitSetting.
			this.mParent.SendMessage("BuyJewel", this.mIndex);
		}
	}

	public void Hide(bool isHidden)
	{
		this.button.Hide(isHidden);
		this.number.Hide(isHidden);
		this.price.Hide(isHidden);
		this.saleEffect.Hide(isHidden);
		// The root's own sprite, if any, is hidden as well. The gift parent is switched with
		// SetActiveRecursively instead of Hide.
		tk2dSprite square = this.gameObject.GetComponent<tk2dSprite>();
		if( square != null ) {
			square.Hide(isHidden);
		}
		if( this.jewelIcon != null ) {
			this.jewelIcon.Hide(isHidden);
		}
		if( this.giftIconParent != null ) {
			this.giftIconParent.gameObject.SetActiveRecursively(!isHidden);
		}
		if( this.giftBalloon != null ) {
			this.giftBalloon.Hide(isHidden);
		}
		if( this.giftExpire != null ) {
			this.giftExpire.Hide(isHidden);
		}
	}
}
