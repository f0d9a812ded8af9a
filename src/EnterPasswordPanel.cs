/*
 * Collects a password for a known user id, sends a login request through SocialCoreManager and,
 * when the status comes back, moves the transition manager forward to the game list or to one of
 * three error panels. While the request is in flight, a modal and a spinner block input, and every
 * result path turns both off before it transitions. When the login service reports the social link
 * as enabled, a social-network login runs first, and OnFacebookLogin finishes the same job.
 * m_userId and m_accountType are public and are not set here, so they must already hold the user's
 * values when the buttons are pressed.
 */
using UnityEngine;

public class EnterPasswordPanel : TransitionPanel
{
	public UnableToConnectPanel m_unableToConnectPanel;

	public IncorrectLoginPasswordPanel m_incorrectLoginPasswordPanel;

	public UnknownErrorPanel m_unknownErrorPanel;

	public GameListPanel m_gameListPanel;

	public ResetPasswordPanel m_resetPasswordPanel;

	public ResetPasswordSuccessPanel m_resetPasswordSuccessPanel;

	public ResetPasswordFacebookPanel m_resetPasswordFacebookPanel;

	public UIInput m_passwordInput;

	public string m_userId;

	public int m_accountType;

	private const int FACEBOOK_ACCOUNT_TYPE = 1;

	protected override void OnPanelActivated()
	{
		// Cleared on each activation so that a password typed on an earlier visit is neither shown
		// nor sent again.
		m_passwordInput.text = string.Empty;
	}

	protected override void OnTransitionStarting()
	{
		m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
	}

	public void OnPlayButtonClicked()
	{
		// An empty field sends nothing and leaves the modal and spinner off, but a password of
		// only spaces is still sent.
		if (m_passwordInput.text.Equals(string.Empty))
		{
			return;
		}

		// Both stay on until OnLoginResponse, or OnFacebookLogin on the linked path, turns them
		// off.
		FCGUI.SetModalEnabled(true, false);
		FCGUI.SetSpinnerEnabled(true);

		SocialCoreManager.GetInstance().Login(m_userId, m_passwordInput.text, PersistentData.IsPushEnabled(m_userId), OnLoginResponse);
	}

	private void OnLoginResponse(SocialCoreStatus status)
	{
		if (status == SocialCoreStatus.Success)
		{
			m_gameListPanel.ShouldResetScrollPosition = true;

			// The spinner and modal stay on here, because OnFacebookLogin turns them off when the
			// social login ends.
			if (SocialCoreManager.GetInstance().GetFacebookLinkEnabled())
			{
				FacebookLinkLogin();
			}
			else
			{
				FCGUI.SetSpinnerEnabled(false);
				FCGUI.SetModalEnabled(false, false);
				m_transitionManager.TransitionForward(m_gameListPanel);
			}
		}
		else
		{
			FCGUI.SetSpinnerEnabled(false);
			FCGUI.SetModalEnabled(false, false);

			FCUtility.Log("loginResponse.status = " + status);
			// A timeout and a failed connection share one panel, and any status other than these
			// two and InvalidPassword goes to the generic error panel.
			if (status == SocialCoreStatus.RequestTimedOut || status == SocialCoreStatus.UnableToConnect)
			{
				m_transitionManager.TransitionForward(m_unableToConnectPanel);
			}
			else if (status == SocialCoreStatus.InvalidPassword)
			{
				m_transitionManager.TransitionForward(m_incorrectLoginPasswordPanel);
			}
			else
			{
				m_transitionManager.TransitionForward(m_unknownErrorPanel);
			}
		}
	}

	public void OnForgotPasswordButtonClicked()
	{
		if (m_accountType == FACEBOOK_ACCOUNT_TYPE)
		{
			m_transitionManager.TransitionForward(m_resetPasswordFacebookPanel);
		}
		else
		{
			// The reset panels are shared objects, so they get the user id and learn to return
			// here before the transition.
			m_resetPasswordPanel.UserId = m_userId;
			m_resetPasswordSuccessPanel.BackButtonTarget = this;

			m_transitionManager.TransitionForward(m_resetPasswordPanel);
		}
	}

	public void FacebookLinkLogin()
	{
		FCFacebookManager fbMan = FCFacebookManager.GetInstance();
		string[] permissions = { "email" };
		fbMan.LoginWithReadPermissions(permissions, BuildSettings.FacebookUrlSchemeSuffix, FCFacebookManager.DEFAULT_REQUEST_TIMEOUT, 
			OnFacebookLogin);
	}

	public void OnFacebookLogin(bool success, bool timedOut)
	{
		// Goes on to the game list whatever success and timedOut report.
		FCGUI.SetSpinnerEnabled(false);
		FCGUI.SetModalEnabled(false, false);

		m_transitionManager.TransitionForward(m_gameListPanel);
	}
}
