using UnityEngine;

/// <summary>
/// One token pack in IAPShopPanel: its name and store price. A tap starts the store purchase.
/// </summary>
public class IAPShopItemButton : MonoBehaviour
{
	private IAPShopPanel m_iapShopPanel;

	public string m_productId;

	public UILabel m_nameLabel;
	public UILabel m_priceLabel;
	public UISlicedSprite m_backgroundSprite;

	/// <summary>
	/// Sets the row's LayoutItem height.
	/// </summary>
	public void Initialize(PurchaseManager.IAPShopItem item, IAPShopPanel panel)
	{
		m_iapShopPanel = panel;
		m_productId = item.m_productId;

		m_nameLabel.text = item.m_productName;
		m_priceLabel.text = item.m_price;

		// The row is measured with the press background shown, so its height does not depend on
		// the press state.
		SetBackgroundEnabled(true);
		this.GetComponent<LayoutItem>().CalculateHeight();

		SetBackgroundEnabled(false);
	}

	/// <summary>
	/// OnClick and OnPress arrive as NGUI event messages.
	/// </summary>
	private void OnClick()
	{
		m_iapShopPanel.OnIAPShopItemButtonClicked(this);
	}

	private void OnPress(bool isPressed)
	{
		// The background sprite is visible only while the button is pressed.
		SetBackgroundEnabled(isPressed);
	}

	private void SetBackgroundEnabled(bool enabled)
	{
		m_backgroundSprite.enabled = enabled;
	}
}
