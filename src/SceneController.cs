using UnityEngine;
using System.Collections;


/// <summary>
/// This script sets the target frame rate and, on startup, either logs in
/// automatically or shows the login panel.
/// </summary>
public class SceneController : MonoBehaviour
{
	#region Static Methods

	/// <summary>
	/// Set true only once a first panel is activated, by either the login or the game list path;
	/// never reset here.
	/// </summary>
	private static bool s_initialized = false;

	#endregion

	#region Public Properties

	public TransitionManager m_transitionManager;
	public LoginChoicesPanel m_loginChoicesPanel;
	public GameListPanel m_gameListPanel;

	public int m_targetFrameRate = 60;
	public bool m_allowAutoLogin = true;

	#endregion

	#region MonoBehaviour Methods

	private void Awake()
	{
		Application.targetFrameRate = m_targetFrameRate;
	}

	void Start()
	{
		// Auto-login needs both the flag and a stored session; otherwise the login panel is shown,
		// which also logs out.
		if (m_allowAutoLogin && SocialCoreManager.GetInstance().IsLoggedIn())
		{
			AutoLogin();
		}
		else
		{
			ShowLoginPanel();
		}
	}

	#endregion

	#region Private Methods

	private void AutoLogin()
	{
		// if logged in, try going to the game list - we should be logged in as Facebook, email, or guest

		SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
		int accountType = socialCoreManager.GetLoggedInAccountType();

		// if we're a guest and facebook link account isn't hidden, show facebook link login first
		if (accountType == AccountType.Unknown)
		{
			if (socialCoreManager.GetFacebookLinkEnabled())
			{
				// A failed or timed-out link login still lands on the game list, since the guest
				// session stays usable.
				FacebookLogin(OnFacebookLinkLogin);
			}
			else
			{
				ShowGameListPanel();
			}
		}
		else if (accountType == AccountType.Facebook)
		{
			FacebookLogin(OnFacebookAccountLogin);
		}
		else
		{
			// Any account type other than guest or Facebook goes to the login panel, which ends
			// the stored session.
			ShowLoginPanel();
		}
	}

	private void FacebookLogin(OnFacebookLoginDelegate callback)
	{
		FCGUI.SetModalEnabled(true);
		FCGUI.SetSpinnerEnabled(true);
		FCGUI.SetBlackScreenEnabled(true);

		// open native dialog/webview and get login result - this is the same as clicking the FB button manually
		FCFacebookManager facebookManager = FCFacebookManager.GetInstance();

		string[] readPermissions = new string[] {"email"};

		facebookManager.LoginWithReadPermissions(readPermissions, BuildSettings.FacebookUrlSchemeSuffix, FCFacebookManager.DEFAULT_REQUEST_TIMEOUT, callback);
	}

	private void OnFacebookAccountLogin(bool success, bool timedOut)
	{
		FCGUI.SetSpinnerEnabled(false);
		FCGUI.SetModalEnabled(false);
		FCGUI.SetBlackScreenEnabled(false);

		if (success)
		{
			ShowGameListPanel();
		}
		else
		{
			ShowLoginPanel();
		}
	}

	/// <summary>
	/// success and timedOut are ignored on purpose: the guest always continues to the game list.
	/// </summary>
	private void OnFacebookLinkLogin(bool success, bool timedOut)
	{
		FCGUI.SetSpinnerEnabled(false);
		FCGUI.SetModalEnabled(false);
		FCGUI.SetBlackScreenEnabled(false);

		ShowGameListPanel();
	}

	private void ShowLoginPanel()
	{
		m_transitionManager.ActivatePanel(m_loginChoicesPanel);

		// Logout runs after the panel is activated, so reaching the login panel always clears the
		// session.
		SocialCoreManager.GetInstance().Logout();

		s_initialized = true;
	}

	private void ShowGameListPanel()
	{
		SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
		socialCoreManager.LoadSavedGameData();
		socialCoreManager.LoadSavedMessageCounts();

		// The coroutine runs on this component, so the delayed push registration only happens
		// while it stays alive.
		StartCoroutine(DoLoginSocialCoreCalls());

		m_transitionManager.ActivatePanel(m_gameListPanel);

		s_initialized = true;
	}

	private IEnumerator DoLoginSocialCoreCalls()
	{
		SocialCoreManager scm = SocialCoreManager.GetInstance();
		scm.GetPurchases(null);

		// startup a push registration to make sure we always have a correct authToken cached on our server
		// we have to delay so that the spinner that's currently up isn't in the way
		// - don't do this by unchecking "show push notification dialog", because then sounds aren't played
		string loggedInUserId = SocialCoreManager.GetInstance().GetLoggedInUserId();
		if (!string.IsNullOrEmpty(loggedInUserId) &&
		    PersistentData.IsPushEnabled(loggedInUserId))
		{
			yield return new WaitForSeconds(1.0f);
			scm.RegisterPushToken(true, null);
		}
	}

	#endregion

	#region Public Methods

	public static bool IsInitialized()
	{
		return s_initialized;
	}

	#endregion
}
