/*
 * Handles the first sign-in step by sending the entered email to CreateUser, with null for the
 * other two strings and true for the flag. An existing account sends the player on to the password
 * entry, or to the Facebook reset screen for Facebook accounts. A new account moves on to choosing
 * a username, starting from the name the server assigned.
 */
using UnityEngine;

public class EnterEmailPanel : TransitionPanel
{
  public InvalidEmailPanel m_invalidEmailPanel;
  public UnableToConnectPanel m_unableToConnectPanel;
  public ChangeInitialUsernamePanel m_changeInitialUsernamePanel;
  public EnterPasswordPanel m_enterPasswordPanel;
  public UnknownErrorPanel m_unknownErrorPanel;
  public ResetPasswordFacebookPanel m_resetPasswordFacebookPanel;

  public UIInput m_emailInputField;

  protected override void OnTransitionStarting()
  {
    m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
  }

  public void OnPlayButtonClicked()
  {
    string emailAddress = m_emailInputField.text;

    // An empty entry goes straight to the invalid-email panel without a request.
    if (emailAddress.Equals(string.Empty))
    {
      m_transitionManager.TransitionForward(m_invalidEmailPanel);
      return;
    }

    FCGUI.SetModalEnabled(true, false);
    FCGUI.SetSpinnerEnabled(true);
        
    SocialCoreManager.GetInstance().CreateUser(emailAddress, null, null, true, OnCreateUserResponse);
  }
  
  void OnCreateUserResponse(SocialCoreStatus status, string userId, int accountType, string emailAddress, string username)
  {
    FCUtility.Log("createUserResponse.status = " + status);
    FCUtility.Log("createUserResponse.userId = " + userId);
    FCUtility.Log("createUserResponse.emailAddress = " + emailAddress);
    FCUtility.Log("createUserResponse.username = " + username);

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
    else if (status == SocialCoreStatus.AccountAlreadyExists)
    {
      // The user id and account type are passed on before routing, also for a Facebook account,
      // which goes to the Facebook reset screen.
      m_enterPasswordPanel.m_userId = userId;
      m_enterPasswordPanel.m_accountType = accountType;

      if (accountType == AccountType.Facebook)
      {
        m_transitionManager.TransitionForward(m_resetPasswordFacebookPanel);
      }
      else
      {
        m_transitionManager.TransitionForward(m_enterPasswordPanel);
      }
    }
    else if (status == SocialCoreStatus.Success || status == SocialCoreStatus.InvalidUsernameFormat)
    {
      m_changeInitialUsernamePanel.m_assignedUsername = username;
      // The assigned name is set as the default text and the input text is cleared, so the player
      // starts from an empty entry.
      m_changeInitialUsernamePanel.m_usernameInput.defaultText = username;
      m_changeInitialUsernamePanel.m_usernameInput.text = string.Empty;

      m_transitionManager.TransitionForward(m_changeInitialUsernamePanel);
    }
    else
    {
      m_transitionManager.TransitionForward(m_unknownErrorPanel);
    }
  }
}
