/*
 * Shows the opponent's challenges to the player's answers for the current round and sends the
 * player's accept or reject choices as a turn. On activation, PopulatePanel reads the game data
 * for GameId and builds one ChallengeWidget per challenged category inside a vertical layout. It
 * then places the header, the submit button and the top and bottom spacer sprites around that
 * layout. OnSubmitButtonClicked checks the widget selections, and SubmitChallengeResponses
 * serializes the rejections and messages into JSON and calls TakeTurn. OnTakeTurnResponse chooses
 * the next panel by status and either deletes or stores the pending action, which
 * SendPendingAction resends after a later transition. The cached m_gameData set by PopulatePanel
 * is what the send, submit and response paths read, so GameId must be set before the panel is
 * activated.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengePanel : TransitionPanel
{
	// set from outside
	private string m_gameId;
	/// <summary>
	/// Used as the key into the game data dictionary in PopulatePanel, so it must hold a valid id
	/// before the panel is activated.
	/// </summary>
	public string GameId { get { return m_gameId; } set { m_gameId = value; } }
	/// <summary>
	/// Cached by PopulatePanel; SendPendingAction, SubmitChallengeResponses and OnTakeTurnResponse
	/// read the game id and turn id from it.
	/// </summary>
	private WKGameData m_gameData;

	// set by this instance
	private WKPendingAction m_pendingAction;

	///<summary>
	/// The list of category widgets in the scroll view
	///</summary>
	private List<ChallengeWidget> m_challengeWidgets;

	///<summary>
	/// A reference to the UIDraggablePanel containing the scroll view
	///</summary>
	private UIDraggablePanel m_draggablePanel;

	/// <summary>
	/// Panels used as transition targets by OnSubmitButtonClicked and by OnTakeTurnResponse for
	/// each class of server status.
	/// </summary>
	public OverviewPanel m_overviewPanel;
	public UnknownErrorPanel m_unknownErrorPanel;
	public OutOfSyncPanel m_outOfSyncPanel;
	public UnableToConnectPanel m_unableToConnectPanel;
	public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
	public UnansweredChallengesPanel m_unansweredChallengesPanel;
	public ChallengeResponseRequiredPanel m_challengeResponseRequiredPanel;
	public UIPanel m_uiPanel;
	public UIDragPanelContents m_dragPanelContents;
	public UIScrollBar m_scrollBar;
	public Transform m_challengeWidgetPrefab;
	public Transform m_submitButton;
	public Transform m_headerWidget;
	public UILabel m_instructionLabel;
	public VerticalLayout m_layout;
	public Transform m_emptySpritePrefab;
	/// <summary>
	/// Public so ChallengeWidget can move the bottom spacer and the submit button when a row grows;
	/// both spacers are replaced with fresh instances in OnPanelInitialized.
	/// </summary>
	public Transform m_emptySpriteTop;
	public Transform m_emptySpriteBottom;
	/// <summary>
	/// Gap between the small header and the header widget below it.
	/// </summary>
	public float m_scrollTopPadding = 20f;
	/// <summary>
	/// Gap kept between the submit button and the bottom spacer.
	/// </summary>
	public float m_scrollBottomPadding = 20f;
	/// <summary>
	/// Gap between the last challenge row and the submit button.
	/// </summary>
	public float m_submitButtonTopPadding = 20f;

	protected override void OnPanelInitialized()
	{
		// Cached here and handed to the drag contents on every activation.
		m_draggablePanel = m_uiPanel.GetComponent<UIDraggablePanel>();

		// Both spacers come from the same prefab and are parented to the clipped UIPanel;
		// PopulatePanel puts one at the screen top and the other below the submit button.
		m_emptySpriteTop = Instantiate(m_emptySpritePrefab, Vector3.zero, Quaternion.identity) as Transform;
		m_emptySpriteBottom = Instantiate(m_emptySpritePrefab, Vector3.zero, Quaternion.identity) as Transform;
		m_emptySpriteTop.parent = m_uiPanel.transform;
		m_emptySpriteBottom.parent = m_uiPanel.transform;

		m_scrollBar.GetComponent<ScrollBarPositioning>().UpdatePosition(HeaderPanel.Sizes.Small, 0f);
	}

	protected override void OnPanelActivated()
	{
		// Rebuilding on every activation throws away any selections made on a previous visit.
		PopulatePanel();
		
		// Links the drag contents to the draggable panel so that drags forwarded from the widgets
		// scroll the list.
		m_dragPanelContents.draggablePanel = m_draggablePanel;
	}

	protected override void OnPanelDeactivated()
	{
		// when the user presses the back button the UIPanel will tween into position from it's upper clip bound.
		// to prevent this we need to disable the SpringPanel
		SpringPanel springPanel = m_uiPanel.GetComponent<SpringPanel>();
		if(null != springPanel)
		{
			springPanel.enabled = false;
		}
	}

	protected override void OnTransitionStarting()
	{
		// there's a small frame-lag between setting the header's panel height and calculating the screenTop so
		// we need to set the panel's height before hand to guarantee that the headerWidget's position is correct
		m_headerPanel.SetPanelHeight(HeaderPanel.Sizes.Small);
	}

	protected override void OnTransitionFinished()
	{
		// Resends a queued challenge response, if one is stored for this turn.
		this.SendPendingAction();
	}

	/// <summary>
	/// Returns true only when a stored action exists for this game, was queued for the current turn
	/// id and is a challenge response. In that case it blocks the UI and resends the action with
	/// its stored data and token count. In every other case it returns false and leaves the UI
	/// alone.
	/// </summary>
	private bool SendPendingAction()
	{
		string gameId = m_gameData.m_gameId;

		WKPendingAction pendingAction = PersistentData.GetPendingAction(gameId);
		if(null == pendingAction)
		{
			return false;
		}

		// check if the current turn has changed since we queued this turn action
		if(m_gameData.m_turnId != pendingAction.m_turnId)
		{
			return false;
		}

		// check if the pending action corresponds to challenge submission
		if(pendingAction.m_actionType != WKActionType.ChallengeResponse)
		{
			return false;
		}

		// disable ui while sending packet
		FCGUI.SetModalEnabled(true, false);
		FCGUI.SetSpinnerEnabled(true);

		// Kept so that OnTakeTurnResponse can write it back to storage if this retry also fails.
		m_pendingAction = pendingAction;
		SocialCoreManager.GetInstance().TakeTurn(pendingAction.m_gameId,
												pendingAction.m_turnId,
												pendingAction.m_actionType,
												pendingAction.m_actionData,
												pendingAction.m_usedTokens,
												OnTakeTurnResponse);
		return true;
	}

	/// <summary>
	/// Maps the current game step to an index into m_wkGameRounds: steps 4 or 6 give 0, steps 10 or
	/// 12 give 1, and every other step gives 2.
	/// </summary>
	private int GetChallengeRoundIndex(int gameStep)
	{
		if(4 == gameStep ||
			6 == gameStep)
		{
			return 0;
		}
		else if(10 == gameStep ||
			12 == gameStep)
		{
			return 1;
		}
		else
		{
			return 2;
		}
	}

	///<summary>
	/// Sets up the color bar and populates it with CategoryWidget instances
	///</summary>
	public void PopulatePanel()
	{
		// this should be fine since we won't be changing gameIds
		m_gameData = (WKGameData)SocialCoreManager.GetInstance().GetGameData()[m_gameId];

		// The same round index is also passed to CalculateScore for each answer.
		int roundIndex = GetChallengeRoundIndex(m_gameData.m_wkCurrentGameStep);
		WKGameRound gameRound = m_gameData.m_wkGameRounds[roundIndex];

		//set up the scroll view contents
		if(null == m_challengeWidgets)
		{
			// Created once and reused; it is cleared on every rebuild.
			m_challengeWidgets = new List<ChallengeWidget>();
		}

		// Resets the panel's scroll position before its contents are replaced.
		ResetScrollPosition(m_uiPanel);

		Transform layoutTransform = m_layout.transform;

		// remove old contents and position new contents
		foreach(Transform childTransform in layoutTransform)
		{
			// Unity defers Destroy to the end of the frame, so ClearItems and Clear below are what
			// stop the layout and the list from seeing the old widgets.
			Destroy(childTransform.gameObject);
		}

		m_layout.ClearItems();
		m_challengeWidgets.Clear();

		// The top spacer sits at the screen top at unit scale.
		m_emptySpriteTop.localPosition = new Vector3(0f, FCGUI.ScreenTop, 0f);
		m_emptySpriteTop.localScale = new Vector3(1f, 1f, 1f);

		// Counts challenged categories only, so rows are numbered consecutively while i stays the
		// category index. For example, challenges on categories 0 and 2 out of 3 give rows
		// numbered 1 and 2.
		int challengeNum = 0;

		// update the scroll contents and position
		for(int i = 0; i < gameRound.m_categories.Length; i++)
		{
			// The category's position in m_theirChallenges, or -1 when the opponent did not
			// challenge it.
			int challengeIndex = this.GetChallengeIndex(i, gameRound.m_theirChallenges);
			if(-1 == challengeIndex)
			{
				continue;
			}

			challengeNum++;

			Transform widgetTransform = Instantiate(m_challengeWidgetPrefab, Vector3.zero, Quaternion.identity) as Transform;
			widgetTransform.parent = layoutTransform;
			widgetTransform.localPosition = Vector3.zero;
			widgetTransform.localScale = new Vector3(1f, 1f, 1f);

			// pass along any values to the widget
			ChallengeWidget widget = widgetTransform.GetComponent<ChallengeWidget>();

			// An answer that fails validation is shown and scored as an empty string.
			string yourAnswer = (FCUtility.IsAnswerValid(gameRound.m_yourAnswers[i], gameRound.m_requiredLetters) ? gameRound.m_yourAnswers[i] : string.Empty);
			// The message is looked up by position in the challenge list, not by category index;
			// it is null when missing or blank.
			string theirChallenge = (challengeIndex == -1 ? null : GetChallengeMessage(challengeIndex, gameRound.m_theirChallengeMessages));
			int yourScore = FCUtility.CalculateScore(roundIndex, yourAnswer, gameRound.m_requiredLetters, gameRound.m_bonusLetters);

			// The category index i is what the widget later reports as its rejection index; the
			// drag contents object receives the widget's forwarded events.
			widget.Initialize(this, challengeNum, i, gameRound.m_categories[i], yourAnswer, theirChallenge, m_dragPanelContents.gameObject, yourScore);

			// The order in which items are added to the layout is their display order, and
			// ChallengeWidget relies on it to find the rows below itself.
			m_layout.AddItem(widget.GetComponent<LayoutItem>());

			m_challengeWidgets.Add(widget);
		}

		// One challenge reads "one"; any other count is written in digits, for example 3 gives
		// "3".
		string challengeStr = (challengeNum == 1 ? "one" : string.Empty + challengeNum);
		m_instructionLabel.text = "Your opponent has challenged " + challengeStr + " of your answers!\n\nIf you're sure your answer is correct, choose \"i'm right\" and explain why.\n\nOtherwise, choose \"they're right.\"";

		// The header widget sits below the small header height plus the top padding.
		float headerSpriteYPos = FCGUI.ScreenTop - HeaderPanel.Sizes.Small - m_scrollTopPadding;

		m_headerWidget.transform.localPosition = new Vector3(0f, headerSpriteYPos, 0f);
		Bounds headerSpriteBounds = NGUIMath.CalculateRelativeWidgetBounds(m_headerWidget);

		// The layout starts below the header widget's bounds and the header's own bottom padding.
		m_layout.transform.localPosition = new Vector3(0f, headerSpriteYPos - headerSpriteBounds.size.y - m_headerWidget.GetComponent<LayoutItem>().m_paddingBottom, 0f);
		// Must run before the item positions are read below.
		m_layout.UpdateLayout();

		// Finds the bottom of the last row from the layout's y, plus the row's local y, minus its
		// layout height. For example, a layout at -200 with a last row at -300 and height 150
		// gives -650; with no rows, the layout's own y is used.
		float emptySpriteYPos = m_layout.transform.localPosition.y;
		LayoutItem lastLayoutItem = (m_layout.m_layoutObjects.Count == 0 ? null : m_layout.m_layoutObjects[m_layout.m_layoutObjects.Count - 1]);
		if(null != lastLayoutItem)
		{
			emptySpriteYPos += (lastLayoutItem.transform.localPosition.y - lastLayoutItem.m_layoutHeight);
		}

		// MakePixelPerfect runs before the bounds are measured so that the measured size is the
		// final one.
		m_submitButton.localPosition = new Vector3(0f, emptySpriteYPos - m_submitButtonTopPadding, 0f);
		m_submitButton.GetComponent<PixelPerfectWrapper>().MakePixelPerfect();
		Bounds submitButtonBounds = NGUIMath.CalculateRelativeWidgetBounds(m_submitButton);

		// The bottom spacer goes below the submit button plus the bottom padding.
		m_emptySpriteBottom.localPosition = new Vector3(0f, emptySpriteYPos - m_submitButtonTopPadding - submitButtonBounds.size.y - m_scrollBottomPadding, 0f);
		m_emptySpriteBottom.localScale = new Vector3(1f, 1f, 1f);
	}

	/// <summary>
	/// Works in two passes: it first counts the rejected widgets, then fills an array of exactly
	/// that size with their category numbers as strings, in widget order. It returns null rather
	/// than an empty array when nothing was rejected.
	/// </summary>
	public string[] GetChallengeRejections()
	{
		int numChallengesRejected = 0;
		for(int i = 0, count = m_challengeWidgets.Count; i < count; i++)
		{
			if(m_challengeWidgets[i].m_selectedButton == ChallengeWidget.ButtonSelection.Reject)
			{
				numChallengesRejected++;
			}
		}

		if(0 == numChallengesRejected)
		{
			return null;
		}

		string[] challengeRejections = new string[numChallengesRejected];
		for(int i = 0, count = m_challengeWidgets.Count, index = 0; i < count; i++)
		{
			if(m_challengeWidgets[i].m_selectedButton == ChallengeWidget.ButtonSelection.Reject)
			{
				challengeRejections[index++] = string.Empty + m_challengeWidgets[i].m_categoryNumber;
			}
		}
		
		return challengeRejections;
	}

	/// <summary>
	/// Uses the same order as GetChallengeRejections, so element k of both arrays refers to the
	/// same widget.
	/// </summary>
	public string[] GetChallengeResponseMessages()
	{
		int numChallengesRejected = 0;
		for(int i = 0, count = m_challengeWidgets.Count; i < count; i++)
		{
			if(m_challengeWidgets[i].m_selectedButton == ChallengeWidget.ButtonSelection.Reject)
			{
				numChallengesRejected++;
			}
		}

		if(0 == numChallengesRejected)
		{
			return null;
		}

		string[] responseMessages = new string[numChallengesRejected];
		for(int i = 0, count = m_challengeWidgets.Count, index = 0; i < count; i++)
		{
			if(m_challengeWidgets[i].m_selectedButton == ChallengeWidget.ButtonSelection.Reject)
			{
				responseMessages[index++] = m_challengeWidgets[i].GetChallengeResponseMessage();
			}
		}
		
		return responseMessages;
	}

	/// <summary>
	/// Returns the position of the first match, or -1 for a null or empty array or when there is no
	/// match.
	/// </summary>
	private int GetChallengeIndex(int answerIndex, int[] challenges)
	{
		if(null == challenges || challenges.Length == 0)
		{
			return -1;
		}

		for(int i = 0, count = challenges.Length; i < count; i++)
		{
			if(challenges[i] == answerIndex)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Returns the trimmed message, or null for a null or empty array, a null entry or a
	/// whitespace-only entry. A non-empty array with no element at challengeIndex throws
	/// IndexOutOfRangeException.
	/// </summary>
	private string GetChallengeMessage(int challengeIndex, string[] challengeMessages)
	{
		if(null == challengeMessages || challengeMessages.Length == 0)
		{
			return null;
		}

		string message = challengeMessages[challengeIndex];

		if(null == message)
		{
			return null;
		}

		message = message.Trim();

		if(message.Equals(string.Empty))
		{
			return null;
		}
		
		return message;
	}

	public void OnSubmitButtonClicked()
	{
		// this method will guarantee a response is selected for each challenge and that at least 1 rejection has an
		// associated message otherwise one panel will appear asking if they want to accept the challenges
		// and the other will instruct that reasoning must be provided

		for(int i = 0, count = m_challengeWidgets.Count; i < count; i++)
		{
			// The first widget with no selection stops the submission.
			if(ChallengeWidget.ButtonSelection.None == m_challengeWidgets[i].m_selectedButton)
			{
				m_transitionManager.TransitionForward(m_unansweredChallengesPanel, false);
				return;
			}
		}

		for(int i = 0, count = m_challengeWidgets.Count; i < count; i++)
		{
			// A rejection whose trimmed response is empty blocks the submission. With no widgets
			// at all, both loops pass and the responses are submitted.
			if(m_challengeWidgets[i].m_selectedButton == ChallengeWidget.ButtonSelection.Reject &&
				m_challengeWidgets[i].GetChallengeResponseMessage().Equals(string.Empty))
			{
				m_transitionManager.TransitionForward(m_challengeResponseRequiredPanel, false);
				return;
			}
		}

		SubmitChallengeResponses();
	}

	/// <summary>
	/// Builds the action JSON by hand. For example, rejections on categories 0 and 2 with messages
	/// a and b give {"m_rejectedIndices":[0,2],"m_messages":["a","b"]}, and accepting everything
	/// gives {"m_rejectedIndices":null,"m_messages":null}.
	/// </summary>
	public void SubmitChallengeResponses()
	{
		// disable ui while sending packet
		FCGUI.SetModalEnabled(true, false);
		FCGUI.SetSpinnerEnabled(true);

		FCUtility.Log("Serializing SubmitChallengeResponses data...");

		string[] challengeRejections = GetChallengeRejections();
		string[] responseMessages = GetChallengeResponseMessages();

		// generate the action json
		string actionJson = "{\"m_rejectedIndices\":";

		if(null == challengeRejections)
		{
			actionJson += "null";
		}
		else
		{
			actionJson += "[";
			for(int i = 0, count = challengeRejections.Length; i < count; i++)
			{
				// The rejection entries are written without quotes, so integer category numbers
				// appear as JSON numbers.
				string escapedRejection = challengeRejections[i].Replace("\\", "\\\\").Replace("\"", "\\\"");
				actionJson += escapedRejection;
				if(i + 1 < count)
				{
					actionJson += ",";
				}
			}
			actionJson += "]";
		}

		actionJson += ",\"m_messages\":";
		if(null == responseMessages)
		{
			actionJson += "null";
		}
		else
		{
			actionJson += "[";
			for(int i = 0, count = responseMessages.Length; i < count; i++)
			{
				// Messages are escaped and quoted because they hold free text typed by the player.
				string escapedMessage = FCUtility.EscapeJson(responseMessages[i]);
				actionJson += "\"" + escapedMessage + "\"";
	
				if(i + 1 < count)
				{
					actionJson += ",";
				}
			}
			actionJson += "]";
		}

		actionJson += "}";

		FCUtility.Log("actionJson = " + actionJson);
		FCUtility.Log("Finished serializing SubmitChallenges data");

		// store in advance in case we have to queue this action
		int actionType = WKActionType.ChallengeResponse;
		// Built before the send so that OnTakeTurnResponse can persist it on a retryable failure;
		// no tokens are used.
		m_pendingAction = new WKPendingAction(m_gameData.m_gameId, m_gameData.m_turnId, actionType, actionJson, 0);

		// send the packet
		SocialCoreManager.GetInstance().TakeTurn(m_gameData.m_gameId,
												m_gameData.m_turnId,
												actionType,  
												actionJson,
												0,
												OnTakeTurnResponse);
	}

	/// <summary>
	/// Re-enables the UI first. The user, game, turn and request errors delete the stored action
	/// because resending the same data cannot succeed, and success also deletes it. Any other
	/// status stores m_pendingAction so that SendPendingAction can retry on a later transition.
	/// </summary>
	private void OnTakeTurnResponse(SocialCoreStatus status, GameUpdate gameUpdate)
	{
		FCGUI.SetSpinnerEnabled(false);
		FCGUI.SetModalEnabled(false, false);

		FCUtility.Log("onTakeTurnResponse.status = " + status);

		if(SocialCoreStatus.UserNotFound == status ||
			SocialCoreStatus.GameNotFound == status)
		{
			PersistentData.DeletePendingAction(m_gameData.m_gameId);
			m_unknownErrorPanel.BackButtonTarget = m_overviewPanel;
			m_transitionManager.TransitionForward(m_unknownErrorPanel);
		}
		else if(SocialCoreStatus.NotUsersTurn == status ||
				SocialCoreStatus.InvalidTurnId == status ||
				SocialCoreStatus.GameIsInactive == status ||
				SocialCoreStatus.UserNotInGame == status)
		{
			PersistentData.DeletePendingAction(m_gameData.m_gameId);
			m_transitionManager.TransitionForward(m_outOfSyncPanel);
		}
		else if(SocialCoreStatus.InvalidRequest == status ||
				SocialCoreStatus.InvalidTurnData == status)
		{
			PersistentData.DeletePendingAction(m_gameData.m_gameId);
			m_unknownErrorPanel.BackButtonTarget = m_overviewPanel;
			m_transitionManager.TransitionForward(m_unknownErrorPanel);
		}
		else if(SocialCoreStatus.Success == status)
		{
			//success
			PersistentData.DeletePendingAction(m_gameData.m_gameId);
			// Has the overview show its interstitial on arrival after a successful submission.
			m_overviewPanel.ShowInterstitial = true;
			m_transitionManager.TransitionForward(m_overviewPanel);
		}
		else
		{
			//record the event...
			PersistentData.WritePendingAction(m_pendingAction);

			if(SocialCoreStatus.InvalidAuthToken == status)
			{
				//unrecoverable
				m_transitionManager.TransitionForward(m_incorrectAuthTokenPanel);
			}
			else
			{
				//recoverable
				m_unableToConnectPanel.BackButtonTarget = m_overviewPanel;
				m_transitionManager.TransitionForward(m_unableToConnectPanel);
			}
		}
	}
}
