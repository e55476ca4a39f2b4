/*
 * Drives the event top screen. Init checks whether floor "event01" already exists and uses that to
 * enable or disable the floor-building button and its price label. Init also wires the outfit,
 * easy battle, hard battle and banner buttons and writes the end date. Three actions share one
 * popup, and popup.No tells them apart: the build confirmation (0), the insufficient-jewel popup
 * (1) and the external-site prompt (JumpWebNo, 2). TapPopUpNextButton dispatches on that number.
 * The banner and link are active only when the language is Japanese.
 */
using UnityEngine;

/// <summary>
/// コラボイベントのメイン画面表示処理
/// </summary>
public class UICoworkTopPanel : UISubController
{
	/// <summary>開催期間のラベル</summary>
	public SpriteText IntervalTxt;

	/// <summary>H.Q開解放ボタンのジュエル数値ラベル</summary>
	public SpriteText BuildHQJewel;

	/// <summary>コラボアイテム衣装/H.Q解放ボタンのジュエルアイコン</summary>
	public tk2dSprite jewelIcon;

	/// <summary>衣装アイテム購入ボタン</summary>
	public UIButton OutfitPanelButton;

	/// <summary>H.Q開放ボタン</summary>
	public UIButton BuildHQButton;

	/// <summary>DFイージー討伐ボタン</summary>
	public UISpriteGroupButton DFEasyMode;

	/// <summary>DFハード討伐ボタン</summary>
	public UISpriteGroupButton DFHardMode;

	/// <summary>バナーリンクボタン</summary>
	public UIButton CoworkBannerLink;

	/// <summary>コラボバナー画像</summary>
	public tk2dSprite CoworkBannerImg;

	/// <summary>開放時に鳴らすSE</summary>
	public AudioClip seBuild;

	/// <summary>H.Q開放に必要なジュエル数</summary>
	private readonly int HQJewelValue = 50;

	/// <summary>外部URLを開くときに使うポップアップの種類</summary>
	private readonly int JumpWebNo = 2;

	/// <summary>コラボイベントのWEBサイトURL</summary>
	private readonly string coworkOfficialURL = "http://www.collab-event.example/tower/";
	
	/// <summary>
	/// 画面を表示し時初期化処理
	/// </summary>
	public override void Init()
	{
		// すでにコラボフロアは解放されているかどうか.
		bool isAlreadyOpened = false;

		// This single check decides both the state of the build button and the price label below.
		if (FloorManager.Instance.IsFloorExists("event01"))
			isAlreadyOpened = true;

		if (OutfitPanelButton != null)
		{
			OutfitPanelButton.scriptWithMethodToInvoke = this;
			OutfitPanelButton.methodToInvoke = "OpenOutfitPanel";
		}

		if (BuildHQButton != null)
		{
			// Once the floor exists, the button is unbound and disabled so it cannot be built
			// twice.
			if (isAlreadyOpened)
			{
				BuildHQButton.scriptWithMethodToInvoke = null;
				BuildHQButton.methodToInvoke = string.Empty;
				BuildHQButton.controlIsEnabled = false;
			}
			else
			{
				BuildHQButton.scriptWithMethodToInvoke = this;
				BuildHQButton.methodToInvoke = "BuildHQFloor";
				BuildHQButton.controlIsEnabled = true;
			}
		}

		if (DFEasyMode != null)
		{
			DFEasyMode.button.scriptWithMethodToInvoke = this;
			DFEasyMode.button.methodToInvoke = "HuntEasyMode";
		}

		if (DFHardMode != null)
		{
			DFHardMode.button.scriptWithMethodToInvoke = this;
			DFHardMode.button.methodToInvoke = "HuntHardMode";
		}

		if (BuildHQJewel != null && jewelIcon != null)
		{
			// A built floor replaces the jewel price with the sold-out text, centred, and hides
			// the jewel icon.
			if (isAlreadyOpened)
			{
				BuildHQJewel.Text = string.Empty;
				jewelIcon.Hide(true);
				BuildHQJewel.Text = LanguageLibrary.GetText("SaleOut");
				BuildHQJewel.SetAnchor(SpriteText.Anchor_Pos.Middle_Center);
			}
			else
			{
				BuildHQJewel.Text = HQJewelValue.ToString();
				jewelIcon.Hide(false);
			}
		}

		// 日本語以外はバナーを表示しない.
		if (CoworkBannerImg != null && !LibraryManager.IsJapaneseLanguage())
			CoworkBannerImg.Hide(true);

		// とりあえず日本語の時だけリンクを有効.
		if (CoworkBannerLink != null)
		{
			// In other languages the link component is disabled, so the banner cannot open the
			// site prompt.
			if (LibraryManager.IsJapaneseLanguage())
			{
				CoworkBannerLink.scriptWithMethodToInvoke = this;
				CoworkBannerLink.methodToInvoke = "OpenCoworkOfficialSite";
			}
			else
				CoworkBannerLink.enabled = false;
		}

		// 有効期間表記.
		if(IntervalTxt != null)
		{
			string text = string.Empty;
			
			if (LibraryManager.IsJapaneseLanguage())
			{
				// Japanese puts the end date, as year/month/day without zero padding, into the {0}
				// slot of the localized label.
				string s = "yyyy/M/d";
				text = string.Format(LanguageLibrary.GetText("OpenForLable"),
				                     CoworkManager.Instance.CoworkEndTime.ToString(s));
			}
			else
			{
				// Other languages append the month-first date after the label instead of
				// formatting it in.
				string s = "M/d/yyyy";
				text = LanguageLibrary.GetText("OpenForLable")
					+ CoworkManager.Instance.CoworkEndTime.ToString(s);
			}
			
			IntervalTxt.Text = text;
		}
	}

	/// <summary>
	/// 購入画面を開く
	/// </summary>
	private void OpenOutfitPanel()
	{
		UIController.Instance.CallMenu("CoworkOutfitPanel", 0, true, false, true);
	}

	/// <summary>
	/// H.Q開放ボタンを押した時の処理
	/// </summary>
	private void BuildHQFloor()
	{
		PopUpData popUpData = PopUpLibrary.GetData("UseJewel");
		
		if (popUpData != null)
		{
			string title = LanguageLibrary.GetText(popUpData.Title);
			// HQJewelValue (50) fills {0} of the jewel-use message.
			string text = string.Format(LanguageLibrary.GetText(popUpData.Text), HQJewelValue);
			popup.Setup(title, text, popUpData.Icon, this, true, 0, false);
			// No 0 routes the Next button to the build branch of TapPopUpNextButton.
			popup.No = 0;
			popup.Hide(false);
		}
	}

	/// <summary>
	/// DFイージー討伐ボタンを押した時の処理
	/// </summary>
	private void HuntEasyMode()
	{
		// While battles are locked, a notice popup is shown instead of the battle menu. The easy
		// and hard handlers differ only in the ID passed (26 or 27).
		if (UIController.Instance.IsLockBattle)
		{
			UIController.Instance.CallPopUp(
				"LockBattleLabel", this, false, 0, true);
		}
		else
		{
			// コラボイベントのイージー討伐をよぶ
			UIController.Instance.CallMenu("BattleInfoPanel", 26, true, false, true);
		}
	}

	/// <summary>
	/// DFハード討伐ボタンを押した時の処理
	/// </summary>
	private void HuntHardMode()
	{
		if (UIController.Instance.IsLockBattle)
		{
			UIController.Instance.CallPopUp(
				"LockBattleLabel", this, false, 0, true);
		}
		else
		{
			// コラボイベントのハード討伐をよぶ
			UIController.Instance.CallMenu("BattleInfoPanel", 27, true, false, true);
		}
	}

	/// <summary>
	/// コラボイベントのWEBサイトへ飛ぶ
	/// </summary>
	private void OpenCoworkOfficialSite()
	{
		string text = LanguageLibrary.GetText("OffSiteMsg");
		popup.Setup(string.Empty, text, null, this, true, 0, false);
		popup.Hide(false);
		// Set after Setup and Hide, so Next on this popup reaches the OpenURL branch.
		popup.No = JumpWebNo;
	}

	/// <summary>
	/// 閉じる時の処理
	/// </summary>
	public override void Close()
	{
	}

	/// <summary>
	/// UIDressupPanelで押された時の処理
	/// </summary>
	public override void End()
	{
	}

	/// <summary>
	/// ポップアップが出ている時にそれを閉じて次のメソッドを呼び出す
	/// </summary>
	protected override void TapPopUpNextButton()
	{
		popup.Hide(true);

		if (popup.No == 0)
		{
			// Jewels are checked first but deducted only after BuildFloor succeeds, so a failed
			// build costs nothing and shows nothing further.
			if (ApplicationDataManager.AppData.IsSubJewel(HQJewelValue))
			{
				if (FloorManager.Instance.BuildFloor("event01", false, true, false))
				{
					// A negative amount removes the 50 jewels from the stored total.
					ApplicationDataManager.AppData.AddJewel(-HQJewelValue, 90, true, true);
					
					// H.Q開放時のSEを鳴らす.
					BriterenSoundManager.playSe(seBuild, 1f, 1f, false, 1);
					
					PopUpData popup2 = PopUpLibrary.GetData("BuildEventFloor01");
					
					if (popup2 != null)
					{
						string title = LanguageLibrary.GetText(popup2.Title);
						string text = LanguageLibrary.GetText(popup2.Text);
						popup.Setup(title, text, popup2.Icon, this, false, 0, false);
						popup.Hide(false);
					}
					
					// The menu closes right after the completion popup is shown. The next Init
					// sees the floor exists and disables the button.
					CloseMenu();
				}
			}
			else
				popup = UIController.InsufficientJewel(1, this);
		}
		else if (popup.No == 1)
		{
			// ジュエル課金.
			UIController.Instance.CallMenu("JewelMenuPanel", 0, true, false, true);
		}
		else if (popup.No == JumpWebNo)
		{
			// 設定されているURLに飛ぶ.
			Application.OpenURL(coworkOfficialURL);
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
