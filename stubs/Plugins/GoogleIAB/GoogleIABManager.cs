// Stand-in for prime31's GoogleIABManager: the static events through which GoogleIAB's answers reach the game.
using System;
using System.Collections.Generic;

public class GoogleIABManager : Prime31Manager<GoogleIABManager>
{
	public static event Action billingSupportedEvent;
	/// <summary>
	/// Nothing in this stub raises billingNotSupportedEvent or queryInventoryFailedEvent, which
	/// prime31's plugin fires when billing is unavailable or an inventory query fails.
	/// </summary>
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void RaiseBillingSupported()
	{
		Post(() => { if (billingSupportedEvent != null) billingSupportedEvent(); });
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		Post(() => { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); });
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		Post(() => { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); });
	}

	internal static void RaisePurchaseFailed(string error)
	{
		Post(() => { if (purchaseFailedEvent != null) purchaseFailedEvent(error); });
	}

	internal static void RaiseConsumeSucceeded(GooglePurchase purchase)
	{
		Post(() => { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); });
	}

	internal static void RaiseConsumeFailed(string error)
	{
		Post(() => { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); });
	}
}
