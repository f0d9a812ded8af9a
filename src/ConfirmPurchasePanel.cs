/*
 * Confirms the purchase of one item for tokens. Initialize stores the item id and builds the
 * prompt. Buy sends the request behind a modal spinner. The response returns to the shop on
 * success, or opens an error panel whose back button leads to the shop.
 */
using UnityEngine;

public class ConfirmPurchasePanel : TransitionPanel
{
  int m_itemId;
  
  public UILabel m_messageLabel;
  public UnableToConnectPanel m_unableToConnectPanel;
  public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
  public NotEnoughTokensPanel m_notEnoughTokensPanel;
  public ShopPanel m_shopPanel;
  public ItemAlreadyOwnedPanel m_itemAlreadyOwnedPanel;
  public UnknownErrorPanel m_unknownErrorPanel;

  protected override void OnTransitionStarting()
  {
    m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
  }

  public void Initialize(int itemId, string itemName, int cost)
  {
    m_itemId = itemId;

    // For example, the name "Animals" and a cost of 5 give: Are you sure you'd like to buy
    // "Animals" for 5 tokens?
    m_messageLabel.text = "Are you sure you'd like to buy \"" + itemName + "\" for " + cost + " tokens?";
  }

  public void OnBuyButtonClicked()
  {
    FCGUI.SetModalEnabled(true, false);
    FCGUI.SetSpinnerEnabled(true);

    SocialCoreManager.GetInstance().PurchaseItem(m_itemId, OnPurchaseItemResponse);
  }

  public void OnPurchaseItemResponse(SocialCoreStatus status, int itemId, int numTokens)
  {
    FCGUI.SetSpinnerEnabled(false);
    FCGUI.SetModalEnabled(false, false);
    
    if (status == SocialCoreStatus.RequestTimedOut || status == SocialCoreStatus.UnableToConnect)
    {
      // Each error panel's back target is set to the shop before showing it, so backing out skips
      // this confirmation.
      m_unableToConnectPanel.BackButtonTarget = m_shopPanel;
      m_transitionManager.TransitionForward(m_unableToConnectPanel);
    }
    else if (status == SocialCoreStatus.InvalidAuthToken)
    {
      // The auth-token panel is the only error panel here that does not get the shop as its back
      // target.
      m_transitionManager.TransitionForward(m_incorrectAuthTokenPanel);
    }
    else if (status == SocialCoreStatus.NotEnoughTokens)
    {
      m_notEnoughTokensPanel.BackButtonTarget = m_shopPanel;
      m_transitionManager.TransitionForward(m_notEnoughTokensPanel);
    }
    else if (status == SocialCoreStatus.ItemAlreadyOwned)
    {
      m_itemAlreadyOwnedPanel.BackButtonTarget = m_shopPanel;
      m_transitionManager.TransitionForward(m_itemAlreadyOwnedPanel);
    }
    else if (status == SocialCoreStatus.Success)
    {
      m_transitionManager.TransitionBackward(m_shopPanel);
    }
    else
    {
      m_unknownErrorPanel.BackButtonTarget = m_shopPanel;
      m_transitionManager.TransitionForward(m_unknownErrorPanel);
    }
  }
}
