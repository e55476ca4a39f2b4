/*
 * Drives the jewel purchase menu. On Init it hides every buy button, then requires terms-of-use
 * consent and age consent, both stored in PlayerPrefs, before the menu can load; one shared popup
 * asks for each in turn. Once both are given, RunJewelProcess starts DownLoadNotice, which waits
 * for the Notice download and hands off to InquiryPurchaseServer. Only when both succeed does
 * InitSetting fill the fixed buttons plus one dynamic slot (a limited item, else a bargain, else
 * info text). Update rebuilds the menu when a bargain or gift flag changes, and Close stops both
 * coroutines and the loading indicator, resumes the battle and calls whenEnd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UIJewelMenuController : UISubController
{
	/// <summary>
	/// Popup states; the int value is passed to the popup's Setup and read back from its No to
	/// decide what the Next and Back buttons do.
	/// </summary>
	public enum JEWEL_MENU_POPUP_STATUS
	{
		JMPS_TERMS_CONFIRM	= 50,	// 利用規約確認
		JMPS_TERMS_OPEN,	// 利用規約確認
		JMPS_AGE_CONFIRM,	// 年齢確認
	}

	public string TermsOfUseUrl;
	public bool isDebug = false;

	// Prefab
	public GameObject termsPopupConfirmPrefab;

	// オブジェクト
	private UIPopUpTermsOfUseConfirm        termsConfirmWindow;								// 利用規約確認・年齢確認ウインドウ

	/// <summary>
	/// Fixed purchase buttons; each non-null entry gets the next consecutive index, which selects
	/// its price, jewel amount and sale value.
	/// </summary>
	public UIBuyJewelButton[] buttons;
	private int dynJewel = 0;
	/// <summary>
	/// Jewel amount of the notice's limited item, filled by GetAndroidDynamicItem through ref; zero
	/// or less keeps that item from being shown.
	/// </summary>
	private int dynItemJewelValue = 0;
	public UIBuyJewelButton dynButton;
	public SpriteText dynExpire;
	public SpriteText dynExtra;
	public AudioClip seButton;
	private ApplicationData myAppData;
	/// <summary>
	/// Purchase index remembered by BuyJewel or setJewelIndex and used by AddJewel.
	/// </summary>
	private int mIndex = 0;
	public tk2dSprite[] infoSprites;
	// より時間が掛かったらおかしいと思って良いはずの値。未設定は１分
	public float OpenJewelMenuTimeOutInterval = 60f;

	/// <summary>
	/// Set only while the dynamic slot shows a bargain, so UpdateBargain knows to poll the
	/// identifier kept in existBargainId.
	/// </summary>
	private bool existBargainFlag = false;
	private string dynPrice = string.Empty;

	// 金額に通貨記号をつける
	public string yenSymbol = string.Empty;
	/// <summary>
	/// Price strings for the fixed buttons in button order; a five-entry fallback list is added
	/// when the account manager returns none.
	/// </summary>
	private List<string> priceWithCurrencySymbol = new List<string>();
	int existBargainId = -1;

	/// <summary>
	/// Set in Awake, so the most recently awoken instance is the one returned.
	/// </summary>
	public static UIJewelMenuController Instance = null;
	public int setJewelIndex {set {mIndex = value;}}

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	/// <summary>
	/// The dynamic widgets are hidden only when all three are assigned. ConfirmTermsOfUse must come
	/// last because it may go straight on to loading and building the buttons.
	/// </summary>
	public override void Init()
	{
		foreach( UIBuyJewelButton button in buttons )
		{
			if( button != null )
			{
				button.Hide(true);
			}
		}
		if( dynButton != null && dynExpire != null && dynExtra != null )
		{
			dynButton.Hide(true);
			dynExpire.Hide(true);
			dynExtra.Hide(true);
		}

		SetInfoVisibility(false);

		if( myAppData == null )
		{
			myAppData = ApplicationDataManager.AppData;
		}

		ConfirmTermsOfUse();

	}

	// Update is called once per frame
	void Update()
	{
		// Each frame checks for a bargain or gift change; both checks wait while Notice is still
		// loading.
		UpdateBargain();
		UpdateGift();
	}

	/// <summary>
	/// First step of the consent chain: without stored terms consent it shows the terms popup and
	/// stops; otherwise ConfirmAge runs, which in turn starts loading once age consent exists.
	/// </summary>
	public void ConfirmTermsOfUse()
	{
		if (!GetConsentTermsOfUse()) 
		{
			CreateConfirmWindow ();  ///< 利用規約・年齢確認ウインドウ生成
			// CreateConfirmWindow leaves the field null on any failure, so nothing is shown and
			// the menu stays empty.
			if (termsConfirmWindow == null) 
			{
				return;
			}
			termsConfirmWindow.gameObject.SetActiveRecursively (true);  ///< 利用規約確認ダイアログを表示
			CallPopUpMenu (JEWEL_MENU_POPUP_STATUS.JMPS_TERMS_CONFIRM);  ///< 利用規約確認ウインドウを作成
		} 
		else 
		{
			ConfirmAge ();
		}
	}

	// 年齢確認を行う
	public void ConfirmAge()
	{
		if (!GetConsentAge ()) 
		{
			CreateConfirmWindow();  ///< 利用規約・年齢確認ウインドウ生成

			// 年齢確認ダイアログを表示
			if (termsConfirmWindow == null) 
			{
				return;
			}
			termsConfirmWindow.gameObject.SetActiveRecursively(true);
			CallPopUpMenu (JEWEL_MENU_POPUP_STATUS.JMPS_AGE_CONFIRM);  ///< 年齢確認ウインドウを作成
		} 
		else 
		{
			RunJewelProcess();
		}
	}

	// 利用規約・年齢確認ウインドウを設定する
	public void CreateConfirmWindow()
	{
		// prefab取得
		if (termsConfirmWindow == null) 
		{
			// The popup is built only once and then reused; each early return leaves
			// termsConfirmWindow null for callers to check. It is parented under the child named
			// Base with a local z of -10 and unit scale.
			if (termsPopupConfirmPrefab == null)
			{
				return;
			}
			
			GameObject item = Instantiate (termsPopupConfirmPrefab) as GameObject;
			if (item == null) 
			{
				return;
			}
			
			Transform uiTarget = transform.Find("Base");
			if (uiTarget == null) 
			{
				return;
			}
			
			item.transform.parent 		= uiTarget;
			item.transform.localPosition 	= new Vector3(0, 0, -10.0f);
			item.transform.localRotation 	= Quaternion.identity;
			item.transform.localScale 		= Vector3.one;
			
			termsConfirmWindow = item.GetComponent<UIPopUpTermsOfUseConfirm>();
			if (termsConfirmWindow == null)
			{
				return;
			}
		}
	}

	// 	ジュエル購入を続けるための処理を実行する
	public void RunJewelProcess()
	{
		// Started by name so that Close can stop it with StopCoroutine using the same string; a
		// coroutine started from an IEnumerator object cannot be stopped by name.
		StartCoroutine ("DownLoadNotice");
	}

	public bool GetConsentTermsOfUse()
	{
		// GetInt returns 0 for a missing key, so a fresh install counts as not consented; only the
		// stored value 1 means consent.
		int termsConfirm = PlayerPrefs.GetInt ("ConsentTermsOfUse");
		if (termsConfirm == 1) 
		{
			return true;
		}
		
		return false;
	}
	
	public void SetConsentTermsOfUse(bool flag)
	{
		int setConsent = 0;
		if (flag) 
		{
			setConsent = 1;
		}
		
		// Save writes the preference out immediately instead of waiting for a normal application
		// quit.
		PlayerPrefs.SetInt ("ConsentTermsOfUse", setConsent);
		PlayerPrefs.Save();
	}

	public bool GetConsentAge()
	{
		int termsAgeConfirm = PlayerPrefs.GetInt ("ConsentAge");
		if (termsAgeConfirm == 1) 
		{
			return true;
		}
		
		return false;
	}
	
	public void SetConsentAge(bool flag)
	{
		int setConsent = 0;
		if (flag) 
		{
			setConsent = 1;
		}
		
		PlayerPrefs.SetInt ("ConsentAge", setConsent);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Rebuilds every button from the account manager's current product data; it runs after the
	/// purchase inquiry succeeds and again whenever a bargain or gift update is seen.
	/// </summary>
	void InitSetting (bool isReload = false)
	{
		SetInfoVisibility(false);
		if( dynButton != null )
		{
			dynButton.Hide(true);
		}
		if( dynExpire != null )
		{
			dynExpire.Hide(true);
		}
		if( dynExtra != null )
		{
			dynExtra.Hide(true);
		}

		// Default, notice and gift product data are registered before any amount, sale or gift
		// lookup below.
		BriterenAccountManager.Instance.EntryDefaultJewelProduct();
		BriterenAccountManager.Instance.EntryNoticeJewelProduct();
		BriterenAccountManager.Instance.EntryJewelBuyGift();
		priceWithCurrencySymbol = BriterenAccountManager.Instance.GetPriceAndCurrencyAndroid();

		int index = 0;
		// 支払い基本ボタンのセットアップ
		foreach( UIBuyJewelButton button in buttons )
		{
			if( button != null )
			{
				button.Hide(false);

				string price = null;
				// The fallback is added at the first non-null button and then reused by the rest.
				if( priceWithCurrencySymbol.Count < 1 )
				{
					priceWithCurrencySymbol.Add("\\100");
					priceWithCurrencySymbol.Add("\\450");
					priceWithCurrencySymbol.Add("\\800");
					priceWithCurrencySymbol.Add("\\1,500");
					priceWithCurrencySymbol.Add("\\2,600");
				}
				price = priceWithCurrencySymbol[index];
				int jewelValue = BriterenAccountManager.Instance.GetDefaultJewelAmount(index);
				int saleValue = BriterenAccountManager.Instance.GetJewelSaleValue(index);
				button.InitSetting(index,
				                   jewelValue,
				                   this,
				                   price,
				                   saleValue);
				// The gift lookup uses the sale amount when there is one; e.g. a default of 100
				// with a sale of 120 looks up the gift for 120, while a sale of 0 looks up 100.
				int checker = jewelValue;
				if (saleValue > 0)
				{
					checker = saleValue;
				}
				Notice.JewelBuyGift gift = BriterenAccountManager.Instance.GetJewelBuyGift(checker);
				if (gift != null)
				{
					button.InitGiftSetting(gift.giftItem, gift.expire, gift.offsetPos);
				}
				else
				{
					button.DisibleGift();
				}
				++index;
			}
		}
		// Dynamic slot priority: the notice's limited item when it has a price, a positive amount
		// and an expiry; else an available bargain; else the info sprites and sale text are shown
		// instead.
		BriterenAccountManager.AndroidProducts dynamicItem = GetAndroidDynamicItem(ref dynItemJewelValue);
		string expire = Notice.dynamicItem.ExpireDateString;
		Notice.BargainJewel bargain = BriterenAccountManager.Instance.GetAvailableBargainJewel();
		existBargainFlag = false;
		// Cleared on each rebuild so a bargain that is no longer available stops being polled.
		existBargainId = -1;
		// 動的アイテムをセットアップ
		if( !string.IsNullOrEmpty(dynamicItem.price) &&
		    dynItemJewelValue > 0 &&
		    !string.IsNullOrEmpty(expire) )
		{
			if( dynButton == null || dynExpire == null ) {return;}
			dynButton.Hide(false);
			dynExpire.Hide(false);

			if (LibraryManager.IsJapaneseLanguage ())
			{
				// dynButton takes the index after the last fixed button. Japanese display parses
				// the price and groups thousands, e.g. "1500" becomes "1,500" under a
				// comma-grouping culture; other languages show the raw string.
				dynButton.InitSetting(
					index,
					dynItemJewelValue,
					this,
					dynamicItem.currency_symbol + " " + string.Format("{0:n0}", (double.Parse(dynamicItem.price))),
					0
					);
			}
			else
			{
				dynButton.InitSetting(
					index,
					dynItemJewelValue,
					this,
					dynamicItem.currency_symbol + " " + dynamicItem.price,
					0
					);
			}
			Notice.JewelBuyGift gift = BriterenAccountManager.Instance.GetJewelBuyGift(dynItemJewelValue);
			if (gift != null)
			{
				dynButton.InitGiftSetting(gift.giftItem, gift.expire, gift.offsetPos);
			}
			else
			{
				dynButton.DisibleGift();
			}
			// The label uses the first two slash-separated parts, e.g. "a/b" gives "a/b" and
			// "a/b/c/d" gives "a/b"; a string with no slash or with exactly three parts clears it.
			string[] expireArray = expire.Split('/');
			if (expireArray.Length > 1 && expireArray.Length != 3)
			{
				SetJewelExpireLabel(expireArray[0] + "/" + expireArray[1]);
			}
			else
			{
				dynExpire.Text = string.Empty;
			}
			dynExpire.transform.localPosition = new Vector3(-0.4057f, -0.0506f, -0.15f);
		}
		else if (bargain != null)
		{
			if( dynButton == null || dynExpire == null || dynExtra == null ) {return;}
			dynButton.Hide(false);
			dynExpire.Hide(false);
			dynExtra.Hide(false);

			if (LibraryManager.IsJapaneseLanguage ())
			{
				dynButton.InitSetting(
					index,
					bargain.jewel,
					this,
					dynamicItem.currency_symbol + " " + string.Format("{0:n0}", (double.Parse(bargain.price))),
					0
					);
			}
			else
			{
				dynButton.InitSetting(
					index,
					bargain.jewel,
					this,
					dynamicItem.currency_symbol + " " + bargain.price,
					0
					);
			}
			dynButton.DisibleGift();
			BriterenAccountManager.Instance.SetBargainJewelAtPurchaseList(bargain);
			SetJewelExpireLabel(bargain.expire);
			dynExtra.Text = LanguageLibrary.GetText("JewelBargainOnlyOnce");
			dynExpire.transform.localPosition = new Vector3(-0.4256f, -0.01482f, -0.15f);
			existBargainFlag = true;
			existBargainId = bargain.identifier;
		}
		else
		{
			SetInfoVisibility(true);
			SetSaleLabel();
		}
	}

	/// <summary>
	/// Rebuilds only while a bargain is shown and the account manager flags that bargain's
	/// identifier. InitSetting then resets the flag and sets it again only if a bargain is still
	/// available.
	/// </summary>
	void UpdateBargain()
	{
		if (!existBargainFlag)
		{
			return;
		}
		if (!BriterenAccountManager.Instance.IsBargainJewelFlag(existBargainId))
		{
			return;
		}
		if (Notice.Instance == null ||
		    Notice.Instance.IsLoading)
		{
			return;
		}
		InitSetting(true);
	}

	/// <summary>
	/// Rebuilds once for each raised IsGiftUpdate, because the flag is cleared after the rebuild.
	/// While Notice is loading the flag stays set, so the rebuild waits for the download.
	/// </summary>
	void UpdateGift()
	{
		if (!BriterenAccountManager.Instance.IsGiftUpdate)
		{
			return;
		}
		if (Notice.Instance == null ||
		    Notice.Instance.IsLoading)
		{
			return;
		}
		InitSetting(true);
		BriterenAccountManager.Instance.IsGiftUpdate = false;
	}

	/// <summary>
	/// UntilLabel is a format string that takes the expiry as {0}; a null or empty expiry clears
	/// the text.
	/// </summary>
	void SetJewelExpireLabel(string expire)
	{
		if (dynExpire == null)
		{
			return;
		}
		if (expire != null && expire.Length > 0 )
		{
			dynExpire.Text = string.Format(LanguageLibrary.GetText("UntilLabel"), expire);
		}
		else
		{
			dynExpire.Text = string.Empty;
		}
	}

	/// <summary>
	/// Both loading coroutines are stopped by the names they were started with, so a pending
	/// download cannot build the menu after it closes.
	/// </summary>
	public override void Close()
	{
		StopCoroutine ("DownLoadNotice");
		StopCoroutine ("InquiryPurchaseServer");
		if( UILoadingIndicator.Instance.IsPlaying() )
		{
			UILoadingIndicator.Instance.Stop();
		}
		if( myAppData != null && myAppData.IsBattleMode() )
		{
			BattleController.Instance.BattleContinue();
		}
		if (whenEnd != null)
		{
			whenEnd();
		}
	}

	public override void End()
	{
		Close();
	}

	/// <summary>
	/// Taps are ignored while the spinner plays or Notice is downloading. The index is stored so
	/// that AddJewel credits the same product.
	/// </summary>
	public void BuyJewel(int index)
	{
		if( UILoadingIndicator.Instance.IsPlaying() ) { return; }
		if (Notice.Instance == null ||
		    Notice.Instance.IsLoading)
		{
			return;
		}
		BriterenSoundManager.playSe(seButton, 1f, 1f, false, 1);
		mIndex = index;
		if( isDebug )
		{
			BriterenAccountManager.Instance.BuyJewel(index, this);
		}
		else
		{
			BriterenAccountManager.Instance.BuyJewel(index, this);
		}
	}

	public void AddJewel()
	{
		// Credits the amount the account manager reports for mIndex, so mIndex must already be set
		// by BuyJewel or setJewelIndex.
		BriterenAccountManager.Instance.AddJewel(mIndex, BriterenAccountManager.Instance.GetPurchaseJewelAmount(mIndex), true, false);
	}

	/// <summary>
	/// labels[2] gets the title and labels[1] the body; a non-empty sale string from Notice is
	/// inserted into the sale title format.
	/// </summary>
	private void SetSaleLabel()
	{
		if (Notice.Instance == null)
		{
			return;
		}
		if (labels == null)
		{
			return;
		}
		if( string.IsNullOrEmpty(Notice.Instance.GetChangeSale())) {
			labels[2].Text = LanguageLibrary.GetText("JewelMenuInfoTitle");
			labels[1].Text = LanguageLibrary.GetText("JewelMenuInfo");
		} else {
			string format = LanguageLibrary.GetText("JewelSaleMenuInfoTitle");
			labels[2].Text = string.Format(format, Notice.Instance.GetChangeSale());
			labels[1].Text = LanguageLibrary.GetText("JewelSaleMenuInfo");
		}
	}

	/// <summary>
	/// Shows or hides the info sprites and label slots 1 and 2 together; InitSetting hides them
	/// first and shows them only when the dynamic slot stays empty.
	/// </summary>
	private void SetInfoVisibility(bool isVisible)
	{
		foreach (tk2dSprite sprite in infoSprites)
		{
			if( sprite != null )
			{
				sprite.Hide(!isVisible);
			}
		}
		if (labels != null)
		{
			labels[1].Hide(!isVisible);
			labels[2].Hide(!isVisible);
		}
	}

	public void ShowDynamicItem()
	{
		InitSetting(true);
	}
	
	/// <summary>
	/// Picks the notice item's price by system language: Japanese uses the JP price and the first
	/// character of yenSymbol, any other language the US price and '$'. The amount goes out through
	/// jewelValue, and the price is also kept in dynPrice.
	/// </summary>
	BriterenAccountManager.AndroidProducts GetAndroidDynamicItem(ref int jewelValue)
	{
		dynJewel = Notice.dynamicItem.JewelValue;
		string cs = yenSymbol;
		if( Application.systemLanguage == SystemLanguage.Japanese )
		{
			dynPrice = Notice.dynamicItem.ItemJPPrice;
		}
		else
		{
			dynPrice = Notice.dynamicItem.ItemUSPrice;
			cs = "$";
		}
		jewelValue = dynJewel;
		return new BriterenAccountManager.AndroidProducts()
		{
			price           = dynPrice,
			currency_symbol = cs.ToCharArray()[0],
		};
	}

	/// <summary>
	/// Chooses the JP, KR or US price by system language, keeps it in dynPrice and returns the
	/// amount through jewelValue; the returned symbol is yenSymbol.
	/// </summary>
	BriterenAccountManager.iOSProducts GetDefaultDynamicItem(ref int jewelValue)
	{
		dynJewel = Notice.dynamicItem.JewelValue;
		string cs = yenSymbol;
		if( Application.systemLanguage == SystemLanguage.Japanese )
		{
			dynPrice = Notice.dynamicItem.ItemJPPrice;
		}
		else if( Application.systemLanguage == SystemLanguage.Korean )
		{
			dynPrice = Notice.dynamicItem.ItemKRPrice;
			cs = "₩";
		}
		else
		{
			dynPrice = Notice.dynamicItem.ItemUSPrice;
			cs = "$";
		}
		cs = yenSymbol;
		jewelValue = dynJewel;
		return new BriterenAccountManager.iOSProducts()
		{
			price           = dynPrice,
			currency_symbol = cs,
		};
	}

	/// <summary>
	/// Reconfigures the one shared popup for the given state and passes the state as an int that
	/// the tap handlers read back; only the terms state gets a second text.
	/// </summary>
	public void CallPopUpMenu( JEWEL_MENU_POPUP_STATUS popupState )
	{
		if (termsConfirmWindow == null) 
		{
			return;
		}

		if (popupState == JEWEL_MENU_POPUP_STATUS.JMPS_TERMS_CONFIRM)
		{
			termsConfirmWindow.Setup(LanguageLibrary.GetText("TermsofuseConfirmLabel"), LanguageLibrary.GetText("TermsofuseLabel"), this, (int)popupState);
		}
		else if (popupState == JEWEL_MENU_POPUP_STATUS.JMPS_TERMS_OPEN)
		{
			termsConfirmWindow.Setup(LanguageLibrary.GetText("TermsofuseOpenConfirmLabel"), string.Empty, this, (int)popupState);
		}
		else if (popupState == JEWEL_MENU_POPUP_STATUS.JMPS_AGE_CONFIRM)
		{
			termsConfirmWindow.Setup(LanguageLibrary.GetText("AgeConfirmLabel"), string.Empty, this, (int)popupState);
		}
	}

	// 利用規約用特別ボタンタップ
	protected void TapTermsSpecialButton()
	{
		// Switches the popup to the open-terms prompt, whose Next opens TermsOfUseUrl.
		if (termsConfirmWindow == null) 
		{
			return;
		}
		CallPopUpMenu (JEWEL_MENU_POPUP_STATUS.JMPS_TERMS_OPEN);
	}
	
	// 次へを押すとステータス値によって挙動が変わる
	protected void TapTermsNextButton()
	{
		if (termsConfirmWindow == null) 
		{
			return;
		}
		// Terms confirm stores consent and moves to age confirm. Open-terms launches the browser
		// and returns to terms confirm. Age confirm stores consent, starts loading and hides the
		// popup.
		switch ((JEWEL_MENU_POPUP_STATUS)termsConfirmWindow.No) 
		{
		case JEWEL_MENU_POPUP_STATUS.JMPS_TERMS_CONFIRM:
			// 利用規約を利用する場合は年齢確認のダイアログを表示するように処理を続ける
			SetConsentTermsOfUse (true);  ///< 利用する
			CallPopUpMenu (JEWEL_MENU_POPUP_STATUS.JMPS_AGE_CONFIRM);
			break;
		case JEWEL_MENU_POPUP_STATUS.JMPS_TERMS_OPEN:
			// ブラウザを起動して利用規約を表示する
			Application.OpenURL(TermsOfUseUrl);
			CallPopUpMenu (JEWEL_MENU_POPUP_STATUS.JMPS_TERMS_CONFIRM);
			break;
		case JEWEL_MENU_POPUP_STATUS.JMPS_AGE_CONFIRM:
			// 年齢確認後、ジュエルメニューの一連の処理を実行
			SetConsentAge(true);
			RunJewelProcess();
			termsConfirmWindow.gameObject.SetActiveRecursively(false);
			break;
		}
	}
	
	// 戻るを押すと確認用の判定で利用規約を利用しないので処理を抜ける
	protected void TapTermsBackButton()
	{
		if (termsConfirmWindow == null) 
		{
			return;
		}
		
		// Refusing terms or age hides the popup and closes the whole menu without storing
		// anything; from open-terms it returns to terms confirm.
		switch ((JEWEL_MENU_POPUP_STATUS)termsConfirmWindow.No) 
		{
		case JEWEL_MENU_POPUP_STATUS.JMPS_TERMS_CONFIRM:
			// 利用規約を拒んでいるのでジュエルメニューを抜ける
			termsConfirmWindow.gameObject.SetActiveRecursively(false);
			UIController.Instance.CloseMenu();
			break;
		case JEWEL_MENU_POPUP_STATUS.JMPS_TERMS_OPEN:
			// 利用規約確認へ戻る
			CallPopUpMenu (JEWEL_MENU_POPUP_STATUS.JMPS_TERMS_CONFIRM);
			break;
		case JEWEL_MENU_POPUP_STATUS.JMPS_AGE_CONFIRM:
			// 年齢確認を拒んでいるのでジュエルメニューを抜ける
			termsConfirmWindow.gameObject.SetActiveRecursively(false);
			UIController.Instance.CloseMenu();
			break;
		}
	}

	/// <summary>
	/// The generic popup's Next and Back buttons both just hide it.
	/// </summary>
	protected override void TapPopUpNextButton()
	{
		popup.Hide(true);
	}

	protected override void TapPopUpBackButton()
	{
		popup.Hide(true);
	}

	/// <summary>
	/// Clears the old dynamic item and restarts the Notice download, polling every 0.1 s until it
	/// finishes or the timeout passes; on a timeout, control falls through to the IsDownLoad check.
	/// </summary>
	IEnumerator DownLoadNotice () 
	{
		// ダウンロードの挙動しよう
		if (Notice.Instance == null) 
		{
			UIController.InvalidPurchaseNotNotice();
			yield break;
		}
		
		if( !UILoadingIndicator.Instance.IsPlaying() )
		{
			UILoadingIndicator.Instance.Play();
		}
		Notice.Instance.ClearDynamicItem();  ///< 動的アイテムをクリア
		Notice.Instance.StartChecking();  ///< お知らせダウンロードを行う
		float timeOutTime = Time.time + OpenJewelMenuTimeOutInterval;
		while (Notice.Instance.IsLoading) 
		{
			if (timeOutTime < Time.time)
			{
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
		
		// On success the products are registered and InquiryPurchaseServer takes over the spinner,
		// started by name so Close can stop it. On failure the invalid-purchase notice is shown
		// and the spinner stops here.
		if (Notice.Instance.IsDownLoad) 
		{
			BriterenAccountManager.Instance.EntryDefaultJewelProduct (); ///< 通貨情報をセットアップ
			BriterenAccountManager.Instance.EntryNoticeJewelProduct ();
			BriterenAccountManager.Instance.EntryJewelBuyGift ();
			StartCoroutine ("InquiryPurchaseServer");
		} 
		else 
		{
			UIController.InvalidPurchaseNotNotice();
			if( UILoadingIndicator.Instance.IsPlaying() )
			{
				UILoadingIndicator.Instance.Stop();
			}
		}
	}

	/// <summary>
	/// Waits for the purchase-server inquiry with the same timeout and 0.1 s polling, builds the
	/// menu only on a positive result, and stops the spinner at the end in either case.
	/// </summary>
	IEnumerator InquiryPurchaseServer()
	{
		BriterenAccountManager.Instance.InquiryPurchaseServer();
		float timeOutTime = Time.time + OpenJewelMenuTimeOutInterval;
		while (BriterenAccountManager.Instance.IsPurchaseServerInquiry)
		{
			if (timeOutTime < Time.time)
			{
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
		
		if (BriterenAccountManager.Instance.IsInquiryResult)
		{
			InitSetting();
		}
		else
		{
			UIController.InvalidPurchaseNotNotice();
		}
		if( UILoadingIndicator.Instance.IsPlaying() )
		{
			UILoadingIndicator.Instance.Stop();
		}
	}
}
