/*
 * Sets a small header at transition start; pressing okay pans back to the stored back target.
 */
using UnityEngine;

public class UnknownErrorPanel : TransitionPanel
{
	protected override void OnTransitionStarting()
	{
		m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
	}
	
	// Button Event Methods
	public void OnOkayButtonClicked()
	{
		OnBackButtonClicked();
	}
}
