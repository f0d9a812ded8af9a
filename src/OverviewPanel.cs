using UnityEngine;

/// <summary>
/// The screen of one game: both players, the current round's letters, the three rounds' scores, the
/// totals, the game status and one play button that leads to the screen the game's step asks for.
/// GameId must be set before the panel activates. It is the only way into the Answer, Review,
/// Challenge, Score, Chat, Resign and Rematch panels, and it always goes back to the game list.
/// </summary>
public class OverviewPanel : TransitionPanel
{
	#region Fields

	private string m_gameId;

	// set by AnswerPanel, ReviewPanel and ChallengePanel after a successful turn; read and cleared on arrival
	private bool m_showInterstitial;

	#endregion

	#region Public Properties

	public GameListPanel m_gameListPanel;
	public AnswerPanel m_answerPanel;
	public ReviewPanel m_reviewPanel;
	public ChallengePanel m_challengePanel;
	public ScorePanel m_scorePanel;
	public ChatPanel m_chatPanel;
	public ResignPanel m_resignPanel;
	public RematchPanel m_rematchPanel;
	public UnableToConnectPanel m_unableToConnectPanel;
	public IncorrectAuthTokenPanel m_incorrectAuthTokenPanel;
	public UnknownErrorPanel m_unknownErrorPanel;

	public UILabel m_yourNameLabel;
	public UILabel m_theirNameLabel;
	public UILabel m_statusLabel;
	public LetterTileWidget m_requiredTiles;
	public LetterTileWidget m_bonusTiles;

	// 0th element is round 1
	public RoundButton[] m_roundButtons;
	public TotalButton m_totalButton;
	public ChatButton m_chatButton;

	public UIButton m_playButton;
	public UILabel m_playButtonLabel;
	public UIButton m_resignButton;
	public UIButton m_rematchButton;
	public UIButton m_declineButton;

	#endregion

	#region Getters/setters

	public string GameId
	{
		get { return m_gameId; }
		set { m_gameId = value; }
	}

	public bool ShowInterstitial
	{
		get { return m_showInterstitial; }
		set { m_showInterstitial = value; }
	}

	/// <summary>Null when the game is unknown or the local player is not in it yet.</summary>
	private WKGameData GetGameData()
	{
		if (null == m_gameId || !SocialCoreManager.GetInstance().GetGameData().ContainsKey(m_gameId))
		{
			return null;
		}

		WKGameData gameData = SocialCoreManager.GetInstance().GetGameData()[m_gameId] as WKGameData;
		if (null == gameData || null == gameData.m_playerId ||
			!gameData.m_players.ContainsKey(gameData.m_playerId) || !gameData.m_players.ContainsKey("0"))
		{
			return null;
		}

		return gameData;
	}

	/// <summary>The round whose letters are shown: the current one, or the last one dealt (-1 if none).</summary>
	private int GetDisplayedRoundIndex(WKGameData gameData)
	{
		return Mathf.Min(gameData.CurrentRoundIndex, gameData.m_wkGameRounds.Count - 1);
	}

	// same sizes as ReviewPanel and ScorePanel: the multiplier badges of rounds 2 and 3 need a taller header
	private float GetHeaderSize()
	{
		WKGameData gameData = GetGameData();
		return (null == gameData || GetDisplayedRoundIndex(gameData) <= 0) ?
			HeaderPanel.Sizes.Medium : HeaderPanel.Sizes.MediumWithMultipliers;
	}

	#endregion

	#region Unity Panel methods

	protected override void OnPanelInitialized()
	{
		// the buttons only need to know their panel and their position
		if (null != m_roundButtons)
		{
			for (int i = 0, count = m_roundButtons.Length; i < count; ++i)
			{
				m_roundButtons[i].m_overviewPanel = this;
				m_roundButtons[i].m_roundIndex = i;
			}
		}
	}

	protected override void OnPanelActivated()
	{
		// whichever panel led here (game list, new game, rematch, a finished turn), back leads to the game list
		if (null != m_gameListPanel)
		{
			BackButtonTarget = m_gameListPanel;
		}

		PopulatePanel();

		// updates are only drawn while this panel shows; OnPanelDeactivated unregisters
		SocialCoreManager.GetInstance().RegisterGameDataUpdateFinishedCallback(OnGameDataUpdateFinished);
	}

	protected override void OnPanelDeactivated()
	{
		SocialCoreManager socialCore = SocialCoreManager.GetInstance();
		if (null != socialCore)
		{
			socialCore.UnregisterGameDataUpdateFinishedCallback(OnGameDataUpdateFinished);
		}
	}

	protected override void OnTransitionStarting()
	{
		m_headerPanel.SetPanelHeight(GetHeaderSize());
	}

	protected override void OnTransitionFinished()
	{
		if (m_showInterstitial)
		{
			m_showInterstitial = false;
			AdManager.ShowInterstitialAd();
		}

		// AdManager requests only when ads are on and no ad is already loaded
		AdManager.RequestInterstitialAd();
	}

	private void OnGameDataUpdateFinished(SocialCoreStatus status, bool foundUpdates)
	{
		if (status != SocialCoreStatus.Success || !foundUpdates)
		{
			return;
		}

		PopulatePanel();
	}

	#endregion

	#region Public Methods

	/// <summary>Redraws every part of the panel from the game data of GameId.</summary>
	public void PopulatePanel()
	{
		WKGameData gameData = GetGameData();
		if (null == gameData)
		{
			m_statusLabel.text = string.Empty;
			SetButtonActive(m_playButton, false);
			SetButtonActive(m_resignButton, false);
			SetButtonActive(m_rematchButton, false);
			SetButtonActive(m_declineButton, false);
			return;
		}

		int gameStatus = gameData.GetGameStatus();
		bool inProgress = (WKGameData.WKGameStatus.InProgress == gameStatus);
		SocialCorePlayerStatus yourStatus = gameData.m_players[gameData.m_playerId].m_playerStatus;
		string theirName = GetTheirName(gameData);

		// names
		m_yourNameLabel.text = GetYourName(gameData);
		FCUtility.TruncateLabel(m_yourNameLabel);
		m_theirNameLabel.text = theirName;
		FCUtility.TruncateLabel(m_theirNameLabel);

		// letters of the current round; the flags are the multiplier badges, as on the other round screens
		int displayedRoundIndex = GetDisplayedRoundIndex(gameData);
		bool hasLetters = displayedRoundIndex >= 0;
		m_requiredTiles.gameObject.SetActiveRecursively(hasLetters);
		m_bonusTiles.gameObject.SetActiveRecursively(hasLetters);
		if (hasLetters)
		{
			WKGameRound displayedRound = gameData.GetGameRound(displayedRoundIndex);
			m_requiredTiles.Initialize(displayedRound.m_requiredLetters, displayedRoundIndex == 2, false);
			m_bonusTiles.Initialize(displayedRound.m_bonusLetters, displayedRoundIndex == 1, displayedRoundIndex == 2);
		}

		UpdateRoundButtons(gameData);
		UpdateTotalButton(gameData);

		// status line
		m_statusLabel.text = GetStatusText(gameData, gameStatus, yourStatus, theirName);

		// play button
		TransitionPanel playTarget = GetPlayTarget(gameData);
		SetButtonActive(m_playButton, null != playTarget);
		if (null != playTarget)
		{
			if (playTarget == m_answerPanel)
			{
				m_playButtonLabel.text = "Play Round " + (gameData.CurrentRoundIndex + 1);
			}
			else if (playTarget == m_reviewPanel)
			{
				m_playButtonLabel.text = "Review Answers";
			}
			else
			{
				m_playButtonLabel.text = "Respond to Challenges";
			}
		}

		// an invitation is declined rather than resigned; a finished game offers a rematch
		bool invited = (SocialCorePlayerStatus.Invited == yourStatus);
		SetButtonActive(m_declineButton, inProgress && invited);
		SetButtonActive(m_resignButton, inProgress && !invited);
		SetButtonActive(m_rematchButton, !inProgress && null != GetTheirUserId(gameData));

		UpdateChatButton();
	}

	/// <summary>Called by RoundButton with its 0-based round.</summary>
	public void OnRoundButtonClicked(int roundIndex)
	{
		WKGameData gameData = GetGameData();
		if (null == gameData || !HasScoresToShow(gameData, roundIndex))
		{
			return;
		}

		m_scorePanel.GameId = m_gameId;
		m_scorePanel.RoundIndex = roundIndex;
		m_transitionManager.TransitionForward(m_scorePanel);
	}

	public void OnPlayButtonClicked()
	{
		WKGameData gameData = GetGameData();
		TransitionPanel target = (null == gameData) ? null : GetPlayTarget(gameData);
		if (null == target)
		{
			return;
		}

		if (target == m_answerPanel)
		{
			m_answerPanel.GameId = m_gameId;
		}
		else if (target == m_reviewPanel)
		{
			m_reviewPanel.GameId = m_gameId;
		}
		else
		{
			m_challengePanel.GameId = m_gameId;
		}

		m_transitionManager.TransitionForward(target);
	}

	public void OnChatButtonClicked()
	{
		if (null == GetGameData())
		{
			return;
		}

		m_chatPanel.GameId = m_gameId;
		m_transitionManager.TransitionForward(m_chatPanel);
	}

	public void OnResignButtonClicked()
	{
		WKGameData gameData = GetGameData();
		if (null == gameData || WKGameData.WKGameStatus.InProgress != gameData.GetGameStatus())
		{
			return;
		}

		m_resignPanel.GameId = m_gameId;
		m_transitionManager.TransitionForward(m_resignPanel);
	}

	public void OnRematchButtonClicked()
	{
		WKGameData gameData = GetGameData();
		if (null == gameData || WKGameData.WKGameStatus.InProgress == gameData.GetGameStatus())
		{
			return;
		}

		string theirUserId = GetTheirUserId(gameData);
		if (null == theirUserId)
		{
			return;
		}

		m_rematchPanel.OpponentUserId = theirUserId;
		m_rematchPanel.OpponentDisplayName = GetTheirName(gameData);

		// the same packs as this game; a copy, so choosing other packs leaves the game data alone
		int[] packIds = gameData.m_wkCategoryPackIds;
		if (null != packIds && packIds.Length > 0)
		{
			m_rematchPanel.SetCategoryPackIds((int[])packIds.Clone());
		}
		else
		{
			m_rematchPanel.SetDefaultCategoryPackIds();
		}

		m_transitionManager.TransitionForward(m_rematchPanel);
	}

	public void OnDeclineButtonClicked()
	{
		WKGameData gameData = GetGameData();
		if (null == gameData || SocialCorePlayerStatus.Invited != gameData.m_players[gameData.m_playerId].m_playerStatus)
		{
			return;
		}

		// Input is blocked until OnDeclineInvitationResponse clears both flags.
		FCGUI.SetModalEnabled(true);
		FCGUI.SetSpinnerEnabled(true);

		SocialCoreManager.GetInstance().DeclineInvitation(m_gameId, new OnDeclineInvitationDelegate(OnDeclineInvitationResponse));
	}

	public void OnDeclineInvitationResponse(SocialCoreStatus status)
	{
		FCGUI.SetSpinnerEnabled(false);
		FCGUI.SetModalEnabled(false);

		if (status == SocialCoreStatus.RequestTimedOut || status == SocialCoreStatus.UnableToConnect)
		{
			m_transitionManager.TransitionForward(m_unableToConnectPanel);
		}
		else if (status == SocialCoreStatus.InvalidAuthToken)
		{
			m_transitionManager.TransitionForward(m_incorrectAuthTokenPanel);
		}
		else if (status == SocialCoreStatus.Success)
		{
			// the declined game is already applied; the game list redraws itself on activation
			m_transitionManager.TransitionBackward(m_gameListPanel);
		}
		else
		{
			m_transitionManager.TransitionForward(m_unknownErrorPanel);
		}
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// The panel for the local player's move, or null when there is none. The step decides who moves
	/// (notes: host answers 0/5/11, reviews 3/9/15, responds 4/10/16; the nonhost answers 1/7/13,
	/// reviews 2/8/14, responds 6/12/17; 18 is the end) and the server's status must agree that it is
	/// the local player's turn.
	/// </summary>
	private TransitionPanel GetPlayTarget(WKGameData gameData)
	{
		SocialCorePlayerStatus yourStatus = gameData.m_players[gameData.m_playerId].m_playerStatus;
		if (SocialCorePlayerStatus.TakingTurn != yourStatus && SocialCorePlayerStatus.Invited != yourStatus)
		{
			return null;
		}

		if (WKGameData.WKGameStatus.InProgress != gameData.GetGameStatus())
		{
			return null;
		}

		int step = gameData.m_wkCurrentGameStep;

		// the round the step works on must have been dealt (steps 6 and 12 answer the previous round's challenges)
		int stepRoundIndex = (step <= 4 || step == 6) ? 0 : ((step <= 10 || step == 12) ? 1 : 2);
		if (step >= 18 || stepRoundIndex >= gameData.m_wkGameRounds.Count)
		{
			return null;
		}

		bool isHost = gameData.IsLocalPlayerHost();
		switch (step)
		{
			case 0: case 5: case 11:
				return isHost ? m_answerPanel : null;
			case 1: case 7: case 13:
				return isHost ? null : m_answerPanel;
			case 2: case 8: case 14:
				return isHost ? null : m_reviewPanel;
			case 3: case 9: case 15:
				return isHost ? m_reviewPanel : null;
			case 4: case 10: case 16:
				return isHost ? m_challengePanel : null;
			case 6: case 12: case 17:
				return isHost ? null : m_challengePanel;
		}

		return null;
	}

	/// <summary>
	/// A round can be opened in ScorePanel once the local player has answered it: ScorePanel reads your
	/// answers, scores yours live and keeps theirs hidden until you have reviewed them.
	/// </summary>
	private bool HasScoresToShow(WKGameData gameData, int roundIndex)
	{
		return roundIndex >= 0 && roundIndex < gameData.m_wkGameRounds.Count &&
			null != gameData.GetGameRound(roundIndex).m_yourAnswers;
	}

	private void UpdateRoundButtons(WKGameData gameData)
	{
		if (null == m_roundButtons)
		{
			return;
		}

		for (int i = 0, count = m_roundButtons.Length; i < count; ++i)
		{
			RoundButton roundButton = m_roundButtons[i];
			WKGameRound gameRound = (i < gameData.m_wkGameRounds.Count) ? gameData.GetGameRound(i) : null;
			int yourScore = (null == gameRound) ? -1 : gameRound.m_yourScore;
			int theirScore = (null == gameRound) ? -1 : gameRound.m_theirScore;

			roundButton.m_roundLabel.text = "Round " + (i + 1);
			SetScoreLabel(roundButton.m_youLabel, yourScore, roundButton.m_youNumberColor, roundButton.m_unsetNumberColor);
			SetScoreLabel(roundButton.m_themLabel, theirScore, roundButton.m_themNumberColor, roundButton.m_unsetNumberColor);
			roundButton.SetButtonEnabled(HasScoresToShow(gameData, i));
		}
	}

	// -1 is a score that is not final yet
	private void SetScoreLabel(UILabel label, int score, Color setColor, Color unsetColor)
	{
		label.text = (-1 == score) ? "-" : ("" + score);
		label.color = (-1 == score) ? unsetColor : setColor;
	}

	/// <summary>
	/// WKGameData's totals add every round before the current index, including rounds still at -1 (a
	/// challenged nonhost's previous round at steps 6 and 12), so they are shown only when all of them are
	/// final.
	/// </summary>
	private void UpdateTotalButton(WKGameData gameData)
	{
		int roundCount = Mathf.Min(gameData.CurrentRoundIndex, gameData.m_wkGameRounds.Count);
		bool totalsFinal = roundCount > 0;
		for (int i = 0; i < roundCount; ++i)
		{
			WKGameRound gameRound = gameData.GetGameRound(i);
			if (-1 == gameRound.m_yourScore || -1 == gameRound.m_theirScore)
			{
				totalsFinal = false;
			}
		}

		if (totalsFinal && roundCount == gameData.CurrentRoundIndex)
		{
			m_totalButton.m_youLabel.text = "" + gameData.GetYourTotalScore();
			m_totalButton.m_themLabel.text = "" + gameData.GetTheirTotalScore();
			m_totalButton.SetTotalEnabled(true);
		}
		else
		{
			m_totalButton.SetTotalEnabled(false);
		}
	}

	private string GetStatusText(WKGameData gameData, int gameStatus, SocialCorePlayerStatus yourStatus, string theirName)
	{
		switch (gameStatus)
		{
			case WKGameData.WKGameStatus.YouWon:
				return "You won!";
			case WKGameData.WKGameStatus.OpponentResigned:
				return "You won! " + theirName + " resigned.";
			case WKGameData.WKGameStatus.YouLost:
				return "You lost.";
			case WKGameData.WKGameStatus.YouResigned:
				return "You resigned.";
			case WKGameData.WKGameStatus.TieGame:
				return "Tie game!";
			case WKGameData.WKGameStatus.OpponentDeclined:
				return theirName + " declined.";
			case WKGameData.WKGameStatus.YouDeclined:
				return "You declined.";
		}

		if (SocialCorePlayerStatus.TakingTurn == yourStatus || SocialCorePlayerStatus.Invited == yourStatus)
		{
			return "Your turn!";
		}

		return "Waiting for " + theirName + "...";
	}

	/// <summary>Pulses while the game has unread chat messages.</summary>
	private void UpdateChatButton()
	{
		Pulsator pulsator = m_chatButton.m_pulsator;
		if (SocialCoreManager.GetInstance().GetUnreadMessageCount(m_gameId) > 0)
		{
			// Pulsate again would take the enlarged scale as the original one
			if (!pulsator.IsPulsating())
			{
				pulsator.Pulsate();
			}
		}
		else
		{
			pulsator.StopPulsating();
		}
	}

	private string GetYourName(WKGameData gameData)
	{
		string name = gameData.GetYourDisplayName();
		return string.IsNullOrEmpty(name) ? SocialCoreManager.GetInstance().GetLoggedInUsername() : name;
	}

	// an invitation game whose opponent record has not arrived has no name yet
	private string GetTheirName(WKGameData gameData)
	{
		if (gameData.m_players.Count < 2 && MatchType.Random != gameData.m_matchType)
		{
			return string.Empty;
		}

		string name = gameData.GetTheirDisplayName();
		return (null == name) ? string.Empty : name;
	}

	private string GetTheirUserId(WKGameData gameData)
	{
		if (gameData.m_players.Count < 2)
		{
			return null;
		}

		string userId = gameData.GetTheirUserId();
		return string.IsNullOrEmpty(userId) ? null : userId;
	}

	private void SetButtonActive(UIButton button, bool active)
	{
		button.gameObject.SetActiveRecursively(active);
	}

	#endregion
}
