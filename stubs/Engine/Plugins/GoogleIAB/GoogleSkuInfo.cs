// Stand-in for the Prime31 Google billing plugin's GoogleSkuInfo: a product of the store listing as
// PurchaseManager reads it (productId, the price shown to the player), plus its title.
public class GoogleSkuInfo
{
	public string productId;
	public string price;
	public string title;
}
