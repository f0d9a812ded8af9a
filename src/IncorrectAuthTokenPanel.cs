using UnityEngine;

/// <summary>
/// Message screen: the session is no longer valid (the server rejected the auth token, or a Facebook
/// account has lost its Facebook session), so the player must sign in again. Okay and back both sign
/// out as SignOutPanel does and return to the login choices. A plain back would loop, because
/// TransitionManager redirects every pan here while a signed-in session is invalid.
/// </summary>
public class IncorrectAuthTokenPanel : TransitionPanel
{
	// Child panels
	public LoginChoicesPanel m_loginChoicesPanel;
	public EnterEmailPanel m_enterEmailPanel;

	protected override void OnTransitionStarting()
	{
		// Sets this panel's header height as the incoming pan starts.
		m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
	}
	
	// Button Event Methods
	public void OnOkayButtonClicked()
	{
		SignOut();
	}

	public override void OnBackButtonClicked()
	{
		SignOut();
	}

	/// <summary>
	/// No server call is made: the server would refuse the invalid token anyway. Logout also ends the
	/// Facebook session when the account uses Facebook, and once logged out TransitionManager no
	/// longer redirects.
	/// </summary>
	private void SignOut()
	{
		SocialCoreManager.GetInstance().Logout();

		// Emptied so the next e-mail login does not show the signed-out address.
		m_enterEmailPanel.m_emailInputField.text = string.Empty;
		m_transitionManager.TransitionBackward(m_loginChoicesPanel);
	}
}
