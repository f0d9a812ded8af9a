/*
 * Sets up a scrollable "about" panel that sits below a small header. On initialization it caches
 * the draggable panel, places the scrollbar and layout under the header, and sets the drag bounds
 * with padding. Activation resets the scroll and reattaches the drag contents to the cached panel.
 * Deactivation stops any running spring, and the start of a transition shrinks the header and sets
 * the title.
 */
using UnityEngine;

public class AboutCategoricalPanel : TransitionPanel
{
    /// <summary>
    /// Cached in OnPanelInitialized and handed to m_dragPanelContents on activation, so
    /// initialization must run first.
    /// </summary>
    private UIDraggablePanel m_draggablePanel;
    public UIPanel m_uiPanel;
    public UIDragPanelContents m_dragPanelContents;
    public UIScrollBar m_scrollBar;
    public HowToPlayPanel m_nextPanel;
    public GameListPanel m_gameListPanel;
    public VerticalLayout m_layout;
    public float m_topPadding;
    public float m_bottomPadding;

    protected override void OnPanelInitialized()
    {
        UIDraggablePanel draggablePanel = m_uiPanel.GetComponent<UIDraggablePanel>();
        m_draggablePanel = draggablePanel;

        // This will position the scrollbar to what the designer sees in ngui
        m_scrollBar.GetComponent<ScrollBarPositioning>().UpdatePosition(HeaderPanel.Sizes.Small, 0.0f);

        draggablePanel.boundTopOffset = HeaderPanel.Sizes.Small + m_topPadding;
        draggablePanel.boundBottomOffset = m_bottomPadding;
        Vector3 layoutPosition = m_layout.transform.localPosition;
        // Puts the layout's top below the header plus padding, the same offset used for
        // boundTopOffset above.
        layoutPosition.y = FCGUI.ScreenTop - (HeaderPanel.Sizes.Small + m_topPadding);
        m_layout.transform.localPosition = layoutPosition;
    }

    protected override void OnPanelActivated()
    {
        ResetScrollPosition(m_uiPanel);
        m_dragPanelContents.draggablePanel = m_draggablePanel;
    }

    protected override void OnPanelDeactivated()
    {
        SpringPanel springPanel = m_uiPanel.GetComponent<SpringPanel>();
        if (null != springPanel)
        {
            // Disabling the spring stops a pending scroll animation from moving the panel once it
            // is hidden.
            springPanel.enabled = false;
        }
    }

    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
        m_titleText.SetText("about");
    }
}
