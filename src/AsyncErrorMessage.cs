/*
 * Shows a failure label for five seconds when a game data update ends with any status other than
 * success, and hides it as soon as a new update starts. It subscribes to the manager's update
 * callbacks while enabled and unsubscribes when disabled. Update polls the deadline set by
 * ShowError.
 */
using UnityEngine;

public class AsyncErrorMessage : MonoBehaviour
{
	bool m_enabled;
	float m_disableTime;

	public UILabel m_errorLabel;

	void OnEnable()
	{
		SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
		if (null != socialCoreManager)
		{
			socialCoreManager.RegisterGameDataUpdateStartedCallback(OnGameDataUpdateStarted);
			socialCoreManager.RegisterGameDataUpdateFinishedCallback(OnGameDataUpdateFinished);
		}

		HideError();
	}

	void OnDisable()
	{
		SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
		if (null != socialCoreManager)
		{
			socialCoreManager.UnregisterGameDataUpdateStartedCallback(OnGameDataUpdateStarted);
			socialCoreManager.UnregisterGameDataUpdateFinishedCallback(OnGameDataUpdateFinished);
		}

		HideError();
	}

	void ShowError(string str)
	{
		// The text is assigned only when it changes; a repeat error just restarts the timer.
		if (false == m_errorLabel.text.Equals(str))
		{
			m_errorLabel.text = str;
		}

		m_errorLabel.gameObject.SetActiveRecursively(true);

		m_enabled = true;
		// Each new error restarts the five-second window.
		m_disableTime = Time.time + 5.0f;
	}

	void HideError()
	{
		// Unity compares destroyed objects equal to null, so this guards the calls made from
		// OnDisable during teardown.
		if (null == m_errorLabel || null == m_errorLabel.gameObject)
		{
			return;
		}

		m_errorLabel.gameObject.SetActiveRecursively(false);

		m_enabled = false;
	}

	void OnGameDataUpdateStarted()
	{
		HideError();
	}

	void OnGameDataUpdateFinished(SocialCoreStatus status, bool foundUpdates)
	{
		if (SocialCoreStatus.Success == status)
		{
			return;
		}

		ShowError("Failed to update games");
	}

	void Update()
	{
		if (false == m_enabled)
		{
			return;
		}

		if (Time.time >= m_disableTime)
		{
			HideError();
		}
	}
}
