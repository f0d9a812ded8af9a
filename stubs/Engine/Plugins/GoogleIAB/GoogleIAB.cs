// Stand-in for the Prime31 Google billing plugin's GoogleIAB (Google Play is not here): the calls
// PurchaseManager's Google handler makes, answered a frame later through GoogleIABManager's events.
// Billing is supported once init is called; queryInventory lists every product asked for (price "$0.99",
// title from the id) with the purchases still owned; a purchase is not paid for and answers
// purchaseFailedEvent. Only a test may make a purchase go through, by calling TestMakeNextPurchaseSucceed
// first: that purchase then answers purchaseCompleteAwaitingVerificationEvent (order JSON, signature) and
// purchaseSucceededEvent, and stays owned until consumed. Nothing in the game or its settings reaches it.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

public static class GoogleIAB
{
	public const string StandInPrice = "$0.99";

	private static bool s_bound;
	private static bool s_nextPurchasePays;
	private static int s_orderCount;
	private static List<GooglePurchase> s_owned = new List<GooglePurchase>();

	public static void init(string publicKey)
	{
		s_bound = true;
		PluginEvents.Post(GoogleIABManager.RaiseBillingSupported);
	}

	public static void unbindService()
	{
		s_bound = false;
	}

	public static void queryInventory(string[] skus)
	{
		if (!s_bound)
		{
			PluginEvents.Post(delegate { GoogleIABManager.RaiseQueryInventoryFailed("Billing service is not set up"); });
			return;
		}
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		List<GooglePurchase> purchases = new List<GooglePurchase>();
		foreach (string sku in skus)
		{
			GoogleSkuInfo info = new GoogleSkuInfo();
			info.productId = sku;
			info.price = StandInPrice;
			info.title = sku.Substring(sku.LastIndexOf('.') + 1);
			infos.Add(info);
			GooglePurchase owned = FindOwned(sku);
			if (owned != null)
			{
				purchases.Add(owned);
			}
		}
		PluginEvents.Post(delegate { GoogleIABManager.RaiseQueryInventorySucceeded(purchases, infos); });
	}

	public static void purchaseProduct(string sku)
	{
		string error = null;
		if (!s_bound)
		{
			error = "Billing service is not set up";
		}
		else if (FindOwned(sku) != null)
		{
			error = "Item already owned: " + sku;
		}
		else if (!s_nextPurchasePays)
		{
			error = "Purchase not paid: " + sku;
		}
		if (error != null)
		{
			PluginEvents.Post(delegate { GoogleIABManager.RaisePurchaseFailed(error); });
			return;
		}

		s_nextPurchasePays = false;
		GooglePurchase purchase = MakePurchase(sku);
		s_owned.Add(purchase);
		PluginEvents.Post(delegate
		{
			GoogleIABManager.RaisePurchaseCompleteAwaitingVerification(purchase.originalJson, purchase.signature);
			GoogleIABManager.RaisePurchaseSucceeded(purchase);
		});
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase owned = FindOwned(sku);
		if (owned == null)
		{
			PluginEvents.Post(delegate { GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku); });
			return;
		}
		s_owned.Remove(owned);
		PluginEvents.Post(delegate { GoogleIABManager.RaiseConsumePurchaseSucceeded(owned); });
	}

	// For tests only: the next purchaseProduct is paid for.
	public static void TestMakeNextPurchaseSucceed()
	{
		s_nextPurchasePays = true;
	}

	// For tests only: forget owned purchases, the paid flag and the service binding.
	public static void TestReset()
	{
		s_bound = false;
		s_nextPurchasePays = false;
		s_owned.Clear();
	}

	private static GooglePurchase FindOwned(string sku)
	{
		foreach (GooglePurchase purchase in s_owned)
		{
			if (purchase.productId == sku)
			{
				return purchase;
			}
		}
		return null;
	}

	// The order JSON has Google's keys (orderId, packageName, productId, purchaseTime in Unix ms,
	// purchaseState 0 = purchased, developerPayload, purchaseToken). The signature is base64 SHA-256 of it.
	private static GooglePurchase MakePurchase(string sku)
	{
		s_orderCount++;
		GooglePurchase purchase = new GooglePurchase();
		purchase.productId = sku;
		purchase.orderId = "standin-order-" + s_orderCount + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
		purchase.purchaseToken = "standin-token-" + Guid.NewGuid().ToString("N");
		Dictionary<string, object> order = new Dictionary<string, object>();
		order["orderId"] = purchase.orderId;
		order["packageName"] = "standin.package";
		order["productId"] = sku;
		order["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		order["purchaseState"] = 0;
		order["developerPayload"] = string.Empty;
		order["purchaseToken"] = purchase.purchaseToken;
		purchase.originalJson = JsonConvert.SerializeObject(order);
		using (SHA256 sha = SHA256.Create())
		{
			purchase.signature = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(purchase.originalJson)));
		}
		return purchase;
	}
}
