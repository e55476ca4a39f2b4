// Stand-in for prime31's GooglePurchase: one bought item as the billing service reports it.
public class GooglePurchase
{
	public string orderId { get; internal set; }
	public string productId { get; internal set; }
	public string developerPayload { get; internal set; }
	public long purchaseTime { get; internal set; }
	public int purchaseState { get; internal set; }
	public string purchaseToken { get; internal set; }
	public string signature { get; internal set; }
	public string originalJson { get; internal set; }
}
