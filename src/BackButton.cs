using UnityEngine;

public class BackButton : MonoBehaviour
{
	public TransitionManager m_transitionManager;

	public void SetButtonEnabled(bool enabled)
	{
		gameObject.SetActiveRecursively(enabled);
	}

	public void OnClick()
	{
		// SendMessage's default options log an error if the active panel has no
		// OnBackButtonClicked.
		m_transitionManager.ActivePanel.SendMessage("OnBackButtonClicked");
	}

	void Update()
	{
		// Respond to Android back key presses for this button.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Ignored while a modal is up, for example during submission.
			if (false == FCGUI.GetModalEnabled())
			{
				OnClick();
			}
		}
	}
}
