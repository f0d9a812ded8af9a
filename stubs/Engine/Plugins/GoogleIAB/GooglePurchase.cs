// Stand-in for the Prime31 Google billing plugin's GooglePurchase: a bought product as PurchaseManager reads
// it (productId, the signed order JSON and its signature), plus the order's ids.
public class GooglePurchase
{
	public string productId;
	public string orderId;
	public string purchaseToken;
	public string originalJson;
	public string signature;
}
