/*
 * Builds one list cell that previews an avatar part on a private avatar copy. SetupCoroutine waits
 * for avatar assets and creates that avatar once. It wires the cell's button, applies the part
 * through SetupAvatar, and from the resulting price shows a jewel cost and selects "Buying", or
 * clears the cost and selects "Fitting". TapListItem then starts that named coroutine on the
 * parent, passing the stored index. ReSetup repeats the avatar and price steps from the stored
 * index and partsData, without a source avatar to copy.
 */
using UnityEngine;
using System.Collections;

public class UIPartsItem : MonoBehaviour {
	public tk2dSprite jewelIcon;
	public SpriteText jewelNum;
	public UIListButton button;
	
	private GameObject avatarObject;
	private AvatarController avatarCtrl;
	private MonoBehaviour parent;
	private AvatarPartsData partsData;
	public AvatarPartsData PartsData { get { return partsData; } }
	private int index;
	private string partsId;
	private string method = string.Empty;
	
	private SpriteText mStatLabel;
	
	void Awake()
	{
		if (mStatLabel == null)
		{
			// This requires a child named "StatusLabel"; if it is absent, Find returns null and
			// GetComponent throws.
			mStatLabel = transform.Find("StatusLabel").GetComponent<SpriteText>();
		}
	}
	
	public void Setup(int _index, AvatarPartsData data, MonoBehaviour _parent, AvatarController srcAvatar)
	{
		StartCoroutine(SetupCoroutine(_index, data, _parent, srcAvatar));
	}
	
	public IEnumerator SetupCoroutine(int _index, AvatarPartsData data, MonoBehaviour _parent, AvatarController srcAvatar)
	{
		// The avatar object is created only on the first setup, and later calls reuse it.
		if (avatarObject == null) {
			while (AvatarManager.IsLoading) {
				yield return new WaitForSeconds(0.1f);
			}
			// Polls every 0.1 s until loading ends. If there is still no asset, or creation fails,
			// the cell stays unconfigured.
			if (AvatarManager.assetObject == null) yield break;
			if (!CreateAvatarObject()) yield break;
		}
		
		if (data == null) yield break;
		
		parent = _parent;
		index = _index;
		partsId = data.Id;
		
		if (button != null)
		{
			float w = 0.15f;
			float h = 0.6f;
			button.Setup(w, h);
			button.scriptWithMethodToInvoke = this;
			button.methodToInvoke = "TapListItem";
		}
		
		// A returned price of 0 (part already owned) or -1 (no data) both lead to the Fitting
		// branch.
		int price = SetupAvatar(_index, data, srcAvatar);
		if (price > 0)
		{
			if (jewelNum != null) jewelNum.Text = string.Format("{0:D}", price);
			if (jewelIcon != null) jewelIcon.Hide(false);
			method = "Buying";
		}
		else
		{
			if (jewelNum != null) jewelNum.Text = string.Empty;
			if (jewelIcon != null) jewelIcon.Hide(true);
			method = "Fitting";
		}
		
		if (mStatLabel != null)
		{
			// SaleType 1 is the only case that shows the status label.
			if (data.SaleType == 1)
			{
				mStatLabel.Text = LanguageLibrary.GetText("FixedColor");
				mStatLabel.Hide(false);
			}
			else
			{
				mStatLabel.Text = string.Empty;
				mStatLabel.Hide(true);
			}
		}
	}
	
	public void ReSetup()
	{
		StartCoroutine(ReSetupCoroutine());
	}
	
	public IEnumerator ReSetupCoroutine()
	{
		if (avatarObject == null) {
			while (AvatarManager.IsLoading) {
				yield return new WaitForSeconds(0.1f);
			}
			if (AvatarManager.assetObject == null) yield break;
			if (!CreateAvatarObject()) yield break;
		}
		
		int price = SetupAvatar(index, partsData, null);
		if (price > 0)
		{
			// This branch writes a "×" prefix before the price, while SetupCoroutine writes the
			// bare number.
			if (jewelNum != null) jewelNum.Text = string.Format("×{0:D}", price);
			if (jewelIcon != null) jewelIcon.Hide(false);
			method = "Buying";
		}
		else
		{
			if (jewelNum != null) jewelNum.Text = string.Empty;
			if (jewelIcon != null) jewelIcon.Hide(true);
			method = "Fitting";
		}
	}
	
	private int SetupAvatar(int index, AvatarPartsData data, AvatarController srcAvatar)
	{
		int price = 0;
		
		partsData = data;
		if (partsData == null)
		{
			Debug.LogError("Missing Avatar Parts: " + partsId);
			return -1;
		}
		avatarCtrl = avatarObject.GetComponent<AvatarController>();
		if (avatarCtrl != null)
		{
			avatarCtrl.SetLayer("UIComponent");
			avatarCtrl.CopyAvatar(srcAvatar);
			// A source avatar facing left is mirrored to face right.
			if (srcAvatar != null && !srcAvatar.IsRight())
			{
				avatarCtrl.FlipReserve(EAvatarDirection.eRight, srcAvatar.GetAvatarData);
			}
			
			// Types 3 and 4 are both applied as equipment. Any other type leaves only the copied
			// appearance.
			switch(partsData.PartsType){
			case 1:
				AvatarHeadData headParts = (AvatarHeadData)(object)partsData;
				avatarCtrl.HeadSpriteName = headParts.Id;
				avatarCtrl.SetSkinColor(headParts.RGBColor, (avatarCtrl.IsBody2SkinColor == 1));
				break;
			case 2:
				AvatarBodyData bodyParts = (AvatarBodyData)(object)partsData;
				avatarCtrl.BodyParts(bodyParts);
				break;
			case 3:
			case 4:
				AvatarEquipmentData equipParts = (AvatarEquipmentData)(object)partsData;
				avatarCtrl.EquipParts(equipParts, false);
				break;
			}
			avatarCtrl.PlayAnimation("hanged", false, 1.0f, WrapMode.Loop);
		}
		
		price = partsData.Price;
		// Parts that are already bought cost 0, which turns the cell into a fitting action.
		if (AvatarPartsManager.Instance.IsBuyParts(partsData.Id))
		{
			price = 0;
		}
		
		return price;
	}
	
	private bool CreateAvatarObject()
	{
		avatarObject = AvatarManager.CreateAvatarObject(false);
		if (avatarObject == null) {
			return false;
		}
		
		avatarObject.transform.parent = gameObject.transform;
		avatarObject.transform.localPosition = new Vector3(0, -0.2f, -0.5f);
		avatarObject.transform.localRotation = Quaternion.identity;
		avatarObject.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
		
		return true;
	}
	
	public void TapListItem()
	{
		// The parent must have a coroutine named "Buying" or "Fitting" that takes an int index.
		// parent is null until setup has run.
		parent.StartCoroutine(method, index);
	}
	
	void OnEnable()
	{
		// Restarts the same looping "hanged" animation that SetupAvatar starts, whenever the cell
		// is re-enabled.
		if (avatarCtrl != null)
		{
			avatarCtrl.PlayAnimation("hanged", false, 1.0f, WrapMode.Loop);
		}
	}
}
