/*
 * Changes the account password. All three fields must be filled, and the two new entries must
 * match exactly before a request is sent. The response routes to an error panel, or flags the
 * settings panel and goes back to it.
 */
using UnityEngine;

public class EditPasswordPanel : TransitionPanel
{
  public SettingsPanel m_settingsPanel;
  public UnableToConnectPanel m_unableToConnectPanel;
  public IncorrectEditPasswordPanel m_incorrectEditPasswordPanel;
  public MismatchedEditPasswordPanel m_mismatchedEditPasswordPanel;
  public InvalidEditPasswordPanel m_invalidEditPasswordPanel;
  public UnknownErrorPanel m_unknownErrorPanel;
  public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;

  public UIInput m_currentPasswordInput;
  public UIInput m_newPasswordInput;
  public UIInput m_newPasswordAgainInput;
  
  protected override void OnTransitionStarting()
  {
    m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
  }

  public void OnChangeButtonClicked()
  {
    // If any field is empty, the click does nothing and shows no message.
    if (string.IsNullOrEmpty(m_currentPasswordInput.text) ||
        string.IsNullOrEmpty(m_newPasswordInput.text) ||
        string.IsNullOrEmpty(m_newPasswordAgainInput.text))
    {
      return;
    }

    // A mismatch is caught locally with a case-sensitive comparison, and no request is sent.
    if (!m_newPasswordInput.text.Equals(m_newPasswordAgainInput.text))
    {
      m_transitionManager.TransitionForward(m_mismatchedEditPasswordPanel);
      return;
    }

    FCGUI.SetModalEnabled(true, false);
    FCGUI.SetSpinnerEnabled(true);

    // Only the current and new passwords are sent; the repeated entry is used only for the local
    // check.
    SocialCoreManager.GetInstance().ChangePassword(m_currentPasswordInput.text, m_newPasswordInput.text, OnChangePasswordResponse);
  }

  void OnChangePasswordResponse(SocialCoreStatus status)
  {
    FCGUI.SetSpinnerEnabled(false);
    FCGUI.SetModalEnabled(false, false);

    if (status == SocialCoreStatus.RequestTimedOut || status == SocialCoreStatus.UnableToConnect)
    {
      m_transitionManager.TransitionForward(m_unableToConnectPanel);
    }
    else if (status == SocialCoreStatus.InvalidPassword)
    {
      // A wrong current password and a badly formed new password lead to different panels.
      m_transitionManager.TransitionForward(m_incorrectEditPasswordPanel);
    }
    else if (status == SocialCoreStatus.InvalidPasswordFormat)
    {
      m_transitionManager.TransitionForward(m_invalidEditPasswordPanel);
    }
    else if (status == SocialCoreStatus.InvalidAuthToken)
    {
      m_transitionManager.TransitionForward(m_incorrectAuthTokenPanel);
    }
    else if (status == SocialCoreStatus.Success)
    {
      m_settingsPanel.PasswordUpdated = true;
      m_transitionManager.TransitionBackward(m_settingsPanel);
    }
    else
    {
      m_transitionManager.TransitionForward(m_unknownErrorPanel);
    }
  }
}
