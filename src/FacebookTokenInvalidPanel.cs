using UnityEngine;

/// <summary>
/// Message screen: the server rejected the Facebook access token. Okay returns the same way as back.
/// </summary>
public class FacebookTokenInvalidPanel : TransitionPanel
{
	protected override void OnTransitionStarting()
	{
		// Sets this panel's header height as the incoming pan starts.
		m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
	}
	
	// Button Event Methods
	public void OnOkayButtonClicked()
	{
		// Okay behaves like back and returns to the previous panel.
		OnBackButtonClicked();
	}
}
