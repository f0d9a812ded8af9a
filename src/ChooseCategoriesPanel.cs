/*
 * Shows a scrollable list of category buttons and returns the chosen category ids to the panel
 * that opened it. On initialization it places the list and its drag bounds below the small header.
 * On each activation it resets the scroll and sets every button's locked and selected state from
 * m_selectedIds and the logged-in purchases. On back or done it reads the buttons back into
 * m_selectedIds and, if any are selected, hands them as an array to whichever of four known panels
 * m_targetPanel is. SetSelectedIds must be called before activation, because UpdateButtons reads
 * m_selectedIds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ChooseCategoriesPanel : TransitionPanel
{
  UIDraggablePanel m_draggablePanel;
  /// <summary>
  /// Created on the first SetSelectedIds call and reused after that; every refill clears it first.
  /// </summary>
  List<int> m_selectedIds;

  public GameObject m_targetPanel;
  public ChooseCategoryButton[] m_buttons;

  public GameObject m_startGameByEmailPanel;
  public GameObject m_startGameByUsernamePanel;
  public GameObject m_confirmFacebookGamePanel;
  public GameObject m_rematchPanel;
  
  public UIPanel m_uiPanel;
  public UIDragPanelContents m_dragPanelContents;
  public UIScrollBar m_scrollBar;
  public GameObject m_buttonForwardEventsTarget;

  public VerticalLayout m_layout;
  public float m_topPadding;
  public float m_bottomPadding;
  
  protected override void OnPanelInitialized()
  {
    UIDraggablePanel draggablePanel = m_uiPanel.GetComponent<UIDraggablePanel>();

    m_draggablePanel = draggablePanel;
    m_scrollBar.GetComponent<ScrollBarPositioning>().UpdatePosition(HeaderPanel.Sizes.Small, 0f);
    
    // The top bound is the small header height plus padding, so dragged content stops below the
    // header instead of under it.
    draggablePanel.boundTopOffset = HeaderPanel.Sizes.Small + m_topPadding;
    draggablePanel.boundBottomOffset = m_bottomPadding;
    
    Vector3 pos = m_layout.transform.localPosition;
    // Puts the top of the layout just under the header. For example, with ScreenTop 400, a header
    // of 60 and padding of 10, y becomes 330.
    pos.y = FCGUI.ScreenTop - (HeaderPanel.Sizes.Small + m_topPadding);
    m_layout.transform.localPosition = pos;
  }

  protected override void OnPanelActivated()
  {
    ResetScrollPosition(m_uiPanel);

    // The drag contents are attached to the cached draggable panel again on every activation.
    m_dragPanelContents.draggablePanel = m_draggablePanel;

    UpdateButtons();
  }

  void UpdateButtons()
  {
    List<int> loggedInPurchases = SocialCoreManager.GetInstance().GetLoggedInPurchases();

    for (int i = 0, n = m_buttons.Length; i < n; i++)
    {
      ChooseCategoryButton button = m_buttons[i];
      int itemId = button.m_itemId;
      bool selected = m_selectedIds.Contains(itemId);

      // Item id 0 is always shown unlocked, whatever the purchase list holds.
      if (itemId == 0)
      {
        button.Initialize(false, selected);
        continue;
      }

      // If there is no purchase list, every non-zero item is locked.
      bool isLocked = loggedInPurchases == null || !loggedInPurchases.Contains(itemId);

      button.Initialize(isLocked, selected);
    }
  }

  protected override void OnPanelDeactivated()
  {
    // Stops any spring that is still animating the scroll position when the panel is left.
    SpringPanel panelSpring = m_uiPanel.GetComponent<SpringPanel>();

    if (panelSpring != null)
    {
      panelSpring.enabled = false;
    }
  }
  
  protected override void OnTransitionStarting()
  {
    m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
  }

  public void SetSelectedIds(List<int> ids)
  {
    if (m_selectedIds == null)
    {
      m_selectedIds = new List<int>();
    }

    // The ids are copied into this panel's own list, so later edits made through the buttons do
    // not reach the caller's list.
    m_selectedIds.Clear();

    for (int i = 0, n = ids.Count; i < n; i++)
    {
      m_selectedIds.Add(ids[i]);
    }
  }

  public void SetSelectedIds(int[] ids)
  {
    if (m_selectedIds == null)
    {
      m_selectedIds = new List<int>();
    }

    m_selectedIds.Clear();

    for (int i = 0, n = ids.Length; i < n; i++)
    {
      m_selectedIds.Add(ids[i]);
    }
  }

  public void SetTargetPanel(GameObject panel)
  {
    m_targetPanel = panel;
  }

  void UpdateSelectionsFromButtons()
  {
    // Rebuilds the selection from the buttons in m_buttons order. Locked buttons have m_selected
    // forced to false, so they are never included.
    m_selectedIds.Clear();

    for (int i = 0, n = m_buttons.Length; i < n; i++)
    {
      ChooseCategoryButton button = m_buttons[i];

      if (button.m_selected)
      {
        m_selectedIds.Add(button.m_itemId);
      }
    }
  }

  public override void OnBackButtonClicked()
  {
    // An empty selection leaves the target panel's ids as they were and only goes back.
    UpdateSelectionsFromButtons();

    // selections cleared, ignore
    if (m_selectedIds.Count == 0)
    {
      base.OnBackButtonClicked();
      return;
    }

    // The target is compared by reference with the four configured panels. Any other target gets
    // no ids and only goes back.
    if (m_targetPanel == m_startGameByEmailPanel)
    {
      StartGameByEmailPanel panel = m_targetPanel.GetComponent<StartGameByEmailPanel>();

      // ToArray gives the target its own copy, which later changes to m_selectedIds do not affect.
      panel.SetCategoryPackIds(m_selectedIds.ToArray());
      
      base.OnBackButtonClicked();
      return;
    }

    if (m_targetPanel == m_startGameByUsernamePanel)
    {
      StartGameByUsernamePanel panel = m_targetPanel.GetComponent<StartGameByUsernamePanel>();

      panel.SetCategoryPackIds(m_selectedIds.ToArray());
      
      base.OnBackButtonClicked();
      return;
    }

    if (m_targetPanel == m_rematchPanel)
    {
      RematchPanel panel = m_targetPanel.GetComponent<RematchPanel>();

      panel.SetCategoryPackIds(m_selectedIds.ToArray());
      
      base.OnBackButtonClicked();
      return;
    }

    if (m_targetPanel == m_confirmFacebookGamePanel)
    {
      ConfirmFacebookGamePanel panel = m_targetPanel.GetComponent<ConfirmFacebookGamePanel>();

      panel.SetCategoryPackIds(m_selectedIds.ToArray());
      
      base.OnBackButtonClicked();
      return;
    }

    base.OnBackButtonClicked();
  }

  public void OnDoneButtonClicked()
  {
    OnBackButtonClicked();
  }
}
