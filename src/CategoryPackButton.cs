/*
 * Shows a shop button for a category pack as either buyable or owned, based on whether the
 * logged-in user's purchase list contains its item id. Clicks go to the shop panel, and presses
 * show a highlight.
 */
using UnityEngine;

public class CategoryPackButton : MonoBehaviour
{
    public int m_itemId;
    public int m_cost;
    public string m_name;

    public Color m_buyColor;
    public Color m_ownedColor;

    public ShopPanel m_shopPanel;

    public UISlicedSprite m_backgroundSprite;
    public UILabel m_buyLabel;
    public UISlicedSprite m_buyBackground;
    public Transform m_costWidget;

    /// <summary>
    /// Ownership is checked again every time the button is enabled, so it picks up purchases made
    /// since it was last shown. A null purchase list counts as not owned.
    /// </summary>
    private void OnEnable()
    {
        var purchases = SocialCoreManager.GetInstance().GetLoggedInPurchases();
        var ownsIt = false;

        if (purchases != null)
        {
            for (int i = 0, count = purchases.Count; i < count; i++)
            {
                if (purchases[i] == m_itemId)
                {
                    ownsIt = true;
                    break;
                }
            }
        }

        if (ownsIt)
        {
            m_buyBackground.color = m_ownedColor;
            m_buyLabel.text = "OWNED";
            m_costWidget.gameObject.SetActiveRecursively(false);
            // Turning off the collider stops the button from receiving clicks, so an owned pack
            // can't be bought again.
            this.collider.enabled = false;
        }
        else
        {
            m_buyBackground.color = m_buyColor;
            m_buyLabel.text = "BUY";
            m_costWidget.gameObject.SetActiveRecursively(true);
            this.collider.enabled = true;
        }
    }

    private void OnClick()
    {
        m_shopPanel.OnCategoryPackButtonClicked(this);
    }

    /// <summary>
    /// The background sprite is visible only while the button is held down.
    /// </summary>
    private void OnPress(bool isPressed)
    {
        SetBackgroundEnabled(isPressed);
    }

    private void SetBackgroundEnabled(bool enabled)
    {
        m_backgroundSprite.enabled = enabled;
    }
}
