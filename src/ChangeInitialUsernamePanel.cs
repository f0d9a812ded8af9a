/*
 * Lets the user pick a new username. Empty, unchanged or too-short entries are handled locally;
 * anything else is sent to SocialCoreManager. While the request runs, a modal and spinner block
 * input. The response callback removes them and moves forward to a panel chosen by the returned
 * status. A successful change, or skipping, leads to the game list with its scroll position reset.
 */
using UnityEngine;

public class ChangeInitialUsernamePanel : TransitionPanel
{
    public UIInput m_usernameInput;
    public InvalidUsernamePanel m_invalidUsernamePanel;
    public UnableToConnectPanel m_unableToConnectPanel;
    public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
    public UsernameUnavailablePanel m_usernameUnavailablePanel;
    public UnknownErrorPanel m_unknownErrorPanel;
    public GameListPanel m_gameListPanel;

    public string m_assignedUsername;

    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
        m_titleText.SetText("choose a username");
    }

    /// <summary>
    /// The unchanged check ignores case, so entering "Bob" when the assigned name is "bob" does
    /// nothing.
    /// </summary>
    public void OnChangeButtonClicked()
    {
        // Get username from input.
        string username = m_usernameInput.text;

        // If username hasn't been entered or changed, do nothing.
        if (username.Equals(string.Empty) || m_assignedUsername.Equals(username, System.StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        // If less than 4 characters show invalid username screen.
        if (username.Length < 4)
        {
            // The length check counts UTF-16 chars: "abc" (3) gets the invalid panel here, while
            // "abcd" goes to the server, which can still reply InvalidUsernameFormat.
            m_transitionManager.TransitionForward(m_invalidUsernamePanel);
            return;
        }

        // Otherwise change username.
        FCGUI.SetModalEnabled(true, false);
        // The modal goes up before the request so the button cannot be pressed again until
        // OnChangeUsernameResponse takes it down.
        FCGUI.SetSpinnerEnabled(true);
        SocialCoreManager.GetInstance().ChangeUsername(username, OnChangeUsernameResponse);
    }

    /// <summary>
    /// The spinner and modal are cleared first on every status. Timeouts and connection failures
    /// share one panel, and any status not listed falls through to the unknown error panel.
    /// </summary>
    private void OnChangeUsernameResponse(SocialCoreStatus status, string newUsername)
    {
        FCGUI.SetSpinnerEnabled(false);
        FCGUI.SetModalEnabled(false, false);

        if (status == SocialCoreStatus.RequestTimedOut ||
            status == SocialCoreStatus.UnableToConnect)
        {
            m_transitionManager.TransitionForward(m_unableToConnectPanel);
        }
        else if (status == SocialCoreStatus.InvalidAuthToken)
        {
            m_transitionManager.TransitionForward(m_incorrectAuthTokenPanel);
        }
        else if (status == SocialCoreStatus.InvalidUsernameFormat)
        {
            m_transitionManager.TransitionForward(m_invalidUsernamePanel);
        }
        else if (status == SocialCoreStatus.UsernameUnavailable)
        {
            m_transitionManager.TransitionForward(m_usernameUnavailablePanel);
        }
        else if (status == SocialCoreStatus.Success)
        {
            // The flag is set before the transition so the game list opens scrolled to the top.
            m_gameListPanel.ShouldResetScrollPosition = true;
            m_transitionManager.TransitionForward(m_gameListPanel);
        }
        else
        {
            m_transitionManager.TransitionForward(m_unknownErrorPanel);
        }
    }

    public void OnSkipButtonClicked()
    {
        m_gameListPanel.ShouldResetScrollPosition = true;
        m_transitionManager.TransitionForward(m_gameListPanel);
    }
}
