/*
 * Runs one answering round: it shows the current round's categories as a scrolling list under a
 * countdown, then sends the answers to the server as a turn. OnPanelActivated looks up the game
 * data by m_gameId, rebuilds the widgets through PopulatePanel and resets the timer.
 * OnTransitionFinished first resends a stored pending answer for the same turn, and otherwise
 * starts the timer. SubmitAnswers builds the answer JSON, keeps it in m_pendingAction and calls
 * TakeTurn. OnTakeTurnResponse then deletes the stored action or writes it back for a later retry,
 * depending on the status. The time boost adds 60 seconds at most once per activation and is
 * charged as 2 tokens with the turn.
 */
using UnityEngine;

public class AnswerPanel : TransitionPanel
{
	/// <summary>
	/// Seconds added by one boost; TIME_BOOST_TOKENS is both the minimum balance that enables the
	/// button and the token count reported with the turn.
	/// </summary>
	const float TIME_BOOST_SECONDS = 60.0f;
	const int TIME_BOOST_TOKENS = 2;

	/// <summary>
	/// Must be set through GameId before activation, because OnPanelActivated uses it as the key
	/// into the game data.
	/// </summary>
	string m_gameId;
	/// <summary>
	/// Copied from CurrentRoundIndex on each activation; round 0 uses the smaller header and
	/// offsets, and rounds 1 and 2 change tile modes and positions.
	/// </summary>
	int m_roundIndex;

	WKGameData m_gameData;

	/// <summary>
	/// Kept so that a retryable failure in OnTakeTurnResponse can write the exact request back to
	/// persistent storage.
	/// </summary>
	WKPendingAction m_pendingAction;

	/// <summary>
	/// Cleared on each activation; it both blocks a second boost and decides what GetUsedTokens
	/// reports.
	/// </summary>
	bool m_usedTimeBoost;

	/// <summary>
	/// Created on the first PopulatePanel; the answer-counting methods index it, so they expect
	/// PopulatePanel to have run.
	/// </summary>
	System.Collections.Generic.List<CategoryWidget> m_categoryWidgets;

	UIDraggablePanel m_draggablePanel;
	/// <summary>
	/// Spacers parented to the scroll panel, placed at the screen top and below the submit button
	/// to mark the ends of the scrollable content.
	/// </summary>
	Transform m_emptySpriteTop;
	Transform m_emptySpriteBottom;
	
	public OverviewPanel m_overviewPanel;

	public UnknownErrorPanel m_unknownErrorPanel;
	public OutOfSyncPanel m_outOfSyncPanel;
	public UnableToConnectPanel m_unableToConnectPanel;
	public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;

	public SubmitIncompleteAnswersPanel m_submitIncompleteAnswersPanel;
	public SubmitCompleteAnswersPanel m_submitCompleteAnswersPanel;

	public TimeBoostExplanationPanel m_timeBoostExplanationPanel;

	public UIPanel m_uiPanel;
	public UIDragPanelContents m_dragPanelContents;
	public UIScrollBar m_scrollBar;
	
	public GameTimer m_gameTimer;
	public UIButton m_timeBoostButton;

	public TimesUpWidget m_timesUpWidget;
	
	public Transform m_submitButton;
	public LetterTileWidget m_requiredTiles;
	public LetterTileWidget m_bonusTiles;
	
	public VerticalLayout m_layout;

	public Transform m_emptySpritePrefab;
	public Transform m_categoryWidgetPrefab;

	/// <summary>
	/// Gaps in the panel's local units: above the first category, below the submit button, and
	/// between the last category and the button.
	/// </summary>
	public float m_scrollTopPadding = 20.0f;
	public float m_scrollBottomPadding = 20.0f;
	public float m_submitButtonTopPadding = 20.0f;
	
	public string GameId
	{
		get { return m_gameId; }
		set { m_gameId = value; }
	}

	/// <summary>
	/// Round 0 uses the plain large header, and later rounds the taller variant, matching the 70
	/// versus 84 line size below.
	/// </summary>
	public float GetHeaderSize()
	{
		return (m_roundIndex == 0) ? HeaderPanel.Sizes.Large : HeaderPanel.Sizes.LargeWithMultipliers;
	}

	public float GetHeaderLineSize()
	{
		return (m_roundIndex == 0) ? 70.0f : 84.0f;
	}

	/// <summary>
	/// The spacers and the timer callback are set up once for the panel's lifetime and reused by
	/// every PopulatePanel.
	/// </summary>
	protected override void OnPanelInitialized()
	{
		m_draggablePanel = m_uiPanel.GetComponent<UIDraggablePanel>();

		m_emptySpriteTop = Instantiate(m_emptySpritePrefab, Vector3.zero, Quaternion.identity) as Transform;
		m_emptySpriteBottom = Instantiate(m_emptySpritePrefab, Vector3.zero, Quaternion.identity) as Transform;
		m_emptySpriteTop.parent = m_uiPanel.transform;
		m_emptySpriteBottom.parent = m_uiPanel.transform;

		m_gameTimer.RegisterTimerFinishedCallback(OnTimerFinished);
	}

	protected override void OnPanelActivated()
	{
		// Fetched fresh on every activation, so the round index and turn id follow the latest game
		// update.
		m_gameData = SocialCoreManager.GetInstance().GetGameData()[m_gameId] as WKGameData;
		m_roundIndex = m_gameData.CurrentRoundIndex;

		m_scrollBar.GetComponent<ScrollBarPositioning>().UpdatePosition(GetHeaderSize(), 0.0f);

		PopulatePanel();

		m_gameTimer.ResetTimer();
		// Each round starts with 120 seconds; the reset comes before SetTime so no earlier state
		// carries over.
		m_gameTimer.SetTime(60 * 2);
		// Cleared before UpdateTimeBoostButton, so the button depends only on the token balance
		// and the timer.
		m_usedTimeBoost = false;
		UpdateTimeBoostButton();

		m_dragPanelContents.draggablePanel = m_draggablePanel;

		// The times-up widget stays hidden until OnTransitionFinished or OnTimerFinished shows it.
		m_timesUpWidget.m_label.gameObject.SetActiveRecursively(false);
		m_timesUpWidget.m_backgroundSprite.gameObject.SetActiveRecursively(false);
	}

	protected override void OnPanelDeactivated()
	{
		// Stops any scroll spring still animating, so the content does not keep moving while the
		// panel is inactive.
		SpringPanel springPanel = m_uiPanel.GetComponent<SpringPanel>();
		if (null != springPanel)
		{
			springPanel.enabled = false;
		}

		m_gameTimer.StopTimer();
	}

	protected override void OnTransitionStarting()
	{
		m_headerPanel.SetPanelHeight(GetHeaderSize());
	}

	protected override void OnTransitionFinished()
	{
		// A stored answer for this turn takes precedence over playing. It is sent at once, and
		// every branch of OnTakeTurnResponse then leaves this panel.
		if (SendPendingAction())
		{
			return;
		}

		// If the time already ran out, the times-up message is shown instead of restarting the
		// countdown.
		if (m_gameTimer.IsExpired())
		{
			ShowTimesUpMessage();
		}
		else
		{
			m_gameTimer.StartTimer();
		}
	}

	/// <summary>
	/// Returns true only if a stored action exists for this game, its turn id matches the current
	/// turn and it is an Answer. Actions from older turns stay in storage untouched.
	/// </summary>
	bool SendPendingAction()
	{
		string gameId = m_gameData.m_gameId;

		WKPendingAction pendingAction = PersistentData.GetPendingAction(gameId);
		if (null == pendingAction)
		{
			return false;
		}

		if (m_gameData.m_turnId != pendingAction.m_turnId)
		{
			return false;
		}

		if (WKActionType.Answer != pendingAction.m_actionType)
		{
			return false;
		}

		// The modal and spinner block input until OnTakeTurnResponse turns them off.
		FCGUI.SetModalEnabled(true, false);
		FCGUI.SetSpinnerEnabled(true);

		// Stored so a retryable failure writes the same action back rather than a new one.
		m_pendingAction = pendingAction;
		SocialCoreManager.GetInstance().TakeTurn(pendingAction.m_gameId, pendingAction.m_turnId,
			WKActionType.Answer,
			pendingAction.m_actionData,
			pendingAction.m_usedTokens,
			OnTakeTurnResponse);

		return true;
	}

	void UpdateTimeBoostButton()
	{
		// The checks run in order: not enough tokens, then an expired timer, then a boost already
		// used this activation.
		if (SocialCoreManager.GetInstance().GetGameTokens() < TIME_BOOST_TOKENS)
		{
			m_timeBoostButton.isEnabled = false;
			return;
		}

		if (m_gameTimer.IsExpired())
		{
			m_timeBoostButton.isEnabled = false;
			return;
		}

		m_timeBoostButton.isEnabled = !m_usedTimeBoost;
	}

	/// <summary>
	/// Each activation allows at most one boost. The first boost ever by this user also pauses the
	/// timer and opens the explanation panel.
	/// </summary>
	void UseTimeBoost()
	{
		if (m_usedTimeBoost)
		{
			return;
		}

		m_gameTimer.AddTime(TIME_BOOST_SECONDS);
		m_gameTimer.TimeBoostPulse();

		m_usedTimeBoost = true;

		// IsFirstTimeBoost records the flag as a side effect, so it must be called only when a
		// boost is actually applied.
		if (IsFirstTimeBoost())
		{
			m_gameTimer.StopTimer();
			m_transitionManager.TransitionForward(m_timeBoostExplanationPanel, false);
		}
	}

	public void OnTimeBoostButtonClicked()
	{
		UseTimeBoost();
		// Runs after UseTimeBoost, so the now-set flag disables the button.
		UpdateTimeBoostButton();
	}

	/// <summary>
	/// Configures the tiles and anchors for the round, then rebuilds one widget per category. It
	/// stacks them below the header and places the submit button and bottom spacer under the last
	/// widget.
	/// </summary>
	public void PopulatePanel()
	{
		WKGameRound gameRound = m_gameData.CurrentGameRound;

		// The boolean arguments depend only on the round: required tiles get true in round 2, and
		// bonus tiles get (true, false) in round 1 and (false, true) in round 2.
		m_requiredTiles.Initialize(gameRound.m_requiredLetters, (m_roundIndex == 2), false);
		m_bonusTiles.Initialize(gameRound.m_bonusLetters, (m_roundIndex == 1), (m_roundIndex == 2));

		FCAnchor gameTimerAnchor = m_gameTimer.GetComponent<FCAnchor>();
		if (null != gameTimerAnchor)
		{
			// Later rounds move the timer down 14 units, the same difference as the 70 to 84
			// header line size, and the boost button 7 units.
			gameTimerAnchor.m_offset.y = (m_roundIndex == 0) ? -62 : -76;
			gameTimerAnchor.UpdatePosition();
		}

		FCAnchor timeBoostButtonAnchor = m_timeBoostButton.GetComponent<FCAnchor>();
		if (null != timeBoostButtonAnchor)
		{
			timeBoostButtonAnchor.m_offset.y = (m_roundIndex == 0) ? -7 : -14;
			timeBoostButtonAnchor.UpdatePosition();
		}

		if (null == m_categoryWidgets)
		{
			m_categoryWidgets = new System.Collections.Generic.List<CategoryWidget>();
		}

		// The scroll position is reset before rebuilding, so positions are measured from the top
		// of the content.
		ResetScrollPosition(m_uiPanel);

		Transform layoutTransform = m_layout.transform;

		// Unity destroys these objects at the end of the frame, so the layout's item list is
		// cleared separately and only the new widgets are counted.
		foreach (Transform child in layoutTransform)
		{
			Destroy(child.gameObject);
		}

		m_layout.ClearItems();
		m_categoryWidgets.Clear();

		m_emptySpriteTop.localPosition = new Vector3(0.0f, FCGUI.ScreenTop, 0.0f);
		m_emptySpriteTop.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		FCUtility.Log("ScreenTop = " + FCGUI.ScreenTop);

		for (int i = 0, count = gameRound.m_categories.Length; i < count; ++i)
		{
			Transform categoryWidgetTransform = Instantiate(m_categoryWidgetPrefab, Vector3.zero, Quaternion.identity) as Transform;
			categoryWidgetTransform.parent = layoutTransform;
			categoryWidgetTransform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			categoryWidgetTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

			CategoryWidget categoryWidget = categoryWidgetTransform.GetComponent<CategoryWidget>();
			// Categories are numbered from 1 for display.
			categoryWidget.Initialize(i + 1, gameRound.m_categories[i],
				gameRound.m_requiredLetters,
				gameRound.m_bonusLetters,
				m_roundIndex,
				m_dragPanelContents.gameObject);

			m_layout.AddItem(categoryWidget.GetComponent<LayoutItem>());

			m_categoryWidgets.Add(categoryWidget);
		}

		float screenTop = FCGUI.ScreenTop;
		float headerSize = GetHeaderSize();
		// For example, a screen top of 240, a header of 100 and padding of 20 put the layout top
		// at 120.
		float layoutTop = screenTop - headerSize - m_scrollTopPadding;
		m_layout.transform.localPosition = new Vector3(0.0f, layoutTop, 0.0f);

		m_layout.UpdateLayout();

		float submitButtonTop = m_layout.transform.localPosition.y;
		// The last layout item gives the bottom of the list; with no categories the button sits
		// just under the layout top.
		LayoutItem lastItem = (0 == m_layout.m_layoutObjects.Count) ? null : m_layout.m_layoutObjects[m_layout.m_layoutObjects.Count - 1];
		if (null != lastItem)
		{
			// The item's local y is relative to the layout. For example, a layout at 120 and a
			// last item at -300 with height 80 give 120 - 300 - 80 = -260, so with padding 20 the
			// button is at -280.
			submitButtonTop = (submitButtonTop + lastItem.transform.localPosition.y) - lastItem.m_layoutHeight;
		}
		m_submitButton.localPosition = new Vector3(0.0f, submitButtonTop - m_submitButtonTopPadding, 0.0f);
		// The button is made pixel perfect before its bounds are measured, so the spacer below
		// uses its final height.
		m_submitButton.GetComponent<PixelPerfectWrapper>().MakePixelPerfect();

		Bounds submitButtonBounds = NGUIMath.CalculateRelativeWidgetBounds(m_submitButton);
		// The spacer sits the button's top padding, its height and the bottom padding below submitButtonTop.
		m_emptySpriteBottom.localPosition = new Vector3(0.0f, submitButtonTop - m_submitButtonTopPadding - submitButtonBounds.size.y - m_scrollBottomPadding, 0.0f);
		m_emptySpriteBottom.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	/// <summary>
	/// Returns one entry per category in display order; invalid answers become empty strings, so
	/// the length always equals the category count.
	/// </summary>
	public string[] GetAnswers()
	{
		int count = m_categoryWidgets.Count;
		string[] answers = new string[count];
		for (int i = 0; i < count; ++i)
		{
			CategoryWidget categoryWidget = m_categoryWidgets[i];
			answers[i] = categoryWidget.IsAnswerValid() ? m_categoryWidgets[i].GetAnswer() : string.Empty;
		}

		return answers;
	}

	public int GetNumValidAnswers()
	{
		int numValidAnswers = 0;
		for (int i = 0, count = m_categoryWidgets.Count; i < count; ++i)
		{
			if (m_categoryWidgets[i].IsAnswerValid())
			{
				numValidAnswers++;
			}
		}

		return numValidAnswers;
	}

	public int GetNumCategories()
	{
		return m_categoryWidgets.Count;
    }

	/// <summary>
	/// Tracks a per-user PlayerPrefs flag and returns true only on the first call for that user on
	/// this device. With no logged-in user it returns false and stores nothing.
	/// </summary>
	bool IsFirstTimeBoost()
	{
		string userId = SocialCoreManager.GetInstance().GetLoggedInUserId();
		if (null == userId)
		{
			return false;
		}

		string timeBoostKey = "FirstTimeBoost|" + userId;
		if (0 != PlayerPrefs.GetInt(timeBoostKey, 0))
		{
			return false;
		}

		// Save writes the flag to disk now, so the explanation is not shown again even if the app
		// exits early.
		PlayerPrefs.SetInt(timeBoostKey, 1);
		PlayerPrefs.Save();

		return true;
    }

	public void FreezeWidgets()
	{
		for (int i = 0, count = m_categoryWidgets.Count; i < count; ++i)
		{
			m_categoryWidgets[i].FreezeWidget();
		}
	}

	void ShowTimesUpMessage()
	{
		m_timesUpWidget.Show();
	}

	/// <summary>
	/// Widgets freeze even when another panel is on top; the message is then shown later by
	/// OnTransitionFinished, which sees the expired timer.
	/// </summary>
	public void OnTimerFinished()
	{
		FreezeWidgets();

		if (m_transitionManager.ActivePanel == this)
		{
			ShowTimesUpMessage();
		}

		m_timeBoostButton.isEnabled = false;
	}

	/// <summary>
	/// Once time is up, answers are sent straight away; otherwise a confirmation panel is chosen by
	/// whether every category has a valid answer.
	/// </summary>
	public void OnFinishedButtonClicked()
	{
		if (m_gameTimer.IsExpired())
		{
			SubmitAnswers();
			return;
		}

		// If answers are not complete, show a different panel.
		int numCategories = GetNumCategories();
		int numCategoriesAnswered = GetNumValidAnswers();
		if (numCategoriesAnswered < numCategories)
		{
			m_submitIncompleteAnswersPanel.NumCategories = numCategories;
			m_submitIncompleteAnswersPanel.NumCategoriesAnswered = numCategoriesAnswered;
			m_transitionManager.TransitionForward(m_submitIncompleteAnswersPanel, false);
			return;
		}

		m_transitionManager.TransitionForward(m_submitCompleteAnswersPanel, false);
    }

	/// <summary>
	/// For example, answers "Ant" and "" with a bonus of 5 give
	/// {"m_answers":["Ant",""],"m_timeBonus":5}; each answer is escaped, and the comma goes only
	/// between items.
	/// </summary>
	string GetActionJson(int timeBonus)
	{
		string[] answers = GetAnswers();

		string actionJson = "{\"m_answers\":[";
		for (int i = 0, count = answers.Length; i < count; ++i)
		{
			string escapedAnswer = FCUtility.EscapeJson(answers[i]);
			actionJson += "\"" + escapedAnswer + "\"";
			if ((i + 1) < count) actionJson += ",";
		}

		actionJson += "],";
		actionJson += "\"m_timeBonus\":" + timeBonus + "}";

		return actionJson;
	}

	public int GetUsedTokens()
	{
		if (m_usedTimeBoost)
		{
			return TIME_BOOST_TOKENS;
		}

		return 0;
	}

	/// <summary>
	/// Wraps a prepared JSON body with the current game id, turn id and token usage, so a resend
	/// matches this turn.
	/// </summary>
	public WKPendingAction CreatePendingAction(string actionJson)
	{
		return new WKPendingAction(m_gameData.m_gameId, m_gameData.m_turnId,
			WKActionType.Answer,
			actionJson,
			GetUsedTokens());
	}

	/// <summary>
	/// Uses the same time-bonus calculation from the remaining time as SubmitAnswers.
	/// </summary>
	public WKPendingAction CreatePendingAction()
	{
		int timeBonus = FCUtility.CalculateTimeBonus(m_gameTimer.GetTime());
		return CreatePendingAction(GetActionJson(timeBonus));
	}

	/// <summary>
	/// The action is only kept in m_pendingAction here; it reaches persistent storage only if the
	/// response handler writes it on a retryable failure.
	/// </summary>
	public void SubmitAnswers()
	{
		m_timesUpWidget.Hide();

		FCGUI.SetModalEnabled(true, false);
		FCGUI.SetSpinnerEnabled(true);

		int timeBonus = FCUtility.CalculateTimeBonus(m_gameTimer.GetTime());

		string actionJson = GetActionJson(timeBonus);

		m_pendingAction = CreatePendingAction(actionJson);

		SocialCoreManager.GetInstance().TakeTurn(m_gameData.m_gameId, m_gameData.m_turnId,
			WKActionType.Answer,
			actionJson,
			GetUsedTokens(),
			OnTakeTurnResponse);
	}

	void OnTakeTurnResponse(SocialCoreStatus status, GameUpdate gameUpdate)
	{
		// Input is unblocked before branching, so whichever panel follows is interactive.
		FCGUI.SetSpinnerEnabled(false);
		FCGUI.SetModalEnabled(false, false);

		FCUtility.Log("onTakeTurnResponse.status = " + status);

		if (SocialCoreStatus.UserNotFound == status
			|| SocialCoreStatus.GameNotFound == status)
		{
			// The take turn failed, so clear the pending action. We should never get into this situation really, but
			// this is here just as a precaution. There is no way to recover and it means that either something went
			// wrong with a user or the game has been deleted from the server.
			PersistentData.DeletePendingAction(m_gameData.m_gameId);

			m_unknownErrorPanel.BackButtonTarget = m_overviewPanel;
			m_transitionManager.TransitionForward(m_unknownErrorPanel);
		}
		else if (SocialCoreStatus.NotUsersTurn == status
			|| SocialCoreStatus.InvalidTurnId == status
			|| SocialCoreStatus.GameIsInactive == status
			|| SocialCoreStatus.UserNotInGame == status)
		{
			// The take turn failed, so clear the pending action. If the client is still out of sync, the user will
			// be forced to accept the game data updates when there is one.
			PersistentData.DeletePendingAction(m_gameData.m_gameId);

			m_transitionManager.TransitionForward(m_outOfSyncPanel);
		}
		else if (SocialCoreStatus.InvalidRequest == status
			|| SocialCoreStatus.InvalidTurnData == status)
		{
			// The take turn failed, so clear the pending action. There is no way to recover.
			PersistentData.DeletePendingAction(m_gameData.m_gameId);

			m_unknownErrorPanel.BackButtonTarget = m_overviewPanel;
			m_transitionManager.TransitionForward(m_unknownErrorPanel);
		}
		else if (SocialCoreStatus.Success == status)
		{
			// The take turn succeeded, so clear the pending action.
			PersistentData.DeletePendingAction(m_gameData.m_gameId);

			// The overview panel is flagged before the transition to it.
			m_overviewPanel.ShowInterstitial = true;
			m_transitionManager.TransitionForward(m_overviewPanel);
		}
		else
		{
			// An error occurred. We save everything for later.
			PersistentData.WritePendingAction(m_pendingAction);

			// Show an error panel.
			if (SocialCoreStatus.InvalidAuthToken == status)
			{
				m_transitionManager.TransitionForward(m_incorrectAuthTokenPanel);
			}
			else
			{
				m_unableToConnectPanel.BackButtonTarget = m_overviewPanel;
				m_transitionManager.TransitionForward(m_unableToConnectPanel);
			}
		}
	}
}
