/*
 * Requests a password reset for the user id set on the panel and shows a result panel based on the
 * reply. The reset button blocks input and shows a spinner, and both are cleared when the callback
 * arrives. Connection failures, accounts flagged as Facebook accounts, success and any other
 * status each lead to their own panel.
 */
using UnityEngine;

public class ResetPasswordPanel : TransitionPanel {
    // Game data below
    private string m_userId;
    public string UserId
    {
        get { return m_userId; }
        set { this.m_userId = value; }
    }

    // Children panels below
    public ResetPasswordSuccessPanel m_resetPasswordSuccessPanel;
    public ResetPasswordFacebookPanel m_resetPasswordFacebookPanel;
    public UnableToConnectPanel m_unableToConnectPanel;
    public UnknownErrorPanel m_unknownErrorPanel;

    protected override void OnTransitionStarting()
    {
        m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
    }

    public void OnResetButtonClicked()
    {
        FCGUI.SetModalEnabled(true);
        FCGUI.SetSpinnerEnabled(true);

        // UserId must be set before the button is pressed; its value is passed to the request as
        // it stands.
        SocialCoreManager.GetInstance().RequestPasswordReset(m_userId, new OnRequestPasswordResetDelegate(OnRequestPasswordResetResponse));
    }

    public void OnRequestPasswordResetResponse(SocialCoreStatus status)
    {
        FCGUI.SetSpinnerEnabled(false);
        FCGUI.SetModalEnabled(false);

        // RequestTimedOut and UnableToConnect are treated the same way.
        if (status == SocialCoreStatus.RequestTimedOut || status == SocialCoreStatus.UnableToConnect)
        {
            m_transitionManager.TransitionForward(m_unableToConnectPanel);
        }
        else if (status == SocialCoreStatus.IsFacebookAccount)
        {
            // Facebook-linked accounts get their own explanation panel instead of the success
            // panel.
            m_transitionManager.TransitionForward(m_resetPasswordFacebookPanel);
        }
        else if (status == SocialCoreStatus.Success)
        {
            m_transitionManager.TransitionForward(m_resetPasswordSuccessPanel);
        }
        else
        {
            m_transitionManager.TransitionForward(m_unknownErrorPanel);
        }
    }
}
