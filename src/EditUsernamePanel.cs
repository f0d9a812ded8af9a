/*
 * Changes the account username. The request is skipped for an empty entry or one equal to the
 * current name ignoring case, and names shorter than 4 characters are rejected locally. Otherwise
 * it is sent behind a modal spinner. Success flags the settings panel and goes back to it.
 */
using UnityEngine;

public class EditUsernamePanel : TransitionPanel
{
  public SettingsPanel m_settingsPanel;
  public UnableToConnectPanel m_unableToConnectPanel;
  public InvalidUsernamePanel m_invalidUsernamePanel;
  public UsernameUnavailablePanel m_usernameUnavailablePanel;
  public UnknownErrorPanel m_unknownErrorPanel;
  public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
  public UIInput m_usernameInput;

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
    string newUsername = m_usernameInput.text;
    string username = socialCore.GetLoggedInUsername();

    if (newUsername.Equals(string.Empty) || username.Equals(newUsername, System.StringComparison.OrdinalIgnoreCase))
    {
      return;
    }

    // For example, "abc" opens the invalid-username panel without a request; the same panel is
    // used for the server's format error.
    if (newUsername.Length < 4)
    {
      m_transitionManager.TransitionForward(m_invalidUsernamePanel);
      return;
    }

    FCGUI.SetModalEnabled(true, false);
    FCGUI.SetSpinnerEnabled(true);

    socialCore.ChangeUsername(newUsername, OnChangeUsernameResponse);
  }

  void OnChangeUsernameResponse(SocialCoreStatus status, string newUsername)
  {
    FCGUI.SetSpinnerEnabled(false);
    FCGUI.SetModalEnabled(false, false);

    if (status == SocialCoreStatus.RequestTimedOut || status == SocialCoreStatus.UnableToConnect)
    {
      m_transitionManager.TransitionForward(m_unableToConnectPanel);
    }
    else if (status == SocialCoreStatus.InvalidAuthToken)
    {
      m_transitionManager.TransitionForward(m_incorrectAuthTokenPanel);
    }
    else if (status == SocialCoreStatus.InvalidUsernameFormat)
    {
      // The server's format error leads to the same panel as the local length check.
      m_transitionManager.TransitionForward(m_invalidUsernamePanel);
    }
    else if (status == SocialCoreStatus.UsernameUnavailable)
    {
      m_transitionManager.TransitionForward(m_usernameUnavailablePanel);
    }
    else if (status == SocialCoreStatus.Success)
    {
      m_settingsPanel.UsernameUpdated = true;
      m_transitionManager.TransitionBackward(m_settingsPanel);
    }
    else
    {
      m_transitionManager.TransitionForward(m_unknownErrorPanel);
    }
  }
}
