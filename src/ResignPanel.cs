/*
 * Confirms resigning from the game whose id is set in GameId, sends the resign request, and routes
 * the reply. Input is blocked and a spinner shown until OnResignResponse runs. A successful resign
 * moves backward to the overview, while connection, auth token and unknown failures each move
 * forward to an error panel.
 */
using UnityEngine;

public class ResignPanel : TransitionPanel {
    // Game data below
    private string m_gameId;
    public string GameId
    {
        get { return m_gameId; }
        set { this.m_gameId = value; }
    }

    // Children panels below
    public OverviewPanel m_overviewPanel;
    public UnableToConnectPanel m_unableToConnectPanel;
    public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
    public UnknownErrorPanel m_unknownErrorPanel;

    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
    }

    public void OnResignButtonClicked()
    {
        FCGUI.SetModalEnabled(true);
        FCGUI.SetSpinnerEnabled(true);

        // GameId must be set before this runs; the request always uses whatever id the field
        // holds.
        SocialCoreManager.GetInstance().Resign(m_gameId, new OnResignDelegate(OnResignResponse));
    }

    public void OnResignResponse(SocialCoreStatus status)
    {
        FCGUI.SetSpinnerEnabled(false);
        FCGUI.SetModalEnabled(false);

        if (status == SocialCoreStatus.RequestTimedOut || status == SocialCoreStatus.UnableToConnect)
        {
            m_transitionManager.TransitionForward(m_unableToConnectPanel);
        }
        else if (status == SocialCoreStatus.InvalidAuthToken)
        {
            m_transitionManager.TransitionForward(m_incorrectAuthTokenPanel);
        }
        else if (status == SocialCoreStatus.Success)
        {
            // Success moves backward rather than forward, returning to the overview panel instead
            // of adding another step.
            m_transitionManager.TransitionBackward(m_overviewPanel);
        }
        else
        {
            m_transitionManager.TransitionForward(m_unknownErrorPanel);
        }
    }
}
