// The game's jewel shop account: products and store prices, the notice's sale, bargain and gift offers, purchases through
// Google billing and the purchase-server inquiry. Jewels are credited only for a purchase that billing reported as paid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using UnityEngine;

/// <summary>
/// Awake registers the billing callbacks, BuyJewel starts one purchase at a time, a billing event
/// ends it, and AddJewel credits it from paidPurchases. Sale amounts, the extra slot and gifts stay
/// empty until the Entry methods copy them from the notice.
/// </summary>
public class BriterenAccountManager : MonoBehaviour
{
	public class AndroidProducts
	{
		public string price;
		public char currency_symbol;
	}

	public class iOSProducts
	{
		public string price;
		public string currency_symbol;
	}

	/// <summary>
	/// One shop button: the sku bought from the store, the base jewel amount and the notice's sale
	/// amount, which replaces the base when it is above zero.
	/// </summary>
	class Product
	{
		public string sku;
		public int jewel;
		public int saleJewel;
		/// <summary>
		/// -1 means not a bargain; AddJewel records a bought flag only when this is 0 or more.
		/// </summary>
		public int bargainId = -1;
	}

	// The five shop buttons; the amounts are the ones AnalyticManager books for the product codes -1..-5.
	static readonly string[] DefaultSkus = { "jewel_0010", "jewel_0025", "jewel_0100", "jewel_0250", "jewel_1000" };
	/// <summary>
	/// Same order as DefaultSkus: the sku at index i gives DefaultJewels[i] jewels.
	/// </summary>
	static readonly int[] DefaultJewels = { 10, 25, 100, 250, 1000 };
	// Index 5 is the notice's extra item or the bargain offer (the menu's dynamic button).
	const int ExtraIndex = 5;
	const string ExtraSku = "jewel_extra";
	const string BargainSkuPrefix = "jewel_bargain_";
	const string BargainFlagKey = "BargainJewelFlag";

	static BriterenAccountManager instance;

	/// <summary>
	/// Six slots: 0..4 are the default buttons set in Awake; slot 5 stays null until
	/// EntryNoticeJewelProduct or SetBargainJewelAtPurchaseList fills it.
	/// </summary>
	Product[] products = new Product[ExtraIndex + 1];
	/// <summary>
	/// Store price text by sku, filled by OnQueryInventorySucceeded; empty until the store answers
	/// a query.
	/// </summary>
	Dictionary<string, string> prices = new Dictionary<string, string>();
	/// <summary>
	/// Gifts keyed by the jewel amount a purchase must give.
	/// </summary>
	Dictionary<int, Notice.JewelBuyGift> gifts = new Dictionary<int, Notice.JewelBuyGift>();
	/// <summary>
	/// Purchases billing reported as paid and not yet credited; AddJewel looks one up by sku and
	/// removes it.
	/// </summary>
	List<GooglePurchase> paidPurchases = new List<GooglePurchase>();
	/// <summary>
	/// Sku of the purchase in flight; while it is set, BuyJewel refuses a second purchase until a
	/// billing event calls EndPending.
	/// </summary>
	string pendingSku;
	int pendingIndex = -1;
	UIJewelMenuController pendingMenu;

	public bool IsGiftUpdate { get; set; }
	public bool IsPurchaseServerInquiry { get; private set; }
	public bool IsInquiryResult { get; private set; }

	/// <summary>
	/// Returns the cached component, else one found in the scene, else a new one on its own
	/// GameObject that is kept across scene loads.
	/// </summary>
	public static BriterenAccountManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(BriterenAccountManager)) as BriterenAccountManager;
				if (instance == null)
				{
					GameObject go = new GameObject("BriterenAccountManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<BriterenAccountManager>();
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// Overwrites instance with this component and subscribes the three billing events that
	/// OnDestroy unsubscribes.
	/// </summary>
	void Awake()
	{
		instance = this;
		SetDefaultProducts();
		GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
		GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
		// The game's licence key is not shipped; billing runs without one.
		GoogleIAB.init(string.Empty);
	}

	/// <summary>
	/// Detaches the static event handlers so a destroyed component is not called back, and clears
	/// instance only when it points here.
	/// </summary>
	void OnDestroy()
	{
		GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
		GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Replaces slots 0..4 with fresh products, so their sale amounts return to 0; slot 5 is left
	/// as it is.
	/// </summary>
	void SetDefaultProducts()
	{
		for (int i = 0; i < DefaultSkus.Length; i++)
		{
			products[i] = new Product { sku = DefaultSkus[i], jewel = DefaultJewels[i] };
		}
	}

	/// <summary>
	/// Any index outside 0..5, or slot 5 while empty, gives null, which each caller here handles as
	/// nothing to buy or 0 jewels.
	/// </summary>
	Product GetProduct(int index)
	{
		return index >= 0 && index < products.Length ? products[index] : null;
	}

	#region products

	/// <summary>
	/// Resets the five buttons to their base amounts, dropping sale values, then asks the store for
	/// their prices, which arrive in OnQueryInventorySucceeded.
	/// </summary>
	public void EntryDefaultJewelProduct()
	{
		SetDefaultProducts();
		GoogleIAB.queryInventory(DefaultSkus);
	}

	/// <summary>
	/// Sale amounts are looked up by base amount: a change for 100 that is enabled with extJewel
	/// 120 makes slot 2 give 120 jewels, while a missing or disabled change sets 0. Slot 5 becomes
	/// the notice's dynamic item when its JewelValue is positive, else null, replacing any bargain
	/// set there.
	/// </summary>
	public void EntryNoticeJewelProduct()
	{
		for (int i = 0; i < DefaultSkus.Length; i++)
		{
			Notice.ChangeJewel change = Notice.Instance != null ? Notice.Instance.GetChangeJewel(products[i].jewel) : null;
			products[i].saleJewel = change != null && change.enable ? change.extJewel : 0;
		}
		products[ExtraIndex] = Notice.dynamicItem.JewelValue > 0 ? new Product { sku = ExtraSku, jewel = Notice.dynamicItem.JewelValue } : null;
	}

	public void EntryJewelBuyGift()
	{
		// Cleared first so gifts from an earlier notice do not remain; with no notice, none remain
		// at all.
		gifts.Clear();
		Dictionary<int, Notice.JewelBuyGift> noticeGifts = Notice.Instance != null ? Notice.Instance.GetJewelBuyGiftDictionary() : null;
		if (noticeGifts == null)
		{
			return;
		}
		foreach (KeyValuePair<int, Notice.JewelBuyGift> pair in noticeGifts)
		{
			gifts[pair.Key] = new Notice.JewelBuyGift(pair.Value);
		}
	}

	// The store's prices of the five buttons, or none when the store has not listed them all.
	public List<string> GetPriceAndCurrencyAndroid()
	{
		List<string> list = new List<string>();
		foreach (string sku in DefaultSkus)
		{
			string price;
			// Prices come in button order 0..4, and the first missing or empty one makes the whole
			// answer empty, so callers get five prices or none.
			if (!prices.TryGetValue(sku, out price) || string.IsNullOrEmpty(price))
			{
				return new List<string>();
			}
			list.Add(price);
		}
		return list;
	}

	public int GetDefaultJewelAmount(int index)
	{
		Product product = GetProduct(index);
		return product != null ? product.jewel : 0;
	}

	public int GetJewelSaleValue(int index)
	{
		Product product = GetProduct(index);
		return product != null ? product.saleJewel : 0;
	}

	/// <summary>
	/// A positive sale amount wins: base 25 with saleJewel 30 gives 30, with saleJewel 0 gives 25;
	/// an empty or out-of-range slot gives 0.
	/// </summary>
	public int GetPurchaseJewelAmount(int index)
	{
		Product product = GetProduct(index);
		if (product == null)
		{
			return 0;
		}
		return product.saleJewel > 0 ? product.saleJewel : product.jewel;
	}

	// A gift for buying this many jewels, while it lasts and its item is not owned yet.
	public Notice.JewelBuyGift GetJewelBuyGift(int jewelAmount)
	{
		Notice.JewelBuyGift gift;
		// No gift for exactly this amount, or one past its last day, gives null.
		if (!gifts.TryGetValue(jewelAmount, out gift) || IsExpired(gift.expire))
		{
			return null;
		}
		AvatarPartsData item = AvatarPartsManager.Instance.GetAvatarPartsData(gift.giftItem);
		// The gift is also withheld when the avatar part it gives is already bought; when
		// GetAvatarPartsData returns null the gift is kept.
		return item != null && item.IsBuy ? null : gift;
	}

	public Notice.BargainJewel GetAvailableBargainJewel()
	{
		if (Notice.Instance == null || Notice.Instance.GetBargainJewelList() == null)
		{
			return null;
		}
		// Returns the first offer in list order that is enabled, not already bought on this device
		// according to PlayerPrefs, and not past its last day.
		foreach (Notice.BargainJewel bargain in Notice.Instance.GetBargainJewelList())
		{
			if (bargain.enable && !IsBargainJewelFlag(bargain.identifier) && !IsExpired(bargain.expire))
			{
				return bargain;
			}
		}
		return null;
	}

	public void SetBargainJewelAtPurchaseList(Notice.BargainJewel bargain)
	{
		// Overwrites slot 5, so a bargain replaces the notice's extra item; identifier 3 gives the
		// sku jewel_bargain_3.
		products[ExtraIndex] = new Product { sku = BargainSkuPrefix + bargain.identifier, jewel = bargain.jewel, bargainId = bargain.identifier };
	}

	// True once this bargain has been bought: each one sells only once.
	public bool IsBargainJewelFlag(int identifier)
	{
		return Array.IndexOf(PlayerPrefsX.GetIntArray(BargainFlagKey), identifier) >= 0;
	}

	/// <summary>
	/// Forgets every bought bargain, so each can be offered again.
	/// </summary>
	public void ClearBargainJewelFlag()
	{
		PlayerPrefs.DeleteKey(BargainFlagKey);
		PlayerPrefs.Save();
	}

	// An offer's last day, "2030.12.31" or "2030/12/31"; an unreadable or empty date never expires.
	static bool IsExpired(string expire)
	{
		DateTime last;
		// Dots become slashes before parsing, and M and d accept one or two digits.
		if (string.IsNullOrEmpty(expire) ||
		    !DateTime.TryParseExact(expire.Replace('.', '/'), "yyyy/M/d", CultureInfo.InvariantCulture, DateTimeStyles.None, out last))
		{
			return false;
		}
		// The parsed day has no time part, so the offer stays valid through its whole last day and
		// expires from the following day.
		return DateTime.Today > last;
	}

	void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		foreach (GoogleSkuInfo info in skus)
		{
			// A later answer overwrites the price of the same sku; the purchases in the answer are
			// ignored.
			prices[info.productId] = info.price;
		}
	}

	#endregion

	#region purchase

	public void BuyJewel(int index, UIJewelMenuController menu)
	{
		Product product = GetProduct(index);
		// An unknown slot or a purchase already in flight makes this call do nothing, with no
		// callback to the menu.
		if (product == null || pendingSku != null)
		{
			return;
		}
		pendingSku = product.sku;
		pendingIndex = index;
		pendingMenu = menu;
		if (UILoadingIndicator.Instance != null)
		{
			UILoadingIndicator.Instance.Play();
		}
		// The result arrives later through OnPurchaseSucceeded or OnPurchaseFailed, and both clear
		// the pending state.
		GoogleIAB.purchaseProduct(product.sku);
	}

	void OnPurchaseSucceeded(GooglePurchase purchase)
	{
		// Only the sku this component asked for is accepted; any other success is logged and
		// neither stored nor credited.
		if (pendingSku == null || purchase.productId != pendingSku)
		{
			Debug.LogWarning("BriterenAccountManager: billing reported an unrequested purchase of " + purchase.productId);
			return;
		}
		// Stored before the menu is told, because AddJewel credits only a purchase it finds in
		// paidPurchases.
		paidPurchases.Add(purchase);
		// Slot and menu are read before EndPending clears them.
		int index = pendingIndex;
		UIJewelMenuController menu = pendingMenu;
		EndPending();
		// With a menu, crediting goes through the menu's AddJewel with setJewelIndex set; without
		// one, this component credits the slot's sale-or-base amount itself, with the effect and
		// without a save upload.
		if (menu != null)
		{
			menu.setJewelIndex = index;
			menu.AddJewel();
		}
		else
		{
			AddJewel(index, GetPurchaseJewelAmount(index), true, false);
		}
	}

	void OnPurchaseFailed(string error)
	{
		// A failure with nothing pending is ignored, so a stray event does not show the
		// invalid-purchase message.
		if (pendingSku == null)
		{
			return;
		}
		Debug.Log("BriterenAccountManager: purchase of " + pendingSku + " not paid: " + error);
		EndPending();
		UIController.InvalidPurchase();
	}

	void EndPending()
	{
		pendingSku = null;
		pendingIndex = -1;
		pendingMenu = null;
		// The loading indicator is stopped only when it is running, pairing with the Play in
		// BuyJewel.
		if (UILoadingIndicator.Instance != null && UILoadingIndicator.Instance.IsPlaying())
		{
			UILoadingIndicator.Instance.Stop();
		}
	}

	// Credits a paid purchase of the product at index: the jewels, its gift item, its bargain flag; then consumes it.
	// Without a purchase that billing reported as paid, nothing is added.
	public void AddJewel(int index, int jewel, bool isAddEffect, bool isUploadSave)
	{
		Product product = GetProduct(index);
		// The paid purchase is matched by the slot's current sku, so the slot must still hold the
		// product that was bought; if slot 5 changed in between, nothing is credited.
		GooglePurchase purchase = product != null ? paidPurchases.Find(p => p.productId == product.sku) : null;
		if (purchase == null)
		{
			Debug.LogWarning("BriterenAccountManager: no paid purchase of product " + index + "; no jewels added.");
			return;
		}
		// Removed before crediting, so one paid purchase is credited at most once.
		paidPurchases.Remove(purchase);
		// The product code passed on is -(index+1): slot 0 gives -1, slot 5 gives -6. The amount
		// is the caller's jewel argument, not read from the product.
		ApplicationDataManager.AppData.AddJewel(jewel, -(index + 1), isAddEffect, true);
		// Consuming the purchase lets the store sell the same sku again.
		GoogleIAB.consumeProduct(product.sku);

		// A bargain adds its identifier to the bought list in PlayerPrefs, which hides it from
		// GetAvailableBargainJewel; any other product may instead unlock a gift.
		if (product.bargainId >= 0)
		{
			List<int> flags = new List<int>(PlayerPrefsX.GetIntArray(BargainFlagKey));
			flags.Add(product.bargainId);
			PlayerPrefsX.SetIntArray(BargainFlagKey, flags.ToArray());
			PlayerPrefs.Save();
		}
		else
		{
			// The gift is looked up by the slot's sale-or-base amount, not by the jewel argument,
			// and IsGiftUpdate is set only when UnLockParts returns true.
			Notice.JewelBuyGift gift = GetJewelBuyGift(GetPurchaseJewelAmount(index));
			if (gift != null && AvatarPartsManager.Instance.UnLockParts(gift.giftItem))
			{
				IsGiftUpdate = true;
			}
		}

		if (isUploadSave)
		{
			StartCoroutine(SaveFileManager.Instance.UploadSaveFile(true));
		}
	}

	#endregion

	#region purchase server

	// Asks the purchase server whether the shop is open: GET purchase_inquiry_url + user id, answer {"status":"ok"}.
	public void InquiryPurchaseServer()
	{
		// A running inquiry is stopped first, so only the latest request sets the result flags.
		StopCoroutine("InquiryCoroutine");
		// IsPurchaseServerInquiry stays true until the coroutine ends, and IsInquiryResult stays
		// false meanwhile.
		IsPurchaseServerInquiry = true;
		IsInquiryResult = false;
		StartCoroutine("InquiryCoroutine");
	}

	IEnumerator InquiryCoroutine()
	{
		// When the cached GUID is empty it is read from the database instead.
		string guid = CrazyTowerDatabaseHelper.UserGUID;
		if (string.IsNullOrEmpty(guid))
		{
			guid = CrazyTowerDatabaseHelper.Instance.SelectGUID();
		}
		WWW request = new WWW(Constants.URLs.purchase_inquiry_url + guid);
		yield return request;

		// A network error, empty body, parse error or missing status leaves this empty, so the
		// result is false.
		string status = string.Empty;
		if (request.error == null && !string.IsNullOrEmpty(request.text))
		{
			try
			{
				JsonReader reader = new JsonReader(request.text);
				while (reader.Read())
				{
					// The value after any property named status is kept, at any depth, and a later
					// one overwrites an earlier one.
					if (reader.Token == JsonToken.PropertyName && "status".Equals(reader.Value))
					{
						reader.Read();
						status = reader.Value != null ? reader.Value.ToString() : string.Empty;
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("BriterenAccountManager: unreadable purchase server answer: " + e.Message);
			}
		}
		// Only the exact, case-sensitive text ok makes the result true.
		IsInquiryResult = status == "ok";
		IsPurchaseServerInquiry = false;
	}

	#endregion
}
