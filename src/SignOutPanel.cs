using UnityEngine;

/// <summary>
/// Sign-out confirmation. The push token is unregistered first, and the local logout happens only
/// in the response.
/// </summary>
public class SignOutPanel : TransitionPanel
{
  // Child panels
  public LoginChoicesPanel m_loginChoicesPanel;
  public EnterEmailPanel m_enterEmailPanel;
  public UnableToConnectPanel m_unableToConnectPanel;
  public UnknownErrorPanel m_unknownErrorPanel;

  //------------------------------------------------------------------------------
  protected override void OnTransitionStarting()
  {
    m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
  }
  //------------------------------------------------------------------------------
  public void OnSignOutButtonClicked()
  {
    // Block input from the user until the response from the server is received
    FCGUI.SetModalEnabled(true, false);
    FCGUI.SetSpinnerEnabled(true);
    
    // Logout waits for this response, so a failed unregister can stop the sign-out.
    SocialCoreManager.GetInstance().UnregisterPushToken(false, OnUnregisterPushTokenResponse);
  }
  
  public void OnUnregisterPushTokenResponse(SocialCoreStatus status)
  {
    // Re-enable input
    FCGUI.SetSpinnerEnabled(false);
    FCGUI.SetModalEnabled(false, false);
    
    SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
    
    // Connection failures keep the user signed in, so they can retry.
    if(status == SocialCoreStatus.RequestTimedOut || status == SocialCoreStatus.UnableToConnect)
    {
      m_transitionManager.TransitionForward(m_unableToConnectPanel);
    }
    else if (status == SocialCoreStatus.UserNotLoggedIn)
    {
      // Probably something bad has happened, but just let the user sign out anyway.
      // Even if the server doesn't know about the to-be-invalidated push token, subsequent
      // push unregistrations should be successful since only the most recent push token will be honored.
      // Since user isn't logged in, clean out values from SocialCoreManager and go back to login choices
      socialCoreManager.Logout();
      // Emptied so the next e-mail login does not show the signed-out address.
      m_enterEmailPanel.m_emailInputField.text = string.Empty;
      m_transitionManager.TransitionBackward(m_loginChoicesPanel);
    }
    else if(status == SocialCoreStatus.PushNotSupported || status == SocialCoreStatus.UserNotFound)
    {
      // Something might have goofy happened, but don't get the user stuck if they really want to sign out
      socialCoreManager.Logout();
      m_enterEmailPanel.m_emailInputField.text = string.Empty;
      m_transitionManager.TransitionBackward(m_loginChoicesPanel);
    }
    else if(status == SocialCoreStatus.Success)
    {
      // Clean out values from SocialCoreManager and go back to login choices
      socialCoreManager.Logout();
      m_enterEmailPanel.m_emailInputField.text = string.Empty;
      m_transitionManager.TransitionBackward(m_loginChoicesPanel);
    }
    else
    {
      // Any other status keeps the user signed in and shows a generic error.
      m_transitionManager.TransitionForward(m_unknownErrorPanel);
    }
  }
}
