/*
 * Starts a pan transition to the set panel in the set direction when its object is clicked,
 * deactivating the outgoing panel.
 */
using UnityEngine;

public class TransitionPanelPanner : MonoBehaviour
{
	// Member Data
	public TransitionManager m_transitionManager;
	public TransitionPanel m_inPanel;
	public TransitionManager.Direction m_panDirection;
	
	// UnityGUI Event Methods
	void OnClick()
	{
		// This does nothing if another transition is still in progress.
		m_transitionManager.PanTransition(m_inPanel, m_panDirection, true);
	}
}
