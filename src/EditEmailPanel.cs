/*
 * Changes the account email. The request is skipped when the entry is empty or matches the current
 * address ignoring case. It is sent behind a modal spinner, and each failure status leads to its
 * own error panel. On success the settings panel is flagged and shown again by going backward.
 */
using UnityEngine;

public class EditEmailPanel : TransitionPanel
{
  public SettingsPanel m_settingsPanel;
  public UnableToConnectPanel m_unableToConnectPanel;
  public InvalidEmailPanel m_invalidEmailPanel;
  public EmailUnavailablePanel m_emailUnavailablePanel;
  public UnknownErrorPanel m_unknownErrorPanel;
  public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
  public UIInput m_emailInput;

  protected override void OnTransitionStarting()
  {
    m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
  }

  public void OnCancelButtonClicked()
  {
    OnBackButtonClicked();
  }

  public void OnChangeButtonClicked()
  {
    SocialCoreManager socialCore = SocialCoreManager.GetInstance();
    string newEmail = m_emailInput.text;
    string email = socialCore.GetLoggedInEmailAddress();

    if (newEmail.Equals(string.Empty) || (email != null && email.Equals(newEmail, System.StringComparison.OrdinalIgnoreCase)))
    {
      return;
    }

    FCGUI.SetModalEnabled(true, false);
    FCGUI.SetSpinnerEnabled(true);

    socialCore.ChangeEmail(newEmail, OnChangeEmailResponse);
  }

  void OnChangeEmailResponse(SocialCoreStatus status, string newEmailAddress)
  {
    FCGUI.SetSpinnerEnabled(false);
    FCGUI.SetModalEnabled(false, false);

    if (status == SocialCoreStatus.RequestTimedOut || status == SocialCoreStatus.UnableToConnect)
    {
      m_transitionManager.TransitionForward(m_unableToConnectPanel);
    }
    else if (status == SocialCoreStatus.InvalidEmailFormat)
    {
      m_transitionManager.TransitionForward(m_invalidEmailPanel);
    }
    else if (status == SocialCoreStatus.EmailAddressUnavailable)
    {
      m_transitionManager.TransitionForward(m_emailUnavailablePanel);
    }
    else if (status == SocialCoreStatus.InvalidAuthToken)
    {
      m_transitionManager.TransitionForward(m_incorrectAuthTokenPanel);
    }
    else if (status == SocialCoreStatus.Success)
    {
      // The flag is set before the backward transition so the settings panel can read it when it
      // returns.
      m_settingsPanel.EmailUpdated = true;
      m_transitionManager.TransitionBackward(m_settingsPanel);
    }
    else
    {
      m_transitionManager.TransitionForward(m_unknownErrorPanel);
    }
  }
}
