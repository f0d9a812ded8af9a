using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Shop screen. Category packs cost tokens, more tokens come from the IAP shop, and the remove-ads
/// button is hidden once ads are removed.
/// </summary>
public class ShopPanel : TransitionPanel
{
  // Child panels
  public UnableToConnectPanel m_unableToConnectPanel;
  public UnknownErrorPanel m_unknownErrorPanel;
  public NotEnoughTokensPanel m_notEnoughTokensPanel;
  public ConfirmPurchasePanel m_confirmPurchasePanel;
  public IAPShopPanel m_iapShopPanel;
  
  // Utility objects
  public CategoricalPurchaseManager m_purchaseManager;
  
  // UI elements
  public UIPanel m_uiPanel;
  public UIDragPanelContents m_dragPanelContents;
  public UIScrollBar m_scrollBar;
  public GameObject m_buttonForwardEventsTarget;
  public VerticalLayout m_layout;
  public Transform m_removeAdsButton;

  public float m_topPadding;
  public float m_bottomPadding;
  
  // private members
  private UIDraggablePanel m_draggablePanel;
  //------------------------------------------------------------------------------
  protected override void OnPanelInitialized()
  {
    UIDraggablePanel draggablePanelScript = m_uiPanel.GetComponent<UIDraggablePanel>();
    m_draggablePanel = draggablePanelScript;
    
    // NOTE: in future, this offset may not be constant - this assumption baked into two things:
    // 1. bottom limit of m_uiPanelDraggablePanelScript
    // 2. position of m_uiPanelMatchScrollBar;
    m_scrollBar.GetComponent<ScrollBarPositioning>().UpdatePosition(HeaderPanel.Sizes.Small, 0);
    
    // 68 is the header height, matching OnTransitionStarting and the layout position below.
    draggablePanelScript.boundTopOffset = HeaderPanel.Sizes.Small + m_topPadding;
    draggablePanelScript.boundBottomOffset = m_bottomPadding;
    
    // Set the positions of the items within the scrollable region so that
    // we don't have issues with anchoring the layout items to the parent container
    // i.e. the panel moving while we're also modifying the position of the child item
    System.Collections.Generic.List<LayoutItem> items = m_layout.GetLayoutItems();
    for(int item = 0, length = items.Count; item < length; ++item)
    {
      items[item].CalculateHeight();
    }
    
    Vector3 position = m_layout.transform.localPosition;
    position.y = FCGUI.ScreenTop - (HeaderPanel.Sizes.Small + m_topPadding);
    m_layout.transform.localPosition = position;
  }
  //------------------------------------------------------------------------------
  protected override void OnPanelActivated()
  {
    ResetScrollPosition(m_uiPanel);
    
    m_dragPanelContents.draggablePanel = m_draggablePanel;
    
    // Hide the button if the user has already paid to remove
    // ads.
    if(PersistentData.AreAdsRemoved())
    {
      m_removeAdsButton.gameObject.SetActiveRecursively(false);
    }
    
    m_layout.UpdateLayout();
  }
  //------------------------------------------------------------------------------
  protected override void OnPanelDeactivated()
  {
    SpringPanel springPanelScript = m_uiPanel.GetComponent<SpringPanel>();
    if(null != springPanelScript)
    {
      springPanelScript.enabled = false;
    }
  }
  //------------------------------------------------------------------------------
  protected override void OnTransitionStarting()
  {
    m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
    m_titleText.SetText("shop");
  }
  //------------------------------------------------------------------------
  public void OnCategoryPackButtonClicked(CategoryPackButton button)
  {
    SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
    
    int tokenCount = socialCoreManager.GetGameTokens();
    int packCost = button.m_cost;
    
    // Only a strictly higher cost is refused. With 100 tokens, a 100-token pack goes on to
    // confirmation. No tokens are taken here; the confirm panel gets the id, name and cost.
    if(packCost > tokenCount)
    {
      m_transitionManager.TransitionForward(m_notEnoughTokensPanel);
      return;
    }
    
    m_confirmPurchasePanel.Initialize(button.m_itemId, button.m_name, button.m_cost);
    m_transitionManager.TransitionForward(m_confirmPurchasePanel);
  }
  //------------------------------------------------------------------------
  public void OnGetMoreTokensButtonClicked()
  {
    // Makes Back in the IAP shop return to this screen. The remove-ads path does not set it.
    m_iapShopPanel.BackButtonTarget = this;
    m_purchaseManager.OpenIAPShop(false);
  }
  //--------------------------------------------------------------------------------
  public void OnRemoveAdsButtonClicked()
  {
    m_purchaseManager.OpenIAPShop(true);
  }
  //--------------------------------------------------------------------------------
  public void OnRemoveAds()
  {
    // Hides the button at once, without waiting for the next activation to check PersistentData.
    m_removeAdsButton.gameObject.SetActiveRecursively(false);
  }
}
