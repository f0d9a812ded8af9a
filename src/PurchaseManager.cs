/*
 * Keeps one persistent in-app purchase manager. The first instance survives scene loads, creates a
 * Google Play billing handler and lets a subclass fill the shop items, while any later instance
 * destroys itself. Each public call null-checks the handler, forwards to it, and logs a warning
 * when the handler is missing. The handler listens to GoogleIABManager events, tracks billing
 * support and product-list state, and reports results through protected virtual methods that a
 * subclass overrides. PurchaseProduct refuses until an inventory query has succeeded and listed
 * that product.
 */
using UnityEngine;

public class PurchaseManager : MonoBehaviour
{
	private static PurchaseManager s_singletonInstance = null;

	private PurchaseHandler m_purchaseHandler;
	private static PurchaseManager GetInstance()
	{
		return PurchaseManager.s_singletonInstance;
	}
		
	/// <summary>
	/// Stays Pending until billing reports back. UnableToSave means billing works but the local
	/// write check failed.
	/// </summary>
	public enum PurchasingSupported
	{
		True,
		False,
		Pending,
		UnableToSave
	}

	/// <summary>
	/// m_price starts as the given cost and is replaced by the store's price string when an
	/// inventory query returns this product id.
	/// </summary>
	public class IAPShopItem
	{
		public string m_productName;
		public string m_price;
		public string m_productId;
		public IAPShopItem(string name, string cost, string productId)
		{
			m_productName = name;
			m_price = cost;
			m_productId = productId;
		}
	}
	
	/// <summary>
	/// Default back end whose state fields are public so the manager reads them directly. Its
	/// virtual actions do nothing until a subclass overrides them.
	/// </summary>
	public class PurchaseHandler
	{
		public PurchaseManager m_purchaseManager;
		public PurchasingSupported m_purchasingSupported;
		public bool m_productListReturned;

		public virtual void Initialize(PurchaseManager purchaseManager)
		{
			m_purchaseManager = purchaseManager;
			m_purchasingSupported = PurchasingSupported.Pending;
			m_productListReturned = false;
		}
		
		public virtual void Destroy() 
		{
			// Derived classes should implement
		}
		
		public virtual void StartAndroidBillingService() 
		{
			// Derived classes should implement
		}

		public virtual void StopAndroidBillingService() 
		{
			// Derived classes should implement
		}
		
		public virtual void PurchaseProduct(string productId)
		{
			// Derived classes should implement
		}

		public virtual void ConsumeProduct(string productId)
		{
			// Derived classes should implement
		}
		
		public virtual void RestoreCompletedTransactions()
		{
			// Derived classes should implement
		}
		
		public virtual void RequestProductList(string[] productIdList)
		{
			// Derived classes should implement
		}		

		/// <summary>
		/// Moves the state out of Pending: False when billing is unsupported, otherwise True or
		/// UnableToSave depending on whether the check file can be written.
		/// </summary>
		public virtual void OnPurchasingSupported( bool supported )
		{
			if (!supported)
			{
				m_purchasingSupported = PurchasingSupported.False;
				return;
			}
			
			// if the store is supported make sure we can write to disk
			if (!PersistentData.CanWriteFiles())
			{
				FCUtility.Log("PurchaseManager | PersistentData: Unable to write files. User's purchases cannot be recorded!");
				m_purchasingSupported = PurchasingSupported.UnableToSave;
			}
			else
			{
				m_purchasingSupported = PurchasingSupported.True;
			}
		}
		
		/// <summary>
		/// Clearing the flag makes PurchaseProduct refuse until another inventory query succeeds.
		/// </summary>
		public virtual void ResetProductList()
		{
			m_productListReturned = false;
		}
		
		public virtual bool ShouldRequeryProductsWhenOpeningStore()
		{
			// Derived classes can override. Default is false.
			return false;
		}
	}
	
	//////////////
	// AWAKE, DESTROY
	//////////////
	private void Awake()
	{
		// A duplicate disables and destroys its own GameObject and returns before creating a
		// handler, so it never subscribes to billing events.
		if (null != s_singletonInstance)
		{
			gameObject.active = false;
			Destroy(gameObject);
			return;
		}
		
		s_singletonInstance = this;
		DontDestroyOnLoad(this);
		
		InitializeHandler();
		
		// Runs after the handler exists. The items it sets are what later inventory results update
		// with prices.
		OnInitializeShopItems();
	}
	
	/// <summary>
	/// Also runs for a destroyed duplicate, whose handler is null, so DestroyHandler returns at
	/// once.
	/// </summary>
	private void OnDestroy()
	{
		DestroyHandler();
	}
	
	//////////////
	// HANDLER
	//////////////
	private void InitializeHandler()
	{
		m_purchaseHandler = CreatePurchaseHandler();
		if (m_purchaseHandler == null)
		{
			return;
		}
		
		m_purchaseHandler.Initialize(this);
	}
	
	/// <summary>
	/// Nulling the field after Destroy makes a second call a no-op.
	/// </summary>
	public void DestroyHandler()
	{
		if (m_purchaseHandler == null)
		{
			return;
		}
		
		m_purchaseHandler.Destroy();
		m_purchaseHandler = null;
	}
	
	public PurchaseHandler CreatePurchaseHandler()
	{
		// A Google Play handler is returned unconditionally here.
		return new GooglePlayPurchaseHandler();
	}
	
#region GooglePlayPurchaseHandler
	public class GooglePlayPurchaseHandler : PurchaseHandler
	{
		/// <summary>
		/// Holds the SKUs from the last successful inventory query. It is null before that and
		/// after ResetProductList, and PurchaseProduct checks ids against it.
		/// </summary>
		System.Collections.Generic.List<GoogleSkuInfo> m_productList;
		/// <summary>
		/// Read once in Initialize and passed to GoogleIAB.init when the service starts. The base
		/// manager supplies null unless overridden.
		/// </summary>
		string m_androidMarketPublicKey;
		
		public override void Initialize(PurchaseManager purchaseManager)
		{
			// Base setup resets the state to Pending before any billing event can arrive.
			base.Initialize(purchaseManager);
			m_androidMarketPublicKey = purchaseManager.GetAndroidMarketPublicKey();
			
			// Listen to all billing events
			GoogleIABManager.billingSupportedEvent += BillingSupportedHandler;
			GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedHandler;
			GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededHandler;
			GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedHandler;
			GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededHandler;
			GoogleIABManager.purchaseFailedEvent += PurchaseFailedHandler;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationHandler;
			GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededHandler;
			GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailedHandler;
		}
		
		/// <summary>
		/// Must remove the same nine handlers Initialize added. The events are static, so any
		/// handler left attached would still be called and kept alive.
		/// </summary>
		public override void Destroy() 
		{
			// Remove all event handlers
			GoogleIABManager.billingSupportedEvent -= BillingSupportedHandler;
			GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedHandler;
			GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySucceededHandler;
			GoogleIABManager.queryInventoryFailedEvent -= QueryInventoryFailedHandler;
			GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceededHandler;
			GoogleIABManager.purchaseFailedEvent -= PurchaseFailedHandler;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= PurchaseCompleteAwaitingVerificationHandler;
			GoogleIABManager.consumePurchaseSucceededEvent -= ConsumePurchaseSucceededHandler;
			GoogleIABManager.consumePurchaseFailedEvent -= ConsumePurchaseFailedHandler;
			
			StopAndroidBillingService();
		}
		
		public override void StartAndroidBillingService() 
		{
			GoogleIAB.init(m_androidMarketPublicKey);
		}
		
		public override void StopAndroidBillingService() 
		{
			GoogleIAB.unbindService();
		}
		
		/// <summary>
		/// Applies two gates before opening the store dialog: the product list must have returned,
		/// and productId must equal one of its SKU ids under case-sensitive comparison. A failed
		/// gate only logs, and the manager gets no callback.
		/// </summary>
		public override void PurchaseProduct(string productId)
		{
			if (!m_productListReturned || m_productList == null)
			{
				FCUtility.Log("PurchaseProduct failed: products can't be purchased before RequestProductList completes");
				return;
			}

			// verify that the productId was requested
			System.Collections.Generic.List<GoogleSkuInfo> descriptorList = m_productList;
			int descriptorCount = descriptorList.Count;
			bool productIdFound = false;

			for (int i = 0; i < descriptorCount; ++i)
			{
				if (descriptorList[i].productId != null && 
				    descriptorList[i].productId.Equals( productId ))
				{					
					productIdFound = true;
					break;
				}
			}

			if (!productIdFound)
			{
				FCUtility.Log("PurchaseProduct failed: only products retrieved through RequestProductList may be purchased");
				return;
			}
			
			// start the purchase flow (this pops up the dialog)
			GoogleIAB.purchaseProduct(productId);
		}

		/// <summary>
		/// Passes any id straight through without the product-list check. Success comes back
		/// through ConsumePurchaseSucceededHandler.
		/// </summary>
		public override void ConsumeProduct(string productId)
		{
			// Everything is consumable for Google!
			GoogleIAB.consumeProduct (productId);
		}
		
		public override void RequestProductList(string[] productIdList)
		{
			// grab the latest inventory
			GoogleIAB.queryInventory(productIdList);
		}
		
		public void BillingSupportedHandler()
		{
			base.OnPurchasingSupported(true);
		}

		public void BillingNotSupportedHandler( string error )
		{
			base.OnPurchasingSupported(false);
		}

		/// <summary>
		/// Copies each returned SKU's price into the first shop item with the same id. SKUs without
		/// a matching item are ignored, and items without a SKU keep their old price. It then marks
		/// the list ready and reports every owned purchase.
		/// </summary>
		public void QueryInventorySucceededHandler( System.Collections.Generic.List<GooglePurchase> purchases, 
		                                        System.Collections.Generic.List<GoogleSkuInfo> skus)
		{
			// fill the product descriptors with localized titles and prices
			IAPShopItem[] items = m_purchaseManager.GetShopItems();
			if (items != null)
			{
				foreach(GoogleSkuInfo googleInfo in skus)
				{
					for(int i = 0, count = items.Length; i < count; i++)
					{
						IAPShopItem item = items[i];
						if(item.m_productId.Equals(googleInfo.productId))
						{
							item.m_price = googleInfo.price;
							break;
						}
					}
				}
			}
			
			m_productListReturned = true;
			m_productList = skus;
			RestorePreviousPurchases(purchases);
		}
		
		/// <summary>
		/// Runs on every successful query, so the same product can reach OnPurchaseSucceeded again
		/// and overrides must cope with repeats.
		/// </summary>
		public void RestorePreviousPurchases(System.Collections.Generic.List<GooglePurchase> purchases)
		{
			// we have no idea if the pending action was paid for or not while we were offline
			// so give all previously bought products to the handler
			for (int i = 0; i < purchases.Count; ++i)
			{
				GooglePurchase purchase = purchases[i];
				// Passes the purchase's original JSON as the second argument and its signature as
				// the third.
				m_purchaseManager.OnPurchaseSucceeded( purchase.productId, purchase.originalJson, purchase.signature );
			}
		}
		
		public void QueryInventoryFailedHandler( string error )
		{
			m_purchaseManager.OnProductListRequestFailed("Unable to retrieve product listings. Please try again later!");
		}
		
		public void PurchaseSucceededHandler( GooglePurchase purchase )
		{
			// purchase was completed and verified!
			string productId = purchase.productId;
			// Reports only the product id, with empty strings in the other two arguments.
			m_purchaseManager.OnPurchaseSucceeded(productId, string.Empty, string.Empty);
		}

		public void PurchaseFailedHandler( string productId )
		{
		}
		
		// This is used when the signed purchase data fails to be verified on the client side
		public void PurchaseCompleteAwaitingVerificationHandler( string signedData, string signature )
		{
			// No product id arrives here. The signed data goes second and the signature third, so
			// overrides that read the id must handle this case.
			m_purchaseManager.OnPurchaseSucceeded(string.Empty, signedData, signature);
		}

		public void ConsumePurchaseSucceededHandler( GooglePurchase purchase )
		{
			// A successful consume reports through the same path as a purchase.
			m_purchaseManager.OnPurchaseSucceeded(purchase.productId, string.Empty, string.Empty);
		}
		
		public void ConsumePurchaseFailedHandler( string error )
		{
		}
		
		/// <summary>
		/// Overrides the base false, so the manager's ShouldRequeryProductsWhenOpeningStore reports
		/// true while this handler is active.
		/// </summary>
		public override bool ShouldRequeryProductsWhenOpeningStore()
		{
			return true;
		}
		
		/// <summary>
		/// Also drops the SKU list, so PurchaseProduct fails both of its gates until the next
		/// successful query.
		/// </summary>
		public override void ResetProductList()
		{
			base.ResetProductList();
			
			m_productList = null;
		}
	}
#endregion
	
#region AmazonPurchaseHandler
	public class AmazonPurchaseHandler : PurchaseHandler
	{
	}
#endregion
	
	//////////////
	// INTERFACE
	//////////////
	protected virtual string GetAndroidMarketPublicKey()
	{
		// Derived classes should implement
		return null;
	}

	public void StartAndroidBillingService()
	{
		if (m_purchaseHandler == null)
		{
			FCUtility.Log("Warning: StartAndroidBillingService() called on a null PurchaseHandler!");
			return;	
		}
		
		m_purchaseHandler.StartAndroidBillingService();
	}

	public void StopAndroidBillingService()
	{
		if (m_purchaseHandler == null)
		{
			FCUtility.Log("Warning: StopAndroidBillingService() called on a null PurchaseHandler!");
			return;	
		}
		
		m_purchaseHandler.StopAndroidBillingService();
	}
	
	/// <summary>
	/// A missing handler reads as False, not Pending.
	/// </summary>
	public PurchasingSupported GetPurchasingSupported()
	{
		if (m_purchaseHandler == null)
		{
			FCUtility.Log("Warning: GetPurchasingSupported() called on a null PurchaseHandler!");
			return PurchasingSupported.False;	
		}

		return m_purchaseHandler.m_purchasingSupported;
	}
	
	public void RequestProductList(string[] productIdList)
	{
		if (m_purchaseHandler == null)
		{
			FCUtility.Log("Warning: RequestProductList() called on a null PurchaseHandler!");
			return;	
		}
		
		m_purchaseHandler.RequestProductList(productIdList);
	}
	
	public bool IsProductListReady()
	{
		if (m_purchaseHandler == null)
		{
			FCUtility.Log("Warning: IsProductListReady() called on a null PurchaseHandler!");
			return false;	
		}
		
		return m_purchaseHandler.m_productListReturned;
	}
	
	public void ResetProductList()
	{
		if (m_purchaseHandler == null)
		{
			FCUtility.Log("Warning: ResetProductList() called on a null PurchaseHandler!");
			return;	
		}
		
		m_purchaseHandler.ResetProductList();
	}
	
	public bool ShouldRequeryProductsWhenOpeningStore()
	{
		if (m_purchaseHandler == null)
		{
			FCUtility.Log("Warning: RequeryProductsWhenOpeningStore() called on a null PurchaseHandler!");
			return false;	
		}
		
		return m_purchaseHandler.ShouldRequeryProductsWhenOpeningStore();
	}
	
	public void PurchaseProduct(string productId)
	{
		if (m_purchaseHandler == null)
		{
			FCUtility.Log("Warning: PurchaseProduct() called on a null PurchaseHandler!");
			return;	
		}
		
		m_purchaseHandler.PurchaseProduct(productId);
	}

	public void ConsumeProduct(string productId)
	{
		if (m_purchaseHandler == null)
		{
			FCUtility.Log("Warning: ConsumeProduct() called on a null PurchaseHandler!");
			return;	
		}
		
		m_purchaseHandler.ConsumeProduct(productId);
	}

	public void RestoreCompletedTransactions()
	{
		if (m_purchaseHandler == null)
		{
			FCUtility.Log("Warning: RestoreCompletedTransactions() called on a null PurchaseHandler!");
			return;	
		}
		
		m_purchaseHandler.RestoreCompletedTransactions();
	}
	
	/// <summary>
	/// A subclass fills this in OnInitializeShopItems. If it stays null, inventory results skip the
	/// price updates.
	/// </summary>
	protected IAPShopItem[] m_shopItems;
	public IAPShopItem[] GetShopItems()
	{
		return m_shopItems;
	}
	
	//////////////
	// VIRTUAL METHODS
	//////////////
	protected virtual void OnInitializeShopItems()
	{
		// Derived classes should implement
	}
	
	/// <summary>
	/// Called for new purchases, consumes, purchases awaiting verification, and every owned
	/// purchase on each inventory query, so the same product may arrive more than once.
	/// </summary>
	protected virtual void OnPurchaseSucceeded(string productId, string signature, string data)
	{
		// Derived classes should implement
	}
	
	protected virtual void OnRestoreTransactionsComplete()
	{
		// Derived classes should implement
	}
	
	protected virtual void OnRestoreTransactionsFailed(string error)
	{
		// Derived classes should implement
	}
	
	protected virtual void OnProductListRequestFailed(string error)
	{
		// Derived classes should implement
	}

	/// <summary>
	/// The base answer is false for every id.
	/// </summary>
	public virtual bool IsProductConsumable(string productId)
	{
		// Derived classes should implement
		return false;
	}
}
