// Stand-in for prime31's GoogleSkuInfo: a product's store listing.
public class GoogleSkuInfo
{
	public string productId { get; internal set; }
	public string type { get; internal set; }
	public string title { get; internal set; }
	public string description { get; internal set; }
	public string price { get; internal set; }
}
