/*
 * Shows one scrolling page of the how-to-play sequence. Pages are chained through m_nextPanel, and
 * the finish button returns to the game list. Initialization places the layout and the drag bounds
 * below the small header plus padding, and every activation scrolls back to the top.
 */
using UnityEngine;

public class HowToPlayPanel : TransitionPanel
{
    public UIPanel m_uiPanel;
    public UIDragPanelContents m_dragPanelContents;
    public UIScrollBar m_scrollBar;

    public HowToPlayPanel m_nextPanel;

    public GameListPanel m_gameListPanel;

    public VerticalLayout m_layout;

    public float m_topPadding;
    public float m_bottomPadding;

    private UIDraggablePanel m_draggablePanel;

    protected override void OnPanelInitialized()
    {
        UIDraggablePanel draggablePanel = m_uiPanel.GetComponent<UIDraggablePanel>();
        m_draggablePanel = draggablePanel;

        //Position scroll bar offscreen until it's needed
        m_scrollBar.GetComponent<ScrollBarPositioning>().UpdatePosition(HeaderPanel.Sizes.Small, 0);

        // The top bound matches the layout's top, set below, so dragging stops with the content
        // right under the header.
        draggablePanel.boundTopOffset = HeaderPanel.Sizes.Small + m_topPadding;
        draggablePanel.boundBottomOffset = m_bottomPadding;

        Vector3 layoutPosition = m_layout.transform.localPosition;
        layoutPosition.y = FCGUI.ScreenTop - (HeaderPanel.Sizes.Small + m_topPadding);
        m_layout.transform.localPosition = layoutPosition;
    }

    protected override void OnPanelActivated()
    {
        // Every activation scrolls back to the top, so each page opens at its start.
        ResetScrollPosition(m_uiPanel);
        m_dragPanelContents.draggablePanel = m_draggablePanel;
    }

    protected override void OnPanelDeactivated()
    {
        SpringPanel springPanel = m_uiPanel.GetComponent<SpringPanel>();
        if(null != springPanel)
        {
            // The spring motion is turned off during transitions, as in the game list panel.
            springPanel.enabled = false;
        }
    }

    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
        m_titleText.SetText("how to", "play");
    }

    private void OnNextButtonClicked()
    {
        // Moves on to the next page in the chain.
        m_transitionManager.TransitionForward(m_nextPanel);
    }

    private void OnFinishedButtonClicked()
    {
        // Finishing returns to the game list panel.
        m_transitionManager.TransitionForward(m_gameListPanel);
    }
}
