// The rules the game's jobs rest on: WKGameData's step order and scores from the actions the server sends,
// SocialCoreGameData.ApplyGameUpdate's ordering of updates, the saved game's JSON, and the pending-action store.
public class GameRulesTests : IClassFixture<ServerFixture>
{
	private const string PLAYERS = "[{\"playerId\":\"0\",\"userId\":\"1\",\"displayName\":\"ann\",\"playerStatus\":5}," +
		"{\"playerId\":\"1\",\"userId\":\"2\",\"displayName\":\"bob\",\"playerStatus\":1}]";
	private const string ROUND = "{\"letters\":\"RS|E\",\"categories\":[\"Fruits\",\"Flowers\"]}";
	private readonly ServerFixture m_server;

	public GameRulesTests(ServerFixture server)
	{
		m_server = server;
	}

	private static GameAction Action(int type, int subtype, string data)
	{
		return new GameAction { actionType = type, actionSubtype = subtype, actionData = data };
	}

	// The turn data as AnswerPanel, ReviewPanel and ChallengePanel send it.
	private static GameAction Answers(string first, string second)
	{
		return Action(3, 2, "{\"m_answers\":[\"" + first + "\",\"" + second + "\"],\"m_timeBonus\":3}");
	}

	private static GameAction Review(params int[] challenged)
	{
		return challenged.Length == 0 ? Action(3, 3, "{\"m_challengeIndices\":null,\"m_challengeMessages\":null}")
			: Action(3, 4, "{\"m_challengeIndices\":[" + string.Join(",", challenged) + "],\"m_challengeMessages\":[\"no\"]}");
	}

	private static GameAction Response(params int[] rejected)
	{
		return rejected.Length == 0 ? Action(3, 5, "{\"m_rejectedIndices\":null,\"m_messages\":null}")
			: Action(3, 5, "{\"m_rejectedIndices\":[" + string.Join(",", rejected) + "],\"m_messages\":[\"yes\"]}");
	}

	private static GameUpdate Update(int start, params GameAction[] actions)
	{
		return new GameUpdate { gameId = "g", turnId = start, actionStartId = start, actionEndId = start + actions.Length - 1, actionUpdates = actions.ToList() };
	}

	/// <summary>A game seen by player LOCAL ("0" the host), as the server starts it: players, then round 1.</summary>
	private static WKGameData Game(string local)
	{
		WKGameData game = new WKGameData("g") { m_playerId = local };
		game.ApplyGameUpdate(Update(1, Action(2, 0, PLAYERS), Action(4, 6, "0"), Action(4, 1, ROUND)), true, false);
		return game;
	}

	/// <summary>Applies each action as its own update and checks the step after it.</summary>
	private static void Play(WKGameData game, params (GameAction action, int step)[] turns)
	{
		foreach (var (action, step) in turns)
		{
			game.ApplyGameUpdate(Update(game.m_actionId + 1, action), true, false);
			Assert.Equal(step, game.m_wkCurrentGameStep);
		}
	}

	[Fact]
	public void StepsSkipResponsesNobodyOwesAndRoundScoresSettleOnReviewsAndResponses()
	{
		// rose 1+1+1+2, rs 2, roses 1+1+1+2+1; each time bonus 3
		foreach (string local in new[] { "0", "1" })
		{
			WKGameData game = Game(local);
			Play(game, (Answers("rose", "rs"), 1), (Answers("roses", ""), 2), (Review(), 3), (Review(0), 5));
			Assert.Equal(new[] { 7 + 3, -1 }, Scores(game, 0, local));
			game.ApplyGameUpdate(Update(game.m_actionId + 1, Action(4, 1, ROUND)), true, false);
			Play(game, (Answers("rose", "rose"), 6), (Response(0), 7), (Answers("", "rose"), 8), (Review(1), 9), (Review(), 10));
			Assert.Equal(new[] { 7 + 3, 6 + 3 }, Scores(game, 0, local));
			Assert.Equal(new[] { -1, 7 + 3 }, Scores(game, 1, local));
			Play(game, (Response(), 11));
			Assert.Equal(new[] { 7 + 3, 7 + 3 }, Scores(game, 1, local));   // the accepted challenge scores nothing
			game.ApplyGameUpdate(Update(game.m_actionId + 1, Action(4, 1, ROUND)), true, false);
			Play(game, (Answers("rs", ""), 13), (Answers("rs", "rs"), 14), (Review(), 15), (Review(0, 1), 17), (Response(1), 18));
			Assert.Equal(new[] { 2 * 2 + 3, 2 * 2 + 3 }, Scores(game, 2, local));
			Assert.Equal(3, game.CurrentRoundIndex);
			Assert.Equal(local == "0" ? WKGameData.WKGameStatus.YouWon : WKGameData.WKGameStatus.YouLost, game.GetGameStatus());
		}
	}

	[Fact]
	public void AHostChallengedInTheLastRoundRespondsBeforeTheEndAndEqualTotalsTie()
	{
		WKGameData game = Game("1");
		Play(game, (Answers("rs", ""), 1), (Answers("rs", ""), 2), (Review(), 3), (Review(), 5));
		game.ApplyGameUpdate(Update(game.m_actionId + 1, Action(4, 1, ROUND)), true, false);
		Play(game, (Answers("rs", ""), 7), (Answers("rs", ""), 8), (Review(), 9), (Review(), 11));
		game.ApplyGameUpdate(Update(game.m_actionId + 1, Action(4, 1, ROUND)), true, false);
		Play(game, (Answers("rs", ""), 13), (Answers("rs", ""), 14), (Review(0), 15), (Review(), 16));
		Assert.Equal(WKGameData.WKGameStatus.InProgress, game.GetGameStatus());
		Play(game, (Response(0), 18));
		Assert.Equal(game.GetYourTotalScore(), game.GetTheirTotalScore());
		Assert.Equal(WKGameData.WKGameStatus.TieGame, game.GetGameStatus());
	}

	private static int[] Scores(WKGameData game, int round, string local)
	{
		WKGameRound r = game.GetGameRound(round);
		return local == "0" ? new[] { r.m_yourScore, r.m_theirScore } : new[] { r.m_theirScore, r.m_yourScore };
	}

	[Fact]
	public void AnUpdateAppliesInOrderSkipsWhatOverlapsAndWaitsAtAGap()
	{
		WKGameData game = Game("0");
		GameAction chat = Action(5, 0, "hi");
		game.ApplyGameUpdate(Update(4, chat), true, false);
		Assert.Equal(4, game.m_actionId);
		game.ApplyGameUpdate(Update(3, Action(4, 1, ROUND), chat, chat), true, false);
		Assert.Equal(5, game.m_actionId);
		Assert.Equal(2, game.m_messages.Count);
		Assert.Single(game.m_wkGameRounds);

		game.ApplyGameUpdate(Update(7, chat), true, false);
		Assert.Equal(5, game.m_actionId);
		Assert.Equal(2, game.m_messages.Count);
		Assert.Equal(7, game.m_turnId);

		// a repeat of updates already applied changes nothing
		game.ApplyGameUpdate(Update(2, chat, chat), true, false);
		Assert.Equal(5, game.m_actionId);
		Assert.Equal(2, game.m_messages.Count);
	}

	[Fact]
	public void ASavedGameReadsBackWithAQuoteOrBackslashInAName()
	{
		WKGameData game = Game("0");
		game.m_players["1"].m_displayName = "bo\"b\\";
		WKGameData read = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<WKGameData>(game.ToJsonString());
		Assert.Equal("bo\"b\\", read.m_players["1"].m_displayName);
		Assert.Equal(SocialCorePlayerStatus.Invited, read.m_players["1"].m_playerStatus);
	}

	[Fact]
	public void APendingActionIsKeptPerUserAndGameWithItsDataWhole()
	{
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("pending1@example.com");
		Type store = player.Game.GetType("PersistentData");
		object action = Activator.CreateInstance(player.Game.GetType("WKPendingAction"), "7", 3, 2, "{\"m_answers\":[\"r|s\"]}", 2);
		store.GetMethod("WritePendingAction").Invoke(null, new[] { action });

		dynamic kept = store.GetMethod("GetPendingAction").Invoke(null, new object[] { "7" });
		Assert.Equal(new object[] { "7", 3, 2, "{\"m_answers\":[\"r|s\"]}", 2 },
			new object[] { kept.m_gameId, kept.m_turnId, kept.m_actionType, kept.m_actionData, kept.m_usedTokens });
		Assert.Null(store.GetMethod("GetPendingAction").Invoke(null, new object[] { "8" }));

		player.Run("tap OnSettingsButtonClicked", "tap OnSignOutButtonClicked", "tap OnSignOutButtonClicked");
		player.SignUp("pending2@example.com");
		Assert.Null(store.GetMethod("GetPendingAction").Invoke(null, new object[] { "7" }));
		store.GetMethod("WritePendingAction").Invoke(null, new[] { action });
		store.GetMethod("DeletePendingAction").Invoke(null, new object[] { "7" });
		Assert.Null(store.GetMethod("GetPendingAction").Invoke(null, new object[] { "7" }));
	}
}
