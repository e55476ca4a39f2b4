/*
 * Lets the player buy a fixed set of avatar parts with jewels. Reset fills one row per entry in
 * partsId from AvatarPartsManager data and binds each row's button by name to Press0 through
 * Press4. A press records the row in mIndex and opens a confirmation popup with popup.No set to 0.
 * TapPopUpNextButton then buys partsId[mIndex] and calls Reset so the row shows as sold out. If
 * the purchase fails, it shows the insufficient-jewel popup, and a later Next on that popup opens
 * the jewel menu.
 */
using UnityEngine;

/// <summary>
/// 衣装オプションパネル表示用
/// コラボイベントの衣装購入パネルのコントローラ
/// </summary>
public class UICoworkOutfitPanel : UISubController
{
	/// <summary>各パーツのタイトル名欄</summary>
	public SpriteText[] itemTitles;

	/// <summary>購入に必要なジュエル値欄</summary>
	public SpriteText[] jewelLabels;

	/// <summary>ジュエルアイコン</summary>
	public tk2dSprite[] jewelIcons;

	/// <summary>各アイテムを購入するボタン</summary>
	public UIButton[] buttons;

	/// <summary>アバターのパーツID</summary>
	[SerializeField]
	private string[] partsId = new string[]
	{
		"DecoH_Soto",
		"DecoH_Kuma",
		"DecoH_Yoshida",
		"DecoH_Bosatsu",
		"DecoH_Filip",
	};

	/// <summary>選択中のインデックス</summary>
	private int mIndex = -1;

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init()
	{
		// Opening the panel rebuilds every row, so sold-out states match the current purchase
		// data.
		Reset();
	}

	/// <summary>
	/// 0,1,2,3,4の押された時の受け皿
	/// </summary>
	private void Press0() { PressItem(0); }
	/// <summary>
	/// Reset binds row i to the method named "Press" + i, so partsId may hold at most as many
	/// entries as there are PressN methods (five).
	/// </summary>
	private void Press1() { PressItem(1); }
	private void Press2() { PressItem(2); }
	private void Press3() { PressItem(3); }
	private void Press4() { PressItem(4); }

	/// <summary>
	/// 購入選択ボタンを押した時の処理
	/// </summary>
	/// <param name="index">選択したボタンのインデックス</param>
	private void PressItem(int index)
	{
		// ポップアップ
		PopUpData popUpData = PopUpLibrary.GetData("UseJewel");

		// With no popup definition the press is ignored and mIndex keeps its earlier value.
		if (popUpData == null)
			return;

		// Stored before the popup opens, so TapPopUpNextButton knows which part the confirmation
		// refers to.
		mIndex = index;

		AvatarPartsData data = AvatarPartsManager.Instance.GetAvatarPartsData(partsId[index]);

		if (data != null)
		{
			string title = LanguageLibrary.GetText(popUpData.Title);
			// The localized text is a format string whose {0} receives the part's price; a price
			// of 30 puts 30 into the message.
			string text = string.Format(LanguageLibrary.GetText(popUpData.Text), data.Price);
			popup.Setup(title, text, popUpData.Icon, this, true, 0, false);
			// No 0 marks the purchase confirmation, which is the branch TapPopUpNextButton checks.
			popup.No = 0;
			popup.Hide(false);
		}
	}

	/// <summary>
	/// 閉じる時の処理
	/// </summary>
	public override void Close() { }

	/// <summary>
	/// UIDressupPanelで押された時の処理
	/// </summary>
	public override void End() { }

	/// <summary>
	/// リセット
	/// </summary>
	public override void Reset()
	{
		// The four UI arrays are indexed in step with partsId, so each needs at least
		// partsId.Length entries.
		int count = partsId.Length;

		for (int i = 0; i < count; ++i)
		{
			AvatarPartsData data = AvatarPartsManager.Instance.GetAvatarPartsData(partsId[i]);

			if (data != null)
			{
				itemTitles[i].Text = data.GetName();
				buttons[i].scriptWithMethodToInvoke = this;
				// Row 2, for example, gets "Press2", which calls PressItem(2).
				buttons[i].methodToInvoke = "Press" + i;

				// An owned part shows the sold-out text centred, hides the jewel icon and disables
				// the button so it cannot be bought again.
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
				// An ID with no parts data shows the raw ID and a price of "0", and its button is
				// unbound and disabled.
				itemTitles[i].Text = partsId[i];
				jewelLabels[i].Text = "0";
				jewelIcons[i].Hide(true);
				buttons[i].scriptWithMethodToInvoke = null;
				buttons[i].methodToInvoke = string.Empty;
				buttons[i].controlIsEnabled = false;
			}
		}

		// Clears the selection so an old index is not reused after a refresh.
		mIndex = -1;
	}

	/// <summary>
	/// ポップアップが出ている時にそれを閉じて次のメソッドを呼び出す
	/// </summary>
	protected override void TapPopUpNextButton()
	{
		popup.Hide(true);

		// No 0 is the purchase confirmation. Any other value comes from the popup returned by
		// InsufficientJewel and leads to the jewel menu.
		if (popup.No == 0)
		{
			// On success Reset turns the row to sold out; on failure the popup field is replaced
			// by the insufficient-jewel popup.
			if (AvatarPartsManager.Instance.BuyParts(partsId[mIndex], true, false, false))
				Reset();
			else
				popup = UIController.InsufficientJewel(1, this);
		}
		else
		{
			// ジュエル課金.
			UIController.Instance.CallMenu("JewelMenuPanel", 0, true, false, true);
		}
	}

	/// <summary>
	/// ポップアップが出ている時にそれを閉じて前のメソッドを開き直す
	/// </summary>
	protected override void TapPopUpBackButton()
	{
		popup.Hide(true);
	}

	/// <summary>
	/// ポップアップが出ている時にそれを閉じる
	/// </summary>
	protected override void TapPopUpCloseButton()
	{
		popup.Hide(true);
	}
}
