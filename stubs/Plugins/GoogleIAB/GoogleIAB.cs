// Stand-in for prime31's GoogleIAB: billing that answers unpaid. Every purchase fails as cancelled by the user,
// except one right after a test itself sets TestPayNext. Listings come from <data folder>/google_iab_skus.json:
// { "sku": { "title": "...", "description": "...", "price": "..." } }; an absent file or sku has no listing.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class GoogleIAB
{
	public static bool TestPayNext;

	/// <summary>
	/// Owned purchases live only in memory and are gone after a restart, whereas Google Play keeps
	/// unconsumed ones.
	/// </summary>
	private static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
	private static int orderCount;

	public static void init(string publicKey)
	{
		// The public key is ignored and billing is always reported supported; the real plugin
		// binds to Google Play first and may report it unsupported.
		GoogleIABManager.RaiseBillingSupported();
	}

	public static void queryInventory(string[] skus)
	{
		Hashtable listings = Prime31Json.Load(Path.Combine(Application.persistentDataPath, "google_iab_skus.json")) as Hashtable ?? new Hashtable();
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			Hashtable listing = listings[sku] as Hashtable;
			if (listing != null)
			{
				infos.Add(new GoogleSkuInfo
				{
					productId = sku,
					type = "inapp",
					title = (string)listing["title"] ?? sku,
					description = (string)listing["description"] ?? string.Empty,
					price = (string)listing["price"] ?? string.Empty
				});
			}
		}
		GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(owned), infos);
	}

	public static void purchaseProduct(string sku)
	{
		purchaseProduct(sku, string.Empty);
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		if (!TestPayNext)
		{
			GoogleIABManager.RaisePurchaseFailed("User canceled. (response: 1:User Canceled)");
			return;
		}
		TestPayNext = false;
		orderCount++;
		GooglePurchase purchase = new GooglePurchase
		{
			orderId = "test." + orderCount,
			productId = sku,
			developerPayload = developerPayload,
			purchaseTime = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
			purchaseState = 0,
			purchaseToken = "test-token." + orderCount,
			signature = string.Empty
		};
		purchase.originalJson = System.Text.Json.JsonSerializer.Serialize(new
		{
			purchase.orderId,
			purchase.productId,
			purchase.purchaseTime,
			purchase.purchaseState,
			purchase.developerPayload,
			purchase.purchaseToken
		});
		owned.Add(purchase);
		GoogleIABManager.RaisePurchaseSucceeded(purchase);
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = owned.Find(p => p.productId == sku);
		if (purchase == null)
		{
			GoogleIABManager.RaiseConsumeFailed("Item not owned: " + sku);
			return;
		}
		owned.Remove(purchase);
		GoogleIABManager.RaiseConsumeSucceeded(purchase);
	}
}
