using UnityEngine;

/// <summary>
/// The first screen when nobody is signed in. E-mail sign-in continues on EnterEmailPanel; Facebook
/// sign-in logs in to Facebook and then signs in to (or creates) the game account that belongs to
/// that Facebook profile.
/// </summary>
public class LoginChoicesPanel : TransitionPanel
{
	// Child panels
	public EnterEmailPanel m_enterEmailPanel;
	public GameListPanel m_gameListPanel;
	public FacebookLoginFailedPanel m_facebookLoginFailedPanel;
	public FacebookTokenInvalidPanel m_facebookTokenInvalidPanel;
	public UnableToConnectPanel m_unableToConnectPanel;
	public UnknownErrorPanel m_unknownErrorPanel;

	protected override void OnTransitionStarting()
	{
		m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
	}

	// Button Event Methods
	public void OnEmailButtonClicked()
	{
		m_transitionManager.TransitionForward(m_enterEmailPanel);
	}

	public void OnFacebookButtonClicked()
	{
		// Input stays blocked through the Facebook login and the server call; every path that ends
		// the request turns the modal and the spinner off.
		FCGUI.SetModalEnabled(true, false);
		FCGUI.SetSpinnerEnabled(true);

		FCFacebookManager facebookManager = FCFacebookManager.GetInstance();

		string[] permissions = new string[]{ "email" };

		facebookManager.LoginWithReadPermissions(permissions,
		                                         BuildSettings.FacebookUrlSchemeSuffix,
		                                         30.0f,
		                                         OnFacebookLogin);
	}

	private void OnFacebookLogin(bool success, bool timedOut)
	{
		if (!success)
		{
			// Failure, cancellation and timeout are treated alike.
			FCGUI.SetSpinnerEnabled(false);
			FCGUI.SetModalEnabled(false, false);

			m_transitionManager.TransitionForward(m_facebookLoginFailedPanel);
			return;
		}

		// With a Facebook token and no e-mail address, the server signs in to the Facebook account
		// for this profile, creating it if needed. SocialCoreManager stores the session for a
		// Facebook account (type 1) answered with Success or AccountAlreadyExists.
		string accessToken = FCFacebookManager.GetInstance().GetAccessToken();

		SocialCoreManager.GetInstance().CreateUser(null, null, accessToken, true, OnCreateUserResponse);
	}

	private void OnCreateUserResponse(SocialCoreStatus status, string userId, int accountType, string emailAddress, string username)
	{
		FCUtility.Log("createUserResponse.status = " + status);
		FCUtility.Log("createUserResponse.userId = " + userId);
		FCUtility.Log("createUserResponse.accountType = " + accountType);

		FCGUI.SetSpinnerEnabled(false);
		FCGUI.SetModalEnabled(false, false);

		SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();

		if (status == SocialCoreStatus.RequestTimedOut || status == SocialCoreStatus.UnableToConnect)
		{
			m_transitionManager.TransitionForward(m_unableToConnectPanel);
		}
		else if (status == SocialCoreStatus.InvalidFacebookAccessToken)
		{
			m_transitionManager.TransitionForward(m_facebookTokenInvalidPanel);
		}
		else if ((status == SocialCoreStatus.Success || status == SocialCoreStatus.AccountAlreadyExists) &&
		         socialCoreManager.IsLoggedIn())
		{
			m_gameListPanel.ShouldResetScrollPosition = true;
			m_transitionManager.TransitionForward(m_gameListPanel);
		}
		else
		{
			// Includes an existing account that stored no session (for example a profile tied to an
			// e-mail account), which cannot be entered from here.
			m_transitionManager.TransitionForward(m_unknownErrorPanel);
		}
	}
}
