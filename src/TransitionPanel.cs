using UnityEngine;

/// <summary>
/// Base for screens driven by TransitionManager. Repeated Activate or Deactivate calls do nothing
/// and fire no events.
/// </summary>
public class TransitionPanel : MonoBehaviour
{
	private enum PanelState
	{
		Deactivated,
		Activated
	}
	
	// Private Data
	private bool m_initialized;						// Flag preventing multiple initializations
	private TransitionPanel m_backButtonTarget;	// The panel to make active when a BackButtonClick event occurs
	private PanelState m_panelState;				// The current state of the panel
	private bool m_backTargetSetManually;			// Indicates that the back target was set manually, which should suppress the default behavior of setting it to the outgoing panel

	// Member Data
	public TransitionManager m_transitionManager;	// Reference to panel transition controller (for facilitating backward panel changes)
	
	// External Data
	public HeaderPanel m_headerPanel;
	public BackButton m_backButton;
	public TitleText m_titleText;
	public FadeGroup[] m_fadeGroups;

	public void ActivatePanel()
	{
		if (m_panelState == PanelState.Activated)
		{
			return;
		}
		
		m_panelState = PanelState.Activated;
		// The hierarchy is made active before the events fire, so handlers run on active objects.
		gameObject.SetActiveRecursively(true);
		
		// If the panel hasn't been initialized, indicate that it has
		if(!m_initialized)
		{
			// This runs once, before the first OnPanelActivated. Setting Initialized back to false
			// makes it run again on the next activation.
			OnPanelInitialized();
			m_initialized = true;
		}
		
		OnPanelActivated();
	}
	
	public void DeactivatePanel()
	{
		if (m_panelState == PanelState.Deactivated)
		{
			return;
		}
		
		m_panelState = PanelState.Deactivated;
		gameObject.SetActiveRecursively(false);
		
		OnPanelDeactivated();
	}
	
	public void TransitionStarting()
	{
		// Let the header panel fade this panel's fade groups if any are set
		if (m_fadeGroups != null && null != m_headerPanel)
		{
			m_headerPanel.FadeTransition(m_fadeGroups);
		}
		
		OnTransitionStarting();
	}
	
	public void TransitionFinished()
	{
		OnTransitionFinished();
	}
	
	public void TransitionOutStarting()
	{
		OnTransitionOutStarting();
	}

	// Event Methods
	protected virtual void OnPanelInitialized()
	{
		// Override this method in a derived class to get an event for when the panel is initialized
	}

	protected virtual void OnPanelActivated()
	{
		// Override this method in a derived class to get an event for when the panel is activated
	}
	
	protected virtual void OnPanelDeactivated()
	{
		// Override this method in a derived class to get an event for when the panel is deactivated
	}
	
	protected virtual void OnTransitionStarting()
	{
		// Override this method in a derived class to get an event for when a transitions starts
	}
	
	protected virtual void OnTransitionFinished()
	{
		// Override this method in a derived class to get an event for when a transitions finishes
	}
	
	protected virtual void OnTransitionOutStarting()
	{
		// Override this method in a derived class to get an event for when a outgoing transition starts
	}
	
	public void ResetScrollPosition(UIPanel panel)
	{
        // The panel offset and the clip centre (x, y) are reset together, and the clip size (z, w)
        // is kept.
        panel.transform.localPosition = Vector3.zero;

		Vector4 clipRange = panel.clipRange;
		clipRange.x = 0.0f;
		clipRange.y = 0.0f;
		panel.clipRange = clipRange;
	}

	
	
	public virtual void OnBackButtonClicked()
	{
		// With no back target set, the back button does nothing.
		if (null != m_backButtonTarget)
		{
			m_transitionManager.TransitionBackward(m_backButtonTarget);
		}
	}

    // Property Methods
    public TransitionPanel BackButtonTarget
    {
        get { return m_backButtonTarget; }
        set
        {
            // Any assignment, null included, counts as manual, so the next forward transition
            // keeps this target.
            m_backButtonTarget = value;

            // Indicate that the back target has been set manually
            m_backTargetSetManually = true;
        }
    }

    public bool BackTargetSetManually
    {
        get { return m_backTargetSetManually; }
        // TransitionManager clears this after every forward transition.
        set { m_backTargetSetManually = value; }
    }
	
	public bool Initialized
	{
		get { return m_initialized; }
		set { m_initialized = value; }
	}
}
