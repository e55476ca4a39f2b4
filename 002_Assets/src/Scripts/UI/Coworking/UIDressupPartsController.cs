/*
 * Lists the avatar parts of one type and lets the player preview, buy and keep them. Init reads
 * the type from UIController's CurrentID, shows a preview copy of the current avatar and builds
 * the list once per opening. Fitting(int) applies a listed part to the preview, and Buying(int)
 * raises a confirmation that TapPopUpNextButton acts on. partsData is shared state: Fitting and
 * Buying set it, the popup's Back and Close clear it, and Close writes it back. Close copies the
 * preview onto the real avatar, saves the chosen part to the database and clears the list.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// アバター着せ替えパーツ詳細リストのコントローラ
/// </summary>
public class UIDressupPartsController : UISubController {

	/// <summary>着せ替えパーツの種類</summary>
	private int partsType;

	/// <summary>決定ボタン</summary>
	public UISpriteGroupButton decide;

	/// <summary>アバター表示用コントローラ</summary>
	public UIAvatar uiAvatar;
	
	/// <summary>アバターネーム</summary>
	public SpriteText avatarName;

	/// <summary>ファッションスタイル詳細リスト</summary>
	public UIScrollList partsList;

	/// <summary>ファッションスタイル元データ</summary>
	private AvatarController srcAvatar;

	/// <summary>ファッションスタイル元データ</summary>
	private AvatarData srcAvatarData;

	/// <summary>衣装をあてる時の擬音</summary>
	public AudioClip seFitting;
	
	/// <summary>決定ボタンを押した時の擬音</summary>
	public AudioClip seButton;
	
	/// <summary>着せ替えパーツ</summary>
	private AvatarPartsData partsData;

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init()
	{
		// partsType selects both which parts are listed and how Fitting applies one.
		partsType = UIController.Instance.CurrentID;

		// ファッションスタイル元データ.
		string id = UIController.Instance.AvatarId;

		// srcAvatar is the real avatar and uiAvatar a preview; Close copies the preview onto
		// srcAvatar.
		srcAvatar = AvatarManager.GetAvatarController(id);
		srcAvatarData = AvatarManager.GetAvatarData(id);
		
		// アバターネーム.
		avatarName.Text = srcAvatarData.AvatarName;
		
		// アバター表示.
		if(uiAvatar != null)
		{
			uiAvatar.Setting(id, "wait", false);
		}

		// null means nothing was picked this session, and Close then skips the database write.
		partsData = null;

		// Close clears the list, so it is rebuilt on each opening but not duplicated if Init runs
		// again while it is filled.
		if (partsList.Count <= 0)
		{
			// 着せ替えパーツ詳細リスト.
			int n = AvatarPartsManager.Instance.GetPartsNum(this.partsType);
			int cnt = 0;
			// Indices 0 through n inclusive are queried and null entries are skipped. If index 1
			// is hidden, the part at index 2 takes list position 1, because cnt counts only added
			// rows.
			for (int i = 0; i <= n; ++i)
			{
				AvatarPartsData pData = AvatarPartsManager.Instance.GetAvatarPartsData(i, this.partsType);

				// Parts priced -1 or -3 are left out of the list.
				if (pData != null && CheckPartsEnable(pData.Price))
				{
					// 表示側.
					GameObject obj = Instantiate(Resources.Load("UIRes/PartsItem")) as GameObject;
		
					UIPartsItem item = obj.GetComponent<UIPartsItem>();
					// cnt is the row's list position, the same index that Fitting(int) and
					// Buying(int) select.
					item.Setup(cnt, pData, this, srcAvatar);

					partsList.AddItem(obj);
					cnt++;
				}
			}
		}

		if (decide != null)
		{
			decide.button.scriptWithMethodToInvoke = this;
			decide.button.methodToInvoke = "DecideButton";
			decide.button.Text = LanguageLibrary.GetText("Decide");
		}
	}
	
	/// <summary>
	/// 閉じる時の処理
	/// </summary>
	public override void Close()
	{
		// 元データを上書き.
		srcAvatar.CopyAvatar(uiAvatar.avatar);
		// SetupParts runs even when partsData is null.
		srcAvatarData.SetupParts(partsData, true);

		if (!srcAvatar.IsRight())
			srcAvatar.FlipReserve(EAvatarDirection.eLeft);

		// データベースに更新.
		if (partsData != null)
			CrazyTowerDatabaseHelper.Instance.InsertAvatarInfo(srcAvatarData, srcAvatar.DressColor);

		// アバター削除.
		uiAvatar.DeleteObject();
		
		// リストを消去.
		partsList.ClearList(true);
	}
	
	/// <summary>
	/// UIDressupMenuControllerで押された時の処理
	/// </summary>
	public override void End()
	{
		// Leaving via End saves and cleans up exactly as Close does.
		Close();
	}
	
	/// <summary>
	/// 購入時や尻尾付け外すときに使うメソッド
	/// </summary>
	public override void Reset()
	{
		// Only the selected row is refreshed; this runs after a purchase so that row shows its new
		// owned state.
		if (partsList.SelectedItem != null)
		{
			UIListButton button = (UIListButton)partsList.SelectedItem;
			
			if (button != null)
			{
				// リストの更新.
				UIPartsItem partsItem = button.GetComponent<UIPartsItem>();
				partsItem.ReSetup();
			}
		}
	}

	/// <summary>
	/// フィッティング処理
	/// </summary>
	public IEnumerator Fitting(int index)
	{
		if (uiAvatar == null)
			yield return null;

		// The list selection is moved first, so partsData comes from the row at that position.
		partsList.SetSelectedItem(index);
		
		if (partsList.SelectedItem != null)
		{
			UIListButton button = (UIListButton)partsList.SelectedItem;
			
			if (button != null)
			{
				// リストの更新.
				UIPartsItem partsItem = button.GetComponent<UIPartsItem>();
				
				partsData = partsItem.PartsData;
				
				// Calls the private overload, which changes the preview directly rather than as a
				// coroutine.
				Fitting(partsData);
			}
		}
		yield return null;
	}
	/// <summary>
	/// フィッティング処理
	/// </summary>
	/// <param name="_partsData">着せ替えパーツ</param>
	private void Fitting(AvatarPartsData _partsData)
	{
		if (_partsData != null)
		{
			AvatarController ac = uiAvatar.avatar;
			
			// 1 sets the head sprite and skin colour, 2 changes the body, and 3 and 4 equip the
			// part and record its mirrored ID. Other values are only logged.
			switch (this.partsType)
			{
				// 頭.
				case 1:
					AvatarHeadData ahd = (AvatarHeadData)_partsData;
					ac.HeadSpriteName = ahd.Id;
					// Keeps the avatar's existing body skin-colour flag while applying the head's
					// colour.
					ac.SetSkinColor(ahd.RGBColor, ac.IsBody2SkinColor == 1);
					break;
				
					// 胴体.
				case 2:
					AvatarBodyData abd = (AvatarBodyData)_partsData;
					ac.BodyParts(abd);
					break;
				
					// アクセサリと武器.
				case 3:
				case 4:
					AvatarEquipmentData aed = (AvatarEquipmentData)_partsData;
					ac.EquipParts(aed, false);
					// 腕と頭の右左逆.
					SetPartsReverse(aed);
					break;
				
				default:
					Debug.LogError("Missing Parts Type: " + partsType);
					break;
			}
			
			BriterenSoundManager.playSe(seFitting, 1.0f, 1.0f, false
				                       , 1);
		}
		else
		{
			Debug.Log("Missing Parts Data");
		}
	}

	/// <summary>
	/// 購入処理
	/// </summary>
	public IEnumerator Buying(int index)
	{
		// partsData is set before confirmation so TapPopUpNextButton buys the selected part; Back
		// or Close on the popup clear it.
		partsList.SetSelectedItem(index);
		
		if (partsList.SelectedItem != null)
		{
			UIListButton button = (UIListButton)partsList.SelectedItem;
			
			if (button != null)
			{
				// リストの更新.
				UIPartsItem partsItem = button.GetComponent<UIPartsItem>();
				
				partsData = partsItem.PartsData;

				if (partsData != null)
				{
					// ポップアップ
					PopUpData data = PopUpLibrary.GetData("BuyAvatar");
					
					if (data != null)
					{
						string title = LanguageLibrary.GetText(data.Title);
						string message = string.Format(LanguageLibrary.GetText(data.Text), partsData.Price);
						popup.No = 0;
						popup.Setup(title, message, data.Icon, this, true, 0, false);
						popup.Hide(false);
					}
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// 購入したいかチェック
	/// </summary>
	public bool CheckPartsEnable(int price)
	{
		// Only -1 and -3 are rejected; any other value, including 0, is listed.
		if (price == -1)
			return false;
		else if (price == -3)
			return false;
		else
			return true;
	}

	/// <summary>
	/// ポップアップが出ている時にそれを閉じて次のメソッドを呼び出す
	/// </summary>
	protected override void TapPopUpNextButton()
	{
		popup.Hide(true);
		
		// No 0 is the purchase confirmation: success refreshes the row and re-applies the part,
		// failure opens the insufficient-jewel popup. Any other number opens the jewel menu with
		// partsType as its ID.
		if (popup.No == 0)
		{
			if (AvatarPartsManager.Instance.BuyParts(partsData.Id, false, false, false))
			{
				Reset();
				Fitting(partsData);
			}
			else
				popup = UIController.InsufficientJewel(1, this);
		}
		else
			UIController.Instance.CallMenu("JewelMenuPanel", partsType, true, false, true);
	}

	/// <summary>
	/// ポップアップが出ている時にそれを閉じて前のメソッドを開き直す
	/// </summary>
	protected override void TapPopUpBackButton()
	{
		// Cancelling clears the chosen part, so Close will not write it to the database.
		partsData = null;
		popup.Hide(true);
	}

	/// <summary>
	/// ポップアップが出ている時にそれを閉じる
	/// </summary>
	protected override void TapPopUpCloseButton()
	{
		partsData = null;
		popup.Hide(true);
	}
	
	/// <summary>
	/// 決定ボタン押した時の処理
	/// </summary>
	private void DecideButton()
	{
		UIController.Instance.CloseMenu();
		
		BriterenSoundManager.playSe(seButton, 1.0f, 1.0f, false
			                       , 1);
	}

	/// <summary>
	/// 装備パーツの左右反転用IDを設定する
	/// </summary>
	/// <param name="aed">装備パーツ</param>
	private void SetPartsReverse(AvatarEquipmentData aed)
	{
		if (aed == null)
			return;

		AvatarData avatarData = uiAvatar.avatar.GetAvatarData;

		if (avatarData == null)
			return;

		// The attach value picks the mirrored-ID slot: 4 left weapon, 3 right weapon, 1 DecoH, 2
		// DecoB; any other value leaves the avatar data unchanged.
		switch ((int)aed.Attach)
		{
			case 4:
				avatarData.WeaponLReverse = aed.IdReverse;
				break;

			case 3:
				avatarData.WeaponRReverse = aed.IdReverse;
				break;

			case 1:
				avatarData.DecoHReverse = aed.IdReverse;
				break;

			case 2:
				avatarData.DecoBReverse = aed.IdReverse;
				break;
		}
	}
}
