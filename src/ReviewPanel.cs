using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ReviewPanel : TransitionPanel
{
	#region Fields

	private string m_gameId;

	// difference between gameData and gameRound is that gameData has all the data for an entire game while gameRound only has
	// the data for the current round. if the current round is 4, the server would deliver gameData with all fields having
	// 5 slots but gameRound would only contain data in the first 4 slots. however, when the user is forced to retry the
	// last round, we need the data from that round to show their previous answers prepopulated. meanwhile, we obviously
	// don't want to display the last round in the overview panel - it should still say ROUND 4 at the bottom.
	private int m_roundIndex;
	private WKGameData m_gameData;

	// the pending action that will be sent at some point
	private WKPendingAction m_pendingAction;

	// stored versions of the game data for the current round
	private string m_requiredLetters;
	private string m_bonusLetters;

	// only allow users to spam the share button once every few seconds - otherwise weird things happen
	private bool m_screenshotInProgress;

	// corresponds to the 3 score widgets in all states other than when there are challenged answers
	private List<ScoreWidget> m_scoreWidgets;

	// caches the UIDraggablePanel so it can be handed to the drag panel contents
	private UIDraggablePanel m_draggablePanel;

	#endregion

	#region Public Properties

	public OverviewPanel m_overviewPanel;
	public UnknownErrorPanel m_unknownErrorPanel;
	public OutOfSyncPanel m_outOfSyncPanel;
	public UnableToConnectPanel m_unableToConnectPanel;
	public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
	public ShareImagePanel m_shareImagePanel;
	public UIPanel m_uiPanel;
	public UIDragPanelContents m_dragPanelContents;
	public UIScrollBar m_scrollBar;
	public ScreenshotCreator m_screenshotCreator;
	public Transform m_scoreWidgetPrefab;
	public Transform m_submitButton;
	public LetterTileWidget m_requiredTiles;
	public LetterTileWidget m_bonusTiles;
	public Transform m_headerWidget;
	public Transform m_sharingWidget;
	public UILabel m_roundLabel;
	public VerticalLayout m_layout;
	public Transform m_emptySpritePrefab;
	public Transform m_emptySpriteTop;
	public Transform m_emptySpriteBottom;

	// vertical spacing between the bottom of the header content and the top of the layout
	public float m_scrollTopPadding = 20.0f;
	// vertical spacing between the bottom of the submit button and the bottom of the scrollable area
	public float m_scrollBottomPadding = 20.0f;
	// vertical spacing between the top of the submit button and the bottom of the layout
	public float m_submitButtonTopPadding = 20.0f;

	#endregion

	#region Getters/setters

	public string GameId
	{
		get { return m_gameId; }
		set { m_gameId = value; }
	}

	// returns the size of the header - includes gap between header content and top of the screen
	private float GetHeaderSize()
	{
		return m_roundIndex == 0 ? HeaderPanel.Sizes.Medium : HeaderPanel.Sizes.MediumWithMultipliers;
	}

	#endregion

	#region Unity Panel methods

	protected override void OnPanelInitialized()
	{
		m_draggablePanel = m_uiPanel.GetComponent<UIDraggablePanel>();
		m_emptySpriteTop = Instantiate(m_emptySpritePrefab, Vector3.zero, Quaternion.identity) as Transform;
		m_emptySpriteBottom = Instantiate(m_emptySpritePrefab, Vector3.zero, Quaternion.identity) as Transform;

		m_emptySpriteTop.parent = m_uiPanel.transform;
		m_emptySpriteBottom.parent = m_uiPanel.transform;
	}

	protected override void OnPanelActivated()
	{
		m_gameData = SocialCoreManager.GetInstance().GetGameData()[m_gameId] as WKGameData;
		m_roundIndex = m_gameData.CurrentRoundIndex;

		m_scrollBar.GetComponent<ScrollBarPositioning>().UpdatePosition(GetHeaderSize(), 0.0f);

		PopulatePanel();
		m_dragPanelContents.draggablePanel = m_draggablePanel;
		m_screenshotInProgress = false;
	}

	protected override void OnPanelDeactivated()
	{
		SpringPanel sp = m_uiPanel.GetComponent<SpringPanel>();

		if (sp != null)
		{
			sp.enabled = false;
		}
	}

	protected override void OnTransitionStarting()
	{
		// the header background doesn't get moved by SpringPanel because it's in the header panel, so it must manipulated here
		m_headerPanel.SetPanelHeight(GetHeaderSize());
	}

	protected override void OnTransitionFinished()
	{
		SendPendingAction();
	}

	/// <returns>True if there's a pending action that will be sent; false otherwise.</returns>
	private bool SendPendingAction()
	{
		string gameId = m_gameData.m_gameId;
		WKPendingAction pendingAction = PersistentData.GetPendingAction(gameId);

		// if there's no pending action, don't do anything
		if (pendingAction == null)
		{
			return false;
		}

		// check to make sure the pending action refers to the current game, or else don't do anything with it
		if (m_gameData.m_turnId != pendingAction.m_turnId)
		{
			return false;
		}

		// only submit challenges and continue game actions are resent from this panel
		if (pendingAction.m_actionType != WKActionType.ReviewWithChallenges &&
			pendingAction.m_actionType != WKActionType.Review)
		{
			return false;
		}

		// I'm not sure we even need to enable the spinner, because people can't accidentally back out of this screen
		FCGUI.SetModalEnabled(true);
		FCGUI.SetSpinnerEnabled(true);

		m_pendingAction = pendingAction;
		SocialCoreManager.GetInstance().TakeTurn(pendingAction.m_gameId, pendingAction.m_turnId,
		                                         pendingAction.m_actionType, pendingAction.m_actionData,
		                                         pendingAction.m_usedTokens, OnTakeTurnResponse);

		return true;
	}

	#endregion

	#region Public Methods

	/// <summary>Populates the review panel using the data passed in through m_gameData.</summary>
	public void PopulatePanel()
	{
		// get the present game round
		WKGameRound gameRound = m_gameData.CurrentGameRound;

		// initialize the required and bonus tiles, as well as cache the letters
		m_requiredTiles.Initialize(gameRound.m_requiredLetters, m_roundIndex == 2, false);
		m_bonusTiles.Initialize(gameRound.m_bonusLetters, m_roundIndex == 1, m_roundIndex == 2);
		m_requiredLetters = gameRound.m_requiredLetters;
		m_bonusLetters = gameRound.m_bonusLetters;

		// if the widget list is null, reinitialize it
		if (m_scoreWidgets == null)
		{
			m_scoreWidgets = new List<ScoreWidget>();
		}

		ResetScrollPosition(m_uiPanel);

		Transform parent = m_layout.transform;

		// destroy all of the existing score widgets
		foreach (Transform child in parent)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}

		m_layout.ClearItems();
		m_scoreWidgets.Clear();

		// Update top header
		m_roundLabel.text = "Round " + (m_roundIndex + 1);

		m_emptySpriteTop.localPosition = new Vector3(0.0f, FCGUI.ScreenTop, 0.0f);
		m_emptySpriteTop.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		FCUtility.Log("ScreenTop = " + FCGUI.ScreenTop);

		for (int childIndex = 0, numChildren = gameRound.m_categories.Length; childIndex < numChildren; childIndex++)
		{
			Transform scoreWidgetTransform = Instantiate(m_scoreWidgetPrefab, Vector3.zero, Quaternion.identity) as Transform;
			scoreWidgetTransform.parent = parent;
			scoreWidgetTransform.localPosition = Vector3.zero;
			scoreWidgetTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

			ScoreWidget widget = scoreWidgetTransform.GetComponent<ScoreWidget>();

			string oldYourAnswer = (FCUtility.IsAnswerValid(gameRound.m_yourAnswers[childIndex], gameRound.m_requiredLetters) ?
				gameRound.m_yourAnswers[childIndex] : string.Empty);
			string oldTheirAnswer = (FCUtility.IsAnswerValid(gameRound.m_theirAnswers[childIndex], gameRound.m_requiredLetters) ?
				gameRound.m_theirAnswers[childIndex] : string.Empty);

			widget.Initialize(this, childIndex + 1,
				gameRound.m_categories[childIndex], oldYourAnswer, oldTheirAnswer, null, null,
				m_dragPanelContents.gameObject, true, 0, 0);

			m_layout.AddItem(widget.GetComponent<LayoutItem>());

			m_scoreWidgets.Add(widget);
		}

		float headerRoundedTop = FCGUI.ScreenTop - GetHeaderSize() - m_scrollTopPadding;
		m_headerWidget.transform.localPosition = new Vector3(0, headerRoundedTop, 0f);

		Bounds headerBounds = NGUIMath.CalculateRelativeWidgetBounds(m_headerWidget.transform);

		if (FCSharingManager.IsSharingAvailable())
		{
			float sharingWidgetCenter = headerRoundedTop - headerBounds.size.y - m_headerWidget.GetComponent<LayoutItem>().m_paddingBottom;
			m_sharingWidget.localPosition = new Vector3(0.0f, sharingWidgetCenter, 0.0f);

			Bounds sharingBounds = NGUIMath.CalculateRelativeWidgetBounds(m_sharingWidget);
			m_layout.transform.localPosition = new Vector3(0, sharingWidgetCenter - sharingBounds.size.y -
				m_sharingWidget.GetComponent<LayoutItem>().m_paddingBottom, 0.0f);
		}
		else // remove the sharing widget and the padding below it
		{
			m_sharingWidget.gameObject.SetActiveRecursively(false);
			m_layout.transform.localPosition = new Vector3(0, headerRoundedTop - headerBounds.size.y -
				m_headerWidget.GetComponent<LayoutItem>().m_paddingBottom, 0.0f);
		}

		m_layout.UpdateLayout();

		float submitTop = m_layout.transform.localPosition.y;
		LayoutItem lastLayoutItem = (m_layout.m_layoutObjects.Count == 0 ? null : m_layout.m_layoutObjects[m_layout.m_layoutObjects.Count - 1]);

		if (null != lastLayoutItem)
		{
			submitTop = submitTop + lastLayoutItem.transform.localPosition.y - lastLayoutItem.m_layoutHeight;
		}

		m_submitButton.localPosition = new Vector3(0.0f, submitTop - m_submitButtonTopPadding, 0.0f);
		m_submitButton.GetComponent<PixelPerfectWrapper>().MakePixelPerfect();

		Bounds submitBounds = NGUIMath.CalculateRelativeWidgetBounds(m_submitButton);
		m_emptySpriteBottom.localPosition = new Vector3(0.0f, submitTop - m_submitButtonTopPadding - submitBounds.size.y - m_scrollBottomPadding, 0.0f);
		m_emptySpriteBottom.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	/// <returns>The indices of all the ScoreWidgets that are challenged, or null if no answers were challenged.</returns>
	public string[] GetChallenges()
	{
		int numChallenges = 0;
		for (int i = 0, n = m_scoreWidgets.Count; i < n; ++i)
		{
			if (m_scoreWidgets[i].m_isChallenged)
			{
				numChallenges += 1;
			}
		}

		if (numChallenges == 0)
		{
			return null;
		}

		string[] result = new string[numChallenges];

		int challengeArrIndex = 0;
		for (int i = 0, n = m_scoreWidgets.Count; i < n; ++i)
		{
			if (m_scoreWidgets[i].m_isChallenged)
			{
				result[challengeArrIndex] = string.Empty + i;
				challengeArrIndex += 1;
			}
		}

		return result;
	}

	/// <returns>The challenge messages for corresponding ScoreWidgets that are challenged, or null if no answers were challenged.</returns>
	public string[] GetChallengeMessages()
	{
		int numChallenges = 0;
		for (int i = 0, n = m_scoreWidgets.Count; i < n; ++i)
		{
			if (m_scoreWidgets[i].m_isChallenged)
			{
				numChallenges += 1;
			}
		}

		if (numChallenges == 0)
		{
			return null;
		}

		string[] result = new string[numChallenges];

		int challengeArrIndex = 0;
		for (int i = 0, n = m_scoreWidgets.Count; i < n; ++i)
		{
			if (m_scoreWidgets[i].m_isChallenged)
			{
				result[challengeArrIndex] = m_scoreWidgets[i].GetChallengeMessage();
				challengeArrIndex += 1;
			}
		}

		return result;
	}

	public void OnSubmitButtonClicked()
	{
		SubmitChallenges(true);
	}

	public void SubmitChallenges(bool confirmed)
	{
		if (!confirmed)
		{
			return;
		}

		FCGUI.SetModalEnabled(true);
		FCGUI.SetSpinnerEnabled(true);

		FCUtility.Log("Serializing SubmitChallenges data...");

		string[] challenges = GetChallenges();
		string[] challengeMessages = GetChallengeMessages();

		// unfortunately i have to manually serialize these json objects - else the tests with the server will fail
		string actionJson = "{\"m_challengeIndices\":";

		if (challenges == null)
		{
			actionJson += "null";
		}
		else
		{
			actionJson += "[";
			for (int i = 0, n = challenges.Length; i < n; ++i)
			{
				string escapedStringStep1 = challenges[i].Replace("\\","\\\\");
				string escapedStringStep2 = escapedStringStep1.Replace("\"", "\\\"");

				actionJson += escapedStringStep2;

				if (i + 1 < n)
				{
					actionJson += ",";
				}
			}
			actionJson += "]";
		}

		actionJson += ",\"m_challengeMessages\":";

		if (challengeMessages == null)
		{
			actionJson += "null";
		}
		else
		{
			actionJson += "[";
			for (int i = 0, n = challengeMessages.Length; i < n; ++i)
			{
				string escapedString = FCUtility.EscapeJson(challengeMessages[i]);

				actionJson += "\"" + escapedString + "\"";

				if (i + 1 < n)
				{
					actionJson += ",";
				}
			}
			actionJson += "]";
		}

        actionJson += "}";
        FCUtility.Log("actionJson = " + actionJson);

		FCUtility.Log("Finished serializing SubmitChallenges data");

		int actionType = (null == challenges ?
		                  WKActionType.Review : WKActionType.ReviewWithChallenges);

		m_pendingAction = new WKPendingAction(m_gameData.m_gameId, m_gameData.m_turnId, actionType, actionJson, 0);
		SocialCoreManager.GetInstance().TakeTurn(m_gameData.m_gameId, m_gameData.m_turnId,
		                                         actionType, actionJson, 0, OnTakeTurnResponse);
	}

	private void OnTakeTurnResponse(SocialCoreStatus status, GameUpdate gameUpdate)
	{
		FCGUI.SetSpinnerEnabled(false);
		FCGUI.SetModalEnabled(false);

		FCUtility.Log("onTakeTurnResponse.status = " + status);

		if (status == SocialCoreStatus.UserNotFound ||
			status == SocialCoreStatus.GameNotFound)
		{
			PersistentData.DeletePendingAction(m_gameData.m_gameId);

			m_unknownErrorPanel.BackButtonTarget = m_overviewPanel;
			m_transitionManager.TransitionForward(m_unknownErrorPanel);
		}
		else if (status == SocialCoreStatus.NotUsersTurn ||
			status == SocialCoreStatus.InvalidTurnId ||
			status == SocialCoreStatus.GameIsInactive ||
			status == SocialCoreStatus.UserNotInGame)
		{
			PersistentData.DeletePendingAction(m_gameData.m_gameId);
			m_transitionManager.TransitionForward(m_outOfSyncPanel);
		}
		else if (status == SocialCoreStatus.InvalidRequest ||
			status == SocialCoreStatus.InvalidTurnData)
		{
			PersistentData.DeletePendingAction(m_gameData.m_gameId);
			m_unknownErrorPanel.BackButtonTarget = m_overviewPanel;
			m_transitionManager.TransitionForward(m_unknownErrorPanel);
		}
		else if (status == SocialCoreStatus.Success)
		{
			PersistentData.DeletePendingAction(m_gameData.m_gameId);
			// have to set it before transition forward because setting it in the panel doesn't work for some reason
			m_overviewPanel.ShowInterstitial = true;
			m_transitionManager.TransitionForward(m_overviewPanel);
		}
		else
		{
			// we only store these actions because it isn't possible for them to become obsolete - they're always the last
			// move in a game, and therefore will not mess up any other turns on the server, so we can persist them
			PersistentData.WritePendingAction(m_pendingAction);

			if (status == SocialCoreStatus.InvalidAuthToken)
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

	#endregion

	#region MonoBehaviour Methods

	public void OnCategoryNameClicked(ScoreWidget widget)
	{
#if UNITY_WEBPLAYER
		FCWebPlayerUtil.BeginBlackScreenFade(0.25f, 0.75f);
#else
		// do a actual screenshot on mobile.
		ShareAnswer(widget);
#endif
	}

	private void ShareAnswer(ScoreWidget widget)
	{
		if (m_screenshotInProgress)
		{
			return;
		}

		m_screenshotInProgress = true;

		string entryName = FCSharingManager.GenerateEntryName();
		string outputName = entryName + ".jpg";

		string tempDirectory = FCSharingManager.GetImagesDirectory();
		string screenshotPath = Path.Combine(tempDirectory, outputName);

		Directory.CreateDirectory(tempDirectory);
		FCSharingManager.CleanUpTempFiles(tempDirectory);

		FCGUI.SetModalEnabled(true);
		FCGUI.SetSpinnerEnabled(true);

		// get the game round categories/answers from somewhere
		m_screenshotCreator.TakeScreenshot(m_roundIndex, m_requiredLetters, m_bonusLetters, widget, 0.2f, 0.5f,
			ScreenshotCreator.ImageFormat.JPEG,
			screenshotPath, OnScreenshotFinished);
	}

	private void OnScreenshotFinished(byte[] pngBytes, string screenshotPath)
	{
		FCGUI.SetModalEnabled(false);
		FCGUI.SetSpinnerEnabled(false);

		m_screenshotInProgress = false;

		if (screenshotPath == null)
		{
			FCUtility.ShowAlert("Unable to share", "Image sharing failed because Categorical couldn't save a screenshot to temporary storage.", "Ok");
		}
		else
		{
			FCSharingManager.ShareByIntent(BuildSettings.PackageName + ".images", screenshotPath, "image/jpeg");
		}
	}

	#endregion

}
