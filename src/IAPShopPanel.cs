using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The store's token packs, with the prices the store reported. CategoricalPurchaseManager hands over
/// the items before moving here; a tap buys a pack through the store, and the purchase reaches the
/// server through the purchase manager's events. Back returns to ShopPanel.
/// </summary>
public class IAPShopPanel : TransitionPanel
{
	// Utility objects
	public CategoricalPurchaseManager m_purchaseManager;

	// UI elements
	public VerticalLayout m_layout;
	public Transform m_iapShopItemButtonPrefab;

	public float m_topPadding;

	// private members
	private PurchaseManager.IAPShopItem[] m_shopItems;
	private bool m_shouldPopulate;
	private List<IAPShopItemButton> m_buttons;

	//------------------------------------------------------------------------------
	protected override void OnPanelInitialized()
	{
		m_buttons = new List<IAPShopItemButton>();

		// 68 is the header height, matching OnTransitionStarting.
		Vector3 position = m_layout.transform.localPosition;
		position.y = FCGUI.ScreenTop - (HeaderPanel.Sizes.Small + m_topPadding);
		m_layout.transform.localPosition = position;
	}
	//------------------------------------------------------------------------------
	protected override void OnPanelActivated()
	{
		// The items arrive while the panel may still be inactive, so the rows are built here.
		if (m_shouldPopulate)
		{
			m_shouldPopulate = false;
			PopulateList();
		}
	}
	//------------------------------------------------------------------------------
	protected override void OnTransitionStarting()
	{
		m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
		m_titleText.SetText("tokens");
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// Called by CategoricalPurchaseManager just before it moves to this panel. The rows are rebuilt on
	/// the next activation, so prices updated by the store query show.
	/// </summary>
	public void OnIAPShopOpened(PurchaseManager.IAPShopItem[] shopItems)
	{
		m_shopItems = shopItems;
		m_shouldPopulate = true;
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// Store messages (store unavailable, restore results) may come while another panel is showing,
	/// so they are shown as a native alert rather than on this panel.
	/// </summary>
	public void ShowAlert(string title, string message, string buttonText)
	{
		FCUtility.ShowAlert(title, message, buttonText);
	}
	//------------------------------------------------------------------------------
	private void PopulateList()
	{
		// Destroy takes effect at the end of the frame, so old rows are hidden now and dropped from
		// the layout at once.
		for (int i = 0, count = m_buttons.Count; i < count; ++i)
		{
			GameObject oldButton = m_buttons[i].gameObject;
			oldButton.SetActiveRecursively(false);
			Destroy(oldButton);
		}
		m_buttons.Clear();
		m_layout.ClearItems();

		if (null == m_shopItems)
		{
			return;
		}

		Transform layoutTransform = m_layout.transform;

		for (int i = 0, count = m_shopItems.Length; i < count; ++i)
		{
			PurchaseManager.IAPShopItem item = m_shopItems[i];
			if (null == item)
			{
				continue;
			}

			Transform buttonTransform = Instantiate(m_iapShopItemButtonPrefab, Vector3.zero, Quaternion.identity) as Transform;
			buttonTransform.parent = layoutTransform;
			buttonTransform.localPosition = Vector3.zero;
			buttonTransform.localScale = new Vector3(1f, 1f, 1f);

			IAPShopItemButton button = buttonTransform.GetComponent<IAPShopItemButton>();
			button.Initialize(item, this);

			m_layout.AddItem(button.GetComponent<LayoutItem>());

			m_buttons.Add(button);
		}

		m_layout.UpdateLayout();
	}
	//------------------------------------------------------------------------
	/// <summary>
	/// No modal is raised: the store answers through events that may never come (a cancelled or
	/// failed purchase is silent), and PurchaseProduct itself refuses ids the store did not list.
	/// </summary>
	public void OnIAPShopItemButtonClicked(IAPShopItemButton button)
	{
		m_purchaseManager.PurchaseProduct(button.m_productId);
	}
}
