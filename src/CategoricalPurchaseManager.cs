/*
 * Wraps the in-app purchase flow: it defines the token and remove-ads product ids for the free and
 * paid builds, fills the shop item list, and turns purchase, restore and product-list callbacks
 * into alerts, server requests or pending-purchase queue entries. OpenIAPShop starts a coroutine
 * that polls whether purchasing is supported, then asks for the product list if needed, and
 * finally either buys remove-ads or hands the shop items to the shop panel. m_openingStore is
 * shared between that coroutine and OnProductListRequestFailed. It blocks a second open while one
 * is running, and it decides whether a product-list failure is shown to the user.
 */
using System.Collections;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public class CategoricalPurchaseManager : PurchaseManager
{
    public const string PAID_PRODUCT_ID_TOKENS_100 = "com.tortatiasw.categorical.products.tokens.100";
    public const string PAID_PRODUCT_ID_TOKENS_600 = "com.tortatiasw.categorical.products.tokens.600";
    public const string PAID_PRODUCT_ID_TOKENS_1300 = "com.tortatiasw.categorical.products.tokens.1300";

	public const string FREE_PRODUCT_ID_TOKENS_100 = "com.tortatiasw.categorical.free.products.tokens.100";
	public const string FREE_PRODUCT_ID_TOKENS_600 = "com.tortatiasw.categorical.free.products.tokens.600";
	public const string FREE_PRODUCT_ID_TOKENS_1300 = "com.tortatiasw.categorical.free.products.tokens.1300";
	public const string FREE_PRODUCT_ID_REMOVE_ADS = "com.tortatiasw.categorical.free.products.removeads";

    /// <summary>
    /// Seconds the store-open coroutine waits for a non-Pending support answer, polling every 0.5
    /// s, so about 20 polls.
    /// </summary>
    private const float PURCHASING_SUPPORTED_TIMEOUT = 10.0f;
    /// <summary>
    /// Seconds it waits for the product list, also polled every 0.5 s, so about 40 polls.
    /// </summary>
    private const float REQUEST_PRODUCT_LIST_TIMEOUT = 20.0f;

    /// <summary>
    /// Set by OnProductListRequestFailed and cleared just before each request, so the wait loop can
    /// stop at once on failure.
    /// </summary>
    private bool m_productListRequestFailed;
    /// <summary>
    /// True only while OpenIAPShopCoroutine runs; every exit path of the coroutine sets it back to
    /// false.
    /// </summary>
    private bool m_openingStore;

    public GameListPanel m_gameListPanel;
    public IAPShopPanel m_iapShopPanel;
    public ShopPanel m_shopPanel;
    public TransitionManager m_transitionManager;
    public PendingPurchasesManager m_pendingPurchaseManager;

    private static readonly string[] PAID_PRODUCT_ID_LIST = new []
    {
        PAID_PRODUCT_ID_TOKENS_100,
        PAID_PRODUCT_ID_TOKENS_600,
        PAID_PRODUCT_ID_TOKENS_1300
    };

	private static readonly string[] FREE_PRODUCT_ID_LIST = new []
	{
		FREE_PRODUCT_ID_TOKENS_100,
		FREE_PRODUCT_ID_TOKENS_600,
		FREE_PRODUCT_ID_TOKENS_1300,
		FREE_PRODUCT_ID_REMOVE_ADS
	};

    private void Start()
    {
        StartAndroidBillingService();
    }

    protected override string GetAndroidMarketPublicKey()
    {
        return "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
    }

    /// <summary>
    /// The build flag picks which id set each token item uses, so the shop never mixes free and
    /// paid ids; remove-ads has no shop item here.
    /// </summary>
    protected override void OnInitializeShopItems()
    {
		var isFreeVersion = BuildSettings.IsFreeVersion;

        m_shopItems = new IAPShopItem[]
        {
            new IAPShopItem(
                name : "100 Tokens",
                cost : "$0.99",
				productId : isFreeVersion ? FREE_PRODUCT_ID_TOKENS_100 : PAID_PRODUCT_ID_TOKENS_100
            ),
            new IAPShopItem(
                name : "600 Tokens",
                cost : "$4.99",
				productId : isFreeVersion ? FREE_PRODUCT_ID_TOKENS_600 : PAID_PRODUCT_ID_TOKENS_600
            ),
            new IAPShopItem(
                name : "1300 Tokens",
                cost : "$9.99",
				productId : isFreeVersion ? FREE_PRODUCT_ID_TOKENS_1300 : PAID_PRODUCT_ID_TOKENS_1300
            )
        };
    }

	public void ShowAlert(string title, string message, string buttonText)
    {
        m_iapShopPanel.ShowAlert(title, message, buttonText);
    }

    public void RequestProductList()
    {
		if (BuildSettings.IsFreeVersion)
		{
			RequestProductList(FREE_PRODUCT_ID_LIST);
		}
		else
		{
			RequestProductList(PAID_PRODUCT_ID_LIST);
		}
    }

	/// <summary>
	/// Every product id is reported as consumable, whatever its kind.
	/// </summary>
	public override bool IsProductConsumable(string productId)
	{
		return true;
	}

    /// <summary>
    /// A call with both data and signature empty is ignored. The product id is read from the
    /// deserialized order JSON rather than from the parameter.
    /// </summary>
    protected override void OnPurchaseSucceeded(string productId, string data, string signature)
    {
        if (string.IsNullOrEmpty(data) && string.IsNullOrEmpty(signature))
        {
            return;
        }

        var socialCoreManager = SocialCoreManager.GetInstance();
        var orderData = GetGooglePlayOrderData(data);

        if (orderData == null)
        {
            return;
        }

        var productIdCopy = orderData.productId;

		// Remove-ads is not queued: it is skipped if ads are already off, otherwise sent straight
		// to the social server, and OnRemoveAdsResponse applies the result.
		if (productIdCopy.Equals(FREE_PRODUCT_ID_REMOVE_ADS))
		{
			if (PersistentData.AreAdsRemoved())
			{
				return;
			}

			socialCoreManager.RemoveAds(data, signature, OnRemoveAdsResponse);
            return;
		}

        // Token purchases are queued under the logged-in user id, or under an empty string when no
        // user is logged in, and then the whole queue is sent.
        var loggedInId = socialCoreManager.GetLoggedInUserId();

        if (loggedInId == null)
        {
            loggedInId = string.Empty;
        }

        m_pendingPurchaseManager.AddPurchase(loggedInId, data, signature);
        m_pendingPurchaseManager.SendPendingRequests();
    }

    protected override void OnRestoreTransactionsComplete()
    {
        ShowAlert(
            "Success",
            "Previous purchases have been unlocked!",
            "Ok"
        );
    }

    protected override void OnRestoreTransactionsFailed(string error)
    {
        ShowAlert(
            "Error",
            error,
            "Ok"
        );
    }

    /// <summary>
    /// The failure is always recorded, but the alert only appears while a store open is in
    /// progress; at other times it stays silent.
    /// </summary>
    protected override void OnProductListRequestFailed(string error)
    {
        m_productListRequestFailed = true;

        if (m_openingStore)
        {
            ShowAlert(
                "Store unavailable",
                error,
                "Ok"
            );
        }
    }

    /// <summary>
    /// A call made while a previous open is still running is dropped, so only one coroutine polls
    /// at a time.
    /// </summary>
    public void OpenIAPShop(bool removeAds)
    {
        if (m_openingStore)
        {
			return;
        }

        m_openingStore = true;

        StartCoroutine(OpenIAPShopCoroutine(removeAds));
    }

	/// <summary>
	/// The checks run in a fixed order: support status, then optional requery, then product list,
	/// then opening the shop or buying. Each early exit clears m_openingStore before it breaks.
	/// </summary>
	private IEnumerator OpenIAPShopCoroutine(bool removeAds)
    {
        var purchasingSupported = GetPurchasingSupported();

        if (purchasingSupported == PurchasingSupported.Pending)
        {
            var endTime = Time.time + PURCHASING_SUPPORTED_TIMEOUT;

            // The status is polled and then a 0.5 s wait follows, so the last value read can be up
            // to half a second old when the timeout ends the loop.
            while (Time.time < endTime && purchasingSupported == PurchasingSupported.Pending)
            {
                purchasingSupported = GetPurchasingSupported();
                yield return new WaitForSeconds(0.5f);
            }

            if (purchasingSupported == PurchasingSupported.Pending)
            {
                ShowAlert(
                    "Store unavailable",
                    "Unable to determine whether in-app purchases are supported on this device. Please try again later!",
                    "Ok"
                );

                m_openingStore = false;

                yield break;
            }
        }

        if (purchasingSupported == PurchasingSupported.UnableToSave)
        {
            ShowAlert(
                "Store unavailable",
                "Sorry, but we can't seem to write data to your device (and we wouldn't be able to save your purchased item!)",
                "Ok"
            );

            m_openingStore = false;

            yield break;
        }

        if (purchasingSupported == PurchasingSupported.False)
        {
            ShowAlert(
                "Store unavailable",
                "In-app purchases are not currently enabled on your device.",
                "Ok"
            );

            m_openingStore = false;

            yield break;
        }

        if (ShouldRequeryProductsWhenOpeningStore())
        {
            ResetProductList();
        }

        var productListReady = IsProductListReady();

        // A modal blocker and spinner cover the wait; both are turned off again before any of the
        // result branches run.
        if (!productListReady)
        {
            FCGUI.SetModalEnabled(true, false);
            FCGUI.SetSpinnerEnabled(true);

            m_productListRequestFailed = false;

            RequestProductList();

            var endTime = Time.time + REQUEST_PRODUCT_LIST_TIMEOUT;

            while (Time.time < endTime && !productListReady && !m_productListRequestFailed)
            {
                productListReady = IsProductListReady();
                yield return new WaitForSeconds(0.5f);
            }

            FCGUI.SetModalEnabled(false, false);
            FCGUI.SetSpinnerEnabled(false);

            // No alert here, because OnProductListRequestFailed already showed one while
            // m_openingStore was still true.
            if (m_productListRequestFailed)
            {
                m_openingStore = false;
                yield break;
            }

            if (!productListReady)
            {
                ShowAlert(
                    "Store unavailable",
                    "Unable to retrieve product listings. Please try again later!",
                    "Ok"
                );

                m_openingStore = false;

                yield break;
            }
        }

        // Cleared before buying or opening, so a purchase callback that comes later does not find
        // the flag still set.
        m_openingStore = false;

		if (removeAds)
		{
			// The remove-ads path buys the free-build remove-ads id directly, without showing the
			// shop panel.
			PurchaseProduct(FREE_PRODUCT_ID_REMOVE_ADS);
		}
		else
		{
			m_iapShopPanel.OnIAPShopOpened(GetShopItems());
			m_transitionManager.TransitionForward(m_iapShopPanel);
		}
    }

    /// <summary>
    /// Only Success changes state: it turns ads off, saves that, and tells both panels so they can
    /// update their remove-ads controls.
    /// </summary>
    private void OnRemoveAdsResponse(SocialCoreStatus status)
    {
        if (status == SocialCoreStatus.Success)
        {
            AdManager.RemoveAds();
            PersistentData.SetAdsRemoved(true);
            m_shopPanel.OnRemoveAds();
            m_gameListPanel.OnRemoveAds();
        }
    }

    public GooglePlayOrderData GetGooglePlayOrderData(string orderStr)
    {
        return JsonReader.Deserialize<GooglePlayOrderData>(orderStr);
    }
}

/// <summary>
/// The field names match the keys of the order JSON, so JsonReader.Deserialize fills them by name.
/// </summary>
public class GooglePlayOrderData
{
    public string orderId;
    public string packageName;
    public string productId;
    public long purchaseTime;
    public int purchaseState;
    public string developerPayload;
    public string purchaseToken;
}
