using UnityEngine;

/// <summary>
/// Message screen: the game changed on the server (a turn was already taken, the game ended or the
/// player left it), so the turn was not accepted. Okay and back both skip the sending panel, whose
/// data is stale, and return to the game's overview once the game data has been refreshed.
/// </summary>
public class OutOfSyncPanel : TransitionPanel
{
	// Child panels
	public OverviewPanel m_overviewPanel;

	// Private Data
	private bool m_waitingForUpdate;	// Set while the game data poll started by Okay is running

	protected override void OnPanelActivated()
	{
		m_waitingForUpdate = false;
	}

	protected override void OnPanelDeactivated()
	{
		// A poll still running when the panel goes away must not move the screen later.
		if (m_waitingForUpdate)
		{
			m_waitingForUpdate = false;
			SocialCoreManager.GetInstance().UnregisterGameDataUpdateFinishedCallback(OnGameDataUpdateFinished);
			FCGUI.SetSpinnerEnabled(false);
			FCGUI.SetModalEnabled(false, false);
		}
	}

	protected override void OnTransitionStarting()
	{
		// Sets this panel's header height as the incoming pan starts.
		m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
	}
	
	// Button Event Methods
	public void OnOkayButtonClicked()
	{
		OnBackButtonClicked();
	}

	/// <summary>
	/// Polls the server for the game's current state, then goes back to the overview. The way back
	/// never returns to the panel that sent the rejected turn.
	/// </summary>
	public override void OnBackButtonClicked()
	{
		if (m_waitingForUpdate)
		{
			return;
		}

		SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();

		// Block input from the user until the game data update finishes
		FCGUI.SetModalEnabled(true, false);
		FCGUI.SetSpinnerEnabled(true);

		m_waitingForUpdate = true;
		socialCoreManager.RegisterGameDataUpdateFinishedCallback(OnGameDataUpdateFinished);
		socialCoreManager.UpdateGameData();

		// UpdateGameData starts nothing when no data is loaded, and it may also have finished at
		// once (logged out). With no poll running, the overview is shown with the data held now.
		if (m_waitingForUpdate && !socialCoreManager.IsUpdatingGameData())
		{
			OnGameDataUpdateFinished(SocialCoreStatus.UnknownError, false);
		}
	}

	/// <summary>
	/// Any outcome returns to the overview: a failed poll leaves the data as it was, and the next
	/// poll brings the change.
	/// </summary>
	private void OnGameDataUpdateFinished(SocialCoreStatus status, bool foundUpdates)
	{
		if (!m_waitingForUpdate)
		{
			return;
		}

		m_waitingForUpdate = false;
		SocialCoreManager.GetInstance().UnregisterGameDataUpdateFinishedCallback(OnGameDataUpdateFinished);

		// Re-enable input
		FCGUI.SetSpinnerEnabled(false);
		FCGUI.SetModalEnabled(false, false);

		m_transitionManager.TransitionBackward(m_overviewPanel);
	}
}
