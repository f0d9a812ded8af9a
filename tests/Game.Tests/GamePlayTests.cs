using System.Buffers.Binary;
using System.Reflection;
using GameServer;

// The game's jobs as two players type them against one server stand-in: answering, reviewing and
// challenging, responding, round scores, a whole game, turns the server refuses or cannot take, sharing.
public class GamePlayTests : IClassFixture<ServerFixture>
{
	private static int s_count;
	private readonly ServerFixture m_server;

	public GamePlayTests(ServerFixture server)
	{
		m_server = server;
	}

	/// <summary>Two new players; the host starts a game with the guest by username and is on its overview.</summary>
	private static (TestPlayer host, TestPlayer guest, int n) NewGame(string root)
	{
		int n = Interlocked.Increment(ref s_count);
		TestPlayer host = new TestPlayer(root).SignUp("playhost" + n + "@example.com", "playhost" + n);
		TestPlayer guest = new TestPlayer(root).SignUp("playguest" + n + "@example.com", "playguest" + n);
		host.Run("tap OnStartGameButtonClicked", "tap OnInviteFriendButtonClicked", "tap OnUsernameButtonClicked",
			"type 1 playguest" + n, "tap OnStartGameButtonClicked");
		return (host, guest, n);
	}

	/// <summary>The values of the labels or inputs named NAME in a show, in order.</summary>
	private static List<string> Shown(string shown, string name)
	{
		return shown.Split('\n').Where(l => l.Contains(" " + name + ": "))
			.Select(l => l.Substring(l.IndexOf(" " + name + ": ") + name.Length + 3)).ToList();
	}

	/// <summary>From the overview: opens the round's answers; the required letters.</summary>
	private static string Play(TestPlayer player)
	{
		return string.Concat(Shown(player.Run("tap OnPlayButtonClicked", "show"), "m_tilePrefab(Clone)").Take(2)).ToLower();
	}

	/// <summary>From the overview: plays the round, answering the first two categories with the required letters and
	/// EXTRA once and twice; the required letters.</summary>
	private static string Answer(TestPlayer player, string extra)
	{
		string required = Play(player);
		player.Run("type 1 " + required + extra, "type 2 " + required + extra + extra, "tap OnFinishedButtonClicked", "tap OnSubmitButtonClicked");
		return required;
	}

	/// <summary>The host answers, then the guest, who opens the game from the list; the host's required letters.</summary>
	private static string BothAnswer(TestPlayer host, TestPlayer guest)
	{
		string required = Answer(host, "a");
		Open(guest);
		Answer(guest, "e");
		return required;
	}

	/// <summary>Both players answer; the guest challenges the host's two answers, giving a reason for the first;
	/// the host reviews without challenging and is on the overview.</summary>
	private static string Challenged(TestPlayer host, TestPlayer guest)
	{
		string required = BothAnswer(host, guest);
		guest.Run("tap OnPlayButtonClicked", "tap OnChallengeButtonClicked 1", "tap OnChallengeButtonClicked 2",
			"type 1 not a real one", "tap OnSubmitButtonClicked");
		host.Run("pause", "resume", "tap OnPlayButtonClicked", "tap OnSubmitButtonClicked");
		return required;
	}

	private static int TimeBonus(GameServerStandIn.Game game, int player)
	{
		return (int)Newtonsoft.Json.Linq.JObject.Parse(game.Actions.First(a => a.actionType == 3 && a.playerId == player).actionData)["m_timeBonus"];
	}

	/// <summary>The guest, who has not played yet, opens the game from the game list after a refresh.</summary>
	private static void Open(TestPlayer guest)
	{
		guest.Run("pause", "resume", "tap OnClick 1");
	}

	private static string GameId(TestPlayer player)
	{
		return ((dynamic)player.ActivePanel).GameId;
	}

	[Fact]
	public void AnsweringShowsTheRoundScoresEachAnswerSpendsTheBoostAndSubmits()
	{
		var (host, guest, n) = NewGame(m_server.Root);
		string shown = host.Run("tap OnPlayButtonClicked", "show");
		GameServerStandIn.Game game = m_server.Server.FindGame(GameId(host));
		string letters = game.Rounds[0].Letters, required = letters.Substring(0, 2).ToLower();
		Assert.Equal(letters.Replace("|", ""), string.Concat(Shown(shown, "m_tilePrefab(Clone)")));
		Assert.Equal(game.Rounds[0].Categories, Shown(shown, "m_categoryLabel"));

		shown = host.Run("type 1 " + required + "o", "type 2 zz", "show");
		Assert.Equal(new[] { "+" + FCUtility.CalculateScore(0, required + "o", required, letters.Substring(3)) },
			Shown(shown, "m_scoreLabel"));
		host.Run("tap OnTimeBoostButtonClicked");
		Assert.Equal("TimeBoostExplanationPanel", host.Panel);
		host.Run("tap OnOkayButtonClicked", "tap OnFinishedButtonClicked");
		Assert.Contains("You've answered 1 of 6 categories.", host.Run("show"));
		host.Run("tap OnSubmitButtonClicked");

		Assert.Contains("m_statusLabel: Waiting for playguest", host.Run("show"));
		Assert.StartsWith("{\"m_answers\":[\"" + required + "o\",\"\",", game.Actions.Last(a => a.actionType == 3).actionData);
		Assert.Equal(1, game.Step);
		Assert.Equal(8, m_server.Server.FindUser("playhost" + n).Tokens);
		Assert.Contains("m_label: 8\n", host.Run("tap OnBackButtonClicked", "tap OnShopButtonClicked", "show"));
	}

	[Fact]
	public void UnderTwoTokensTheBoostIsOffAndTheTimerRunningOutShowsTimesUpAndTakesNoMoreAnswers()
	{
		var (host, guest, n) = NewGame(m_server.Root);
		Answer(host, "a");
		m_server.Server.FindUser("playguest" + n).Tokens = 1;
		Open(guest);
		// an invitee has no resign button
		Assert.DoesNotContain("OnResignButtonClicked", guest.Run("show"));
		Assert.Equal("OnResignButtonClicked: the button is hidden\n", guest.Run("tap OnResignButtonClicked"));
		string required = Play(guest);
		Assert.Equal("OnTimeBoostButtonClicked: the button is not enabled\n", guest.Run("tap OnTimeBoostButtonClicked"));
		Assert.Contains("m_label: Time's up!", guest.Run("wait 123", "show"));
		Assert.Equal("no input 1\n", guest.Run("type 1 " + required));
		guest.Run("tap OnBackButtonClicked", "tap OnPlayButtonClicked");
		for (int i = 1; i <= 6; ++i)
		{
			guest.Run("type " + i + " " + required + i);
		}
		guest.Run("tap OnFinishedButtonClicked");
		Assert.Equal("SubmitCompleteAnswersPanel", guest.Panel);

		Assert.Contains("m_label: Time's up!", guest.Run("tap OnBackButtonClicked", "wait 123", "show"));
		guest.Run("tap OnFinishedButtonClicked");
		Assert.Equal("OverviewPanel", guest.Panel);
		string answers = string.Join(",", Enumerable.Range(1, 6).Select(i => "\"" + required + i + "\""));
		Assert.Equal("{\"m_answers\":[" + answers + "],\"m_timeBonus\":0}",
			m_server.Server.FindGame(GameId(guest)).Actions.Last(a => a.actionType == 3).actionData);
	}

	[Fact]
	public void AReviewShowsBothAnswersAndItsChallengesReachTheOtherPlayer()
	{
		var (host, guest, n) = NewGame(m_server.Root);
		string required = BothAnswer(host, guest);
		string shown = guest.Run("tap OnPlayButtonClicked", "show");
		Assert.StartsWith("panel: ReviewPanel", shown);
		Assert.Equal(new[] { required + "e", required + "ee" }, Shown(shown, "m_youAnswerLabel"));
		Assert.Equal(new[] { required + "a", required + "aa" }, Shown(shown, "m_themAnswerLabel"));
		// no challenge to an answer they left empty
		Assert.Equal("OnChallengeButtonClicked: the button is hidden\n", guest.Run("tap OnChallengeButtonClicked 3"));

		guest.Run("tap OnChallengeButtonClicked 1", "type 1 not a real one", "tap OnSubmitButtonClicked");
		Assert.Equal("OverviewPanel", guest.Panel);
		shown = host.Run("pause", "resume", "tap OnPlayButtonClicked", "tap OnSubmitButtonClicked", "tap OnPlayButtonClicked", "show");
		Assert.StartsWith("panel: ChallengePanel", shown);
		Assert.Equal(new[] { required + "a" }, Shown(shown, "m_answerLabel"));
		Assert.Equal(new[] { "[CC0000]challenge: [-]not a real one" }, Shown(shown, "m_challengeLabel"));
	}

	[Fact]
	public void ChallengeResponsesAreAllNeededRejectionsNeedAReasonAndTheScoresFollowThem()
	{
		var (host, guest, n) = NewGame(m_server.Root);
		string required = Challenged(host, guest);
		string shown = host.Run("tap OnPlayButtonClicked", "show");
		Assert.Equal(new[] { "[CC0000]challenge: [-]not a real one", "[CC0000]challenge: [-]no reason given" }, Shown(shown, "m_challengeLabel"));

		host.Run("tap OnAcceptButtonClicked 1", "tap OnSubmitButtonClicked");
		Assert.Equal("UnansweredChallengesPanel", host.Panel);
		host.Run("tap OnOkayButtonClicked", "tap OnRejectButtonClicked 2", "tap OnSubmitButtonClicked");
		Assert.Equal("ChallengeResponseRequiredPanel", host.Panel);
		host.Run("tap OnOkayButtonClicked", "type 1 it counts", "tap OnSubmitButtonClicked");

		GameServerStandIn.Game game = m_server.Server.FindGame(GameId(host));
		Assert.Equal("{\"m_rejectedIndices\":[1],\"m_messages\":[\"it counts\"]}", game.Actions.Last(a => a.actionType == 3).actionData);
		// the accepted challenge loses its answer's points, the rejected one keeps them
		string score = "" + (FCUtility.CalculateScore(0, required + "aa", required, game.Rounds[0].Letters.Substring(3)) + TimeBonus(game, 0));
		Assert.Equal(score, Shown(host.Run("show"), "m_youLabel")[0]);
		Assert.Equal(score, Shown(guest.Run("pause", "resume", "show"), "m_themLabel")[0]);
	}

	[Fact]
	public void ARoundButtonOpensTheRoundsPointsTimeBonusesAndTotals()
	{
		var (host, guest, n) = NewGame(m_server.Root);
		BothAnswer(host, guest);
		guest.Run("tap OnPlayButtonClicked", "tap OnSubmitButtonClicked");
		host.Run("pause", "resume", "tap OnPlayButtonClicked", "tap OnSubmitButtonClicked");
		string overview = host.Run("show");

		string shown = host.Run("tap OnClick 1", "show");
		Assert.StartsWith("panel: ScorePanel", shown);
		// yours and theirs for the two answered categories (a category scoring nothing shows no points)
		List<int> points = Shown(shown, "m_scoreLabel").Select(int.Parse).ToList();
		int yours = points.Where((p, i) => i % 2 == 0).Sum() + int.Parse(Shown(shown, "m_yourTimeBonusLabel")[0]);
		int theirs = points.Where((p, i) => i % 2 == 1).Sum() + int.Parse(Shown(shown, "m_theirTimeBonusLabel")[0]);
		Assert.Equal(4, points.Count);
		Assert.Equal(new[] { "" + yours }, Shown(shown, "m_yourScoreLabel"));
		Assert.Equal(new[] { "" + theirs }, Shown(shown, "m_theirScoreLabel"));
		// the scores' background grew to hold the scores written into it
		dynamic header = host.ActivePanel.GetType().GetField("m_headerWidget", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.ActivePanel);
		Func<object, float> width = widget => ((dynamic)host.Game.GetType("FCGUI").GetMethod("GetWidgetSize").Invoke(null, new[] { widget })).x;
		Assert.True(header.m_scoreBackgroundSprite.transform.localScale.x >= Math.Max(width(header.m_yourScoreLabel), width(header.m_theirScoreLabel)));
		Assert.Equal(new[] { "" + yours, "-", "-", "" + yours }, Shown(overview, "m_youLabel"));
		Assert.Equal(new[] { "" + theirs, "-", "-", "" + theirs }, Shown(overview, "m_themLabel"));
	}

	[Fact]
	public void AWholeGameRoutesThePlayButtonByStepForHostAndGuestAndEndsWithTheResultOnBothSides()
	{
		var (host, guest, n) = NewGame(m_server.Root);
		GameServerStandIn.Game game = m_server.Server.FindGame(GameId(host));
		// every review challenges the first answer, so the game passes through every step 0..17
		string[] steps = { "h1", "g1", "gR", "hR", "hC", "h2", "gC", "g2", "gR", "hR", "hC", "h3", "gC", "g3", "gR", "hR", "hC", "gC" };
		for (int step = 0; step < steps.Length; ++step)
		{
			TestPlayer mover = steps[step][0] == 'h' ? host : guest, other = mover == host ? guest : host;
			string label = steps[step][1] == 'R' ? "Review Answers" : steps[step][1] == 'C' ? "Respond to Challenges" : "Play Round " + steps[step][1];
			if (step == 1)
			{
				Open(guest);
			}
			Assert.Equal(new[] { label }, Shown(mover.Run("pause", "resume", "show"), "m_playButtonLabel"));
			Assert.Empty(Shown(other.Run("pause", "resume", "show"), "m_playButtonLabel"));
			if (steps[step][1] == 'R')
			{
				mover.Run("tap OnPlayButtonClicked", "tap OnChallengeButtonClicked 1", "tap OnSubmitButtonClicked");
			}
			else if (steps[step][1] == 'C')
			{
				mover.Run("tap OnPlayButtonClicked", "tap OnAcceptButtonClicked 1", "tap OnSubmitButtonClicked");
			}
			else
			{
				Answer(mover, mover == host ? "a" : "e");
			}
			Assert.Equal(step + 1, game.Step);
		}

		foreach (TestPlayer player in new[] { host, guest })
		{
			string shown = player.Run("pause", "resume", "show");
			Assert.Empty(Shown(shown, "m_playButtonLabel"));
			int yours = int.Parse(Shown(shown, "m_youLabel")[3]), theirs = int.Parse(Shown(shown, "m_themLabel")[3]);
			Assert.Equal(yours > theirs ? "You won!" : yours < theirs ? "You lost." : "Tie game!", Shown(shown, "m_statusLabel")[0]);
			Assert.Contains(yours > theirs ? "You won" : yours < theirs ? "You lost" : "Tie game", player.Run("tap OnBackButtonClicked", "show"));
		}
		Assert.False(game.Active);
	}

	[Fact]
	public void ATurnTheServerRefusesAsOutOfTurnShowsOutOfSyncThenTheRefreshedOverview()
	{
		var (host, guest, n) = NewGame(m_server.Root);
		m_server.Server.FindUser("playhost" + n).Password = "secret1";
		TestPlayer otherDevice = new TestPlayer(m_server.Root);
		otherDevice.SignIn("playhost" + n + "@example.com", "secret1").Run("tap OnClick 1", "tap OnPlayButtonClicked", "type 1 zz");

		Answer(host, "a");
		otherDevice.Run("tap OnFinishedButtonClicked", "tap OnSubmitButtonClicked");
		Assert.Equal("OutOfSyncPanel", otherDevice.Panel);
		Assert.Contains("m_statusLabel: Waiting for playguest" + n, otherDevice.Run("tap OnOkayButtonClicked", "show"));
		Assert.Equal(1, m_server.Server.FindGame(GameId(host)).Actions.Count(a => a.actionType == 3));
	}

	[Fact]
	public void ATurnThatCouldNotBeSentIsKeptAndSentWhenThePanelShowsAgain()
	{
		using GameServerStandIn server = new GameServerStandIn();
		int port = server.Start();
		var (host, guest, n) = NewGame(server.Root);
		string required = Play(host);
		host.Run("type 1 " + required + "|x");
		server.Stop();
		host.Run("tap OnFinishedButtonClicked", "tap OnSubmitButtonClicked");
		Assert.Equal("UnableToConnectPanel", host.Panel);
		Assert.Equal("OverviewPanel", host.Run("tap OnOkayButtonClicked", "show").Split('\n')[0].Substring(7));

		server.Start(port);
		host.Run("tap OnPlayButtonClicked");
		Assert.Equal("OverviewPanel", host.Panel);
		GameServerStandIn.Game game = server.FindGame(GameId(host));
		Assert.Equal(1, game.Step);
		Assert.StartsWith("{\"m_answers\":[\"" + required + "|x\",", game.Actions.Last(a => a.actionType == 3).actionData);
	}

	[Fact]
	public void AnAnswerCardFromTheReviewOrScorePanelIsWrittenAndHandedToTheShareSheet()
	{
		var (host, guest, n) = NewGame(m_server.Root);
		BothAnswer(host, guest);
		guest.Run("tap OnPlayButtonClicked", "tap OnCategoryNameClicked 1", "tap OnBackButtonClicked", "tap OnClick 1", "tap OnCategoryNameClicked 2");
		Assert.Equal("ScorePanel", guest.Panel);

		string image = Assert.Single(Directory.GetFiles(Path.Combine(guest.DataPath, "images")));
		var shared = (List<string>)guest.Static("UnityEngine.AndroidJavaObject", "Started");
		Assert.Equal(2, shared.Count);
		Assert.All(shared, line => Assert.Contains("setType image/jpeg, putExtra android.intent.extra.STREAM (parse content://", line));
		Assert.Contains(".images/" + Path.GetFileName(image) + ")", shared[1]);

		// The image is the card as drawn (its parts shown again as they were taken): its size times the pixels per unit.
		object creator = guest.ActivePanel.GetType().GetField("m_screenshotCreator").GetValue(guest.ActivePanel);
		object card = creator.GetType().GetField("m_card").GetValue(creator);
		card.GetType().GetMethod("SetActiveRecursively").Invoke(card, new object[] { true });
		object bounds = guest.EngineType("NGUIMath").GetMethod("CalculateRelativeWidgetBounds")
			.Invoke(null, new[] { card.GetType().GetProperty("transform").GetValue(card) });
		object size = bounds.GetType().GetProperty("size").GetValue(bounds);
		float scale = (float)guest.Static("FCGUI", "ScaleFactor");
		byte[] png = File.ReadAllBytes(image);
		Assert.True((float)size.GetType().GetField("y").GetValue(size) > 1f);
		Assert.Equal((int)Math.Round((float)size.GetType().GetField("x").GetValue(size) * scale), BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)));
		Assert.Equal((int)Math.Round((float)size.GetType().GetField("y").GetValue(size) * scale), BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));
	}
}
