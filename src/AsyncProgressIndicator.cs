/*
 * Shows a spinner while game data is updating, matching the manager's current state on enable.
 * When an update finishes, hiding is delayed by one second, and Update hides it with a fade only
 * if no other update is running by then.
 */
using UnityEngine;

public class AsyncProgressIndicator : MonoBehaviour
{
	bool m_enabled;
	float m_disableTime;

	public ProgressSpinner m_progressSpinner;

	void OnEnable()
	{
		SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
		if (null != socialCoreManager)
		{
			socialCoreManager.RegisterGameDataUpdateStartedCallback(OnGameDataUpdateStarted);
			socialCoreManager.RegisterGameDataUpdateFinishedCallback(OnGameDataUpdateFinished);
		}

		// The spinner is enabled at once if an update was already running before this object was
		// enabled.
		if (null != socialCoreManager && socialCoreManager.IsUpdatingGameData())
		{
			EnableSpinner();
		}
		else
		{
			DisableSpinner(false, false);
		}
	}

	void OnDisable()
	{
		SocialCoreManager socialCoreManager = SocialCoreManager.GetInstance();
		if (null != socialCoreManager)
		{
			socialCoreManager.UnregisterGameDataUpdateStartedCallback(OnGameDataUpdateStarted);
			socialCoreManager.UnregisterGameDataUpdateFinishedCallback(OnGameDataUpdateFinished);
		}

		DisableSpinner(false, false);
	}

	public void SetCanAdjustAlpha(bool canAdjust)
	{
		m_progressSpinner.SetCanAdjustAlpha(canAdjust);
	}

	void OnGameDataUpdateStarted()
	{
		EnableSpinner();
	}

	void OnGameDataUpdateFinished(SocialCoreStatus status, bool foundUpdates)
	{
		DisableSpinner(true, true);
	}

	void EnableSpinner()
	{
		m_enabled = true;
		m_progressSpinner.SetEnabled(true, true);
	}

	/// <summary>
	/// A delayed call only sets the deadline and leaves m_enabled true so Update keeps polling. For
	/// example, an update finishing at 10 s hides the spinner at the first frame at or after 11 s,
	/// unless an update is running then.
	/// </summary>
	void DisableSpinner(bool delayed, bool fade)
	{
		if (false == delayed)
		{
			m_enabled = false;
			m_progressSpinner.SetEnabled(false, fade);
			return;
		}

		m_disableTime = Time.time + 1.0f;
	}

	void Update()
	{
		if (false == m_enabled)
		{
			return;
		}

		if (Time.time >= m_disableTime)
		{
			if (false == SocialCoreManager.GetInstance().IsUpdatingGameData())
			{
				DisableSpinner(false, true);
			}
		}
	}
}
