using UnityEngine;
using System.Collections;

/// <summary>
/// Owns the single active panel and runs one transition at a time. Requests that arrive while a
/// transition runs are dropped, not queued, so callers cannot assume the panel changed.
/// </summary>
public class TransitionManager : MonoBehaviour
{
	public enum Direction
	{
		Forward,
		Backward
	}
	
	// Member Data
	private Vector2 m_screenDimensions;				// Portrait dimensions of the screen (ex. for 480x320, 320 x 480)
	private SocialCoreManager m_socialCoreManager;	// Used to query if an account has been linked with Social Core
	private FCFacebookManager m_facebookManager;	// Used to query if a validated Facebook account is linked
	private bool m_transitionInProgress;			// Flag preventing the ability to start a new transition while current transition has not completed
	
	// Public Data
	public TransitionPanel m_activePanel;			// The panel that's currently displayed (shouldn't be set by the editor)
	public TransitionPanel m_incorrectAuthTokenPanel; // An error panel to display when the client has an incorrect auth token
	/// <summary>
	/// The speed of a pan is divided by this value, so it must stay above zero.
	/// </summary>
	public float m_defaultPanDuration = 0.2f;		// How long it should take for panel transitions to complete, in seconds
	
	void Awake()
	{
		m_screenDimensions = new Vector2(FCGUI.ScreenWidth, FCGUI.ScreenHeight);
		m_socialCoreManager = SocialCoreManager.GetInstance();
		m_facebookManager = FCFacebookManager.GetInstance();
		m_transitionInProgress = false;
	}
	
	public void ActivatePanel(TransitionPanel panel)
	{
		if (m_transitionInProgress)
		{
			return;
		}
		
		// Lock during transitions to avoid weird behaviors with multiple transitions occurring at once.
		m_transitionInProgress = true;
		
		// On the very first activation there is no active panel, so only the incoming panel
		// receives events.
		if (null != m_activePanel)
		{
			m_activePanel.TransitionOutStarting();
			m_activePanel.DeactivatePanel();
		}
		
		panel.ActivatePanel();
		m_activePanel = panel;
		
		// This is an instant switch with no pan, so the start and finish events fire back to back
		// in the same frame.
		panel.TransitionStarting();
		panel.TransitionFinished();
		
		m_transitionInProgress = false;
	}
	
	public void TransitionForward(TransitionPanel inPanel)
	{
		PanTransition(inPanel, TransitionManager.Direction.Forward, true);
	}
	
	public void TransitionForward(TransitionPanel inPanel, bool deactivateOutPanel)
	{
		PanTransition(inPanel, TransitionManager.Direction.Forward, deactivateOutPanel);
	}
	
	public void TransitionBackward(TransitionPanel inPanel)
	{
		PanTransition(inPanel, TransitionManager.Direction.Backward, true);
	}	
	
	public void TransitionBackward(TransitionPanel inPanel, bool deactivateOutPanel)
	{
		PanTransition(inPanel, TransitionManager.Direction.Backward, deactivateOutPanel);
	}
	
	public void PanTransition(TransitionPanel inPanel, TransitionManager.Direction direction, bool deactivateOutPanel)
	{
		PanTransition(inPanel, direction, m_defaultPanDuration, deactivateOutPanel);
	}
	
	public void PanTransition(TransitionPanel inPanel, TransitionManager.Direction direction, float duration, bool deactivateOutPanel)
	{
		if (m_transitionInProgress)
		{
			return;
		}
		
		// Lock during transitions to avoid weird behaviors with multiple transitions occurring at once.
		m_transitionInProgress = true;
		
		// Check for a not yet authenticated user that's logged in

		if (m_socialCoreManager.IsLoggedIn() && m_activePanel != m_incorrectAuthTokenPanel)
		{
			// An invalid auth token, or a Facebook login without a valid session, redirects to the
			// error panel. The requested panel is hidden and the outgoing panel is always
			// deactivated. The redirect is skipped while the error panel is showing, so that panel
			// can still be left.
			if (!m_socialCoreManager.IsAuthTokenValid() || 
				(m_socialCoreManager.GetLoggedInAccountType() == AccountType.Facebook && !m_facebookManager.IsSessionValid()))
			{
				inPanel.DeactivatePanel();
				inPanel = m_incorrectAuthTokenPanel;
				deactivateOutPanel = true;
			}
		}

		// The lock stays set until the coroutine's final step clears it.
		StartCoroutine(PanTransitionCoroutine(m_activePanel, inPanel, direction, duration, deactivateOutPanel));	
	}
	
	/// <summary>
	///  Pans the outgoing panel off-screen while the incoming panel pans on-screen at a constant speed,
	///  then snaps both panels to their end positions
	/// </summary>
	private IEnumerator PanTransitionCoroutine(TransitionPanel outPanel, TransitionPanel inPanel, TransitionManager.Direction direction, float duration, bool deactivateOutPanel)
	{	
		// Move the new in panel to an off-screen position and make it visible
		Transform outTransform = outPanel.transform;
		// The outgoing panel is the current active panel, so a pan needs a panel already shown,
		// for example through ActivatePanel.
		Transform inTransform = inPanel.transform;
		
		Vector3 outPosition = outTransform.localPosition;
		Vector3 inPosition = inTransform.localPosition;
		// The incoming panel starts one screen width to the right for Forward and to the left for
		// Backward. With the out panel at x = 0 and a width of 320, it starts at 320 or at -320.
		inPosition.x = (direction == TransitionManager.Direction.Forward) ? outPosition.x + m_screenDimensions.x : outPosition.x - m_screenDimensions.x;
		inTransform.localPosition = inPosition;
		
		inPanel.ActivatePanel();
		
		// If the direction is forward, set the back button target to the active panel (if not set manually)
		if (direction == TransitionManager.Direction.Forward)
		{
			if (!inPanel.BackTargetSetManually)
			{
				inPanel.BackButtonTarget = outPanel;
			}
			// The manual flag only protects one forward entry. The next forward transition sets
			// the back target to the outgoing panel again.
			inPanel.BackTargetSetManually = false;
		}

		// Disable buttons
		FCGUI.SetModalEnabled(true, false);
		
		// Mark new panel as the active panel
		m_activePanel = inPanel;
		
		// Wait until next frame to let OnPanelActivate() events run on the UI's children (i.e. to initialize them)
		yield return 0;
		
		// Notify that the transitions are about to start
		inPanel.TransitionStarting();
		outPanel.TransitionOutStarting();
		
		// Calculate each panel's end position
		Vector3 inPanelEndPosition = outTransform.localPosition;
		// The incoming panel ends where the outgoing one started, and the outgoing panel ends one
		// screen width the other way.
		Vector3 outPanelEndPosition = inPanelEndPosition;
		outPanelEndPosition.x = (direction == TransitionManager.Direction.Forward) ? outPanelEndPosition.x - m_screenDimensions.x : outPanelEndPosition.x + m_screenDimensions.x;
		
		// Calculate speed
		inPosition = inTransform.localPosition;
		outPosition = outTransform.localPosition;
		// Speed covers the gap within the duration. A gap of -320 over 0.2 s gives -1600 units per
		// second, so a Forward pan moves left.
		float speed = (outPosition.x - inPosition.x) / duration;
		
		float elapsedTime = 0.0f;
		
		// Wait until next frame to start the movement transitions for the panels
		yield return 0;
		
		// The first frame's time is counted without any movement, so the final snap makes up the
		// remainder.
		elapsedTime += Time.deltaTime;
		
		// Move the panels
		while (elapsedTime < duration)
		{
			float movement = speed * Time.deltaTime;
			
			inPosition.x += movement;
			outPosition.x += movement;
			inTransform.localPosition = inPosition;
			outTransform.localPosition = outPosition;
			
			yield return 0;
			
			elapsedTime += Time.deltaTime;
		}
		
		// Frame steps rarely land exactly on the end positions, so both panels are snapped there.
		inTransform.localPosition = inPanelEndPosition;
		outTransform.localPosition = outPanelEndPosition;
		
		// Disable old panel
		if(deactivateOutPanel)
		{
			outPanel.DeactivatePanel();
		}
		
		// Enable buttons
		FCGUI.SetModalEnabled(false, false);
		
		// Notify that the transition has finally finished
		inPanel.TransitionFinished();
		
		m_transitionInProgress = false;
	}
	
	// Property Methods
	
	// Allow the user to read but not set the active panel.  Only this class should be able to modify the active panel.
	public TransitionPanel ActivePanel
	{
		get { return m_activePanel; }
	}
}
