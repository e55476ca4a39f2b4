/*
 * Runs the avatar dress-up menu. Init binds each group button to the public method named after its
 * GameObject plus "Button". It also shows the current avatar's name and preview and sets the
 * palette button's enabled state from the avatar's parts data. The Head, Body, Accessories and
 * Weapon buttons open the parts menu with IDs 1 to 4, and Color and Pallet open the palette menu.
 * Close and End delete the preview avatar.
 */
using UnityEngine;

/// <summary>
/// アバター着せ替え画面のコントローラ.
/// </summary>
public class UIDressupMenuController : UISubController
{
	/// <summary>着せ替え項目のボタンのリスト</summary>
	public UISpriteGroupButton[] groups;
	
	/// <summary>パレットボタン</summary>
	public UISpriteGroupButton pallet;
	
	/// <summary>アバターの名前</summary>
	public SpriteText avatarName;

	/// <summary>アバター表示用コントローラ</summary>
	public UIAvatar uiAvatar;

	/// <summary>
	/// チュートリアルが必要かどうか
	/// </summary>
	protected override void CheckTutorial()
	{
		// The second tutorial step starts only when the first is finished and the second is not.
		if (TutorialManager.IsFinish("t_ClothB") && !TutorialManager.IsFinish("t_ClothC"))
		{
			TutorialManager.Instance.StartTutorial("t_ClothC");
		}
	}


	public override void Init()
	{
		// 着せ替え項目.
		foreach(UISpriteGroupButton b in groups)
		{
			if(b != null)
			{
				b.button.scriptWithMethodToInvoke = this;
				// A group GameObject named "Head" calls HeadButton, so each group's name must
				// match one of the public handlers below.
				b.button.methodToInvoke = b.name + "Button";
			}
		}
		
		// アバター名.
		string avatarId = UIController.Instance.AvatarId;
		// data is used without a null check below, so UIController's AvatarId must resolve to
		// avatar data.
		AvatarData data = AvatarManager.GetAvatarData(avatarId);
		if(avatarName != null)
		{
			avatarName.Text = data.AvatarName;
		}
		
		
		// アバター表示.
		if(uiAvatar != null)
		{
			uiAvatar.Setting(avatarId, "wait", false);
		}
		
		// パレット.
		if(pallet != null)
		{
			pallet.button.scriptWithMethodToInvoke = this;
			pallet.button.methodToInvoke = "PalletButton";
			
			// The parts entry is looked up by the avatar's own ID. SaleType 1 disables the palette
			// button, and with no entry the button's state is left as it was.
			AvatarPartsData partsData = AvatarPartsManager.Instance.GetAvatarPartsData(data.AvatarId);
			if(partsData != null)
			{
				// パレットの購入選択状態でボタンを無効にする.
				if(partsData.SaleType == 1)
					pallet.button.controlIsEnabled = false;
				else
					pallet.button.controlIsEnabled = true;
			}
		}
	}

	/// <summary>
	/// 閉じる時の処理
	/// </summary>
	public override void Close()
	{
		if(uiAvatar != null)
		{
			uiAvatar.DeleteObject();
		}
	}
	
	/// <summary>
	/// UIDressupPanelで押された時の処理
	/// </summary>
	public override void End()
	{
		// アバター削除.
		if(uiAvatar != null)
		{
			uiAvatar.DeleteObject();
		}
	}
	
	/// <summary>
	/// 着色ボタン
	/// </summary>
	public void ColorButton()
	{
		// The Color and Pallet buttons open the same palette menu.
		UIController.Instance.CallMenu("PaletteMenuPanel", 0, true, false, true);
	}
	
	/// <summary>
	/// 頭装備ボタン
	/// </summary>
	public void HeadButton()
	{
		// The IDs 1 to 4 match the partsType values that UIDressupPartsController's Fitting switch
		// handles: 1 head, 2 body, 3 and 4 equipment.
		UIController.Instance.CallMenu("DressupPartsPanel", 1, true, false, true);
	}
	
	/// <summary>
	/// 体装備ボタン
	/// </summary>
	public void BodyButton()
	{
		UIController.Instance.CallMenu("DressupPartsPanel", 2, true, false, true);
	}
	
	/// <summary>
	/// アクセサリ装備ボタン
	/// </summary>
	public void AccessoriesButton()
	{
		UIController.Instance.CallMenu("DressupPartsPanel", 3, true, false, true);
	}
	
	/// <summary>
	/// 武器装備ボタン
	/// </summary>
	public void WeaponButton()
	{
		UIController.Instance.CallMenu("DressupPartsPanel", 4, true, false, true);
	}

	/// <summary>
	/// パレットボタン
	/// </summary>
	public void PalletButton()
	{
		UIController.Instance.CallMenu("PaletteMenuPanel", 0, true, false, true);
	}
}
