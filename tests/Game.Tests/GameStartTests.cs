using GameServer;
using Newtonsoft.Json;

// The game jobs from the start, two players against one server stand-in, typed as a player does: starting
// a game, choosing packs, the game list, chat, resign and decline, rematch.
public class GameStartTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture m_server;

	public GameStartTests(ServerFixture server)
	{
		m_server = server;
	}

	private TestPlayer Player(string name)
	{
		return new TestPlayer(m_server.Root).SignUp(name + "@example.com", name);
	}

	// The first opens a random game, the second joins it; both end on its overview.
	private static void RandomGame(TestPlayer host, TestPlayer joiner)
	{
		host.Run("tap OnStartGameButtonClicked", "tap OnRandomOpponentButtonClicked");
		joiner.Run("tap OnStartGameButtonClicked", "tap OnRandomOpponentButtonClicked");
	}

	private static void InviteByUsername(TestPlayer player, string username)
	{
		// Field 1 takes the typed username, and the second start tap submits it. Callers check
		// which panel the server's answer leads to.
		player.Run("tap OnStartGameButtonClicked", "tap OnInviteFriendButtonClicked", "tap OnUsernameButtonClicked",
			"type 1 " + username, "tap OnStartGameButtonClicked");
	}

	private static string Shows(TestPlayer player, string panel, string text)
	{
		string shown = player.Run("show");
		// The newline after the panel name stops a longer panel name that merely begins with it
		// from passing. An empty text accepts any panel content, so callers can inspect the
		// returned text themselves.
		Assert.StartsWith("panel: " + panel + "\n", shown);
		Assert.Contains(text, shown);
		return shown;
	}

	// The rows of one game list as show prints them; null when the list is hidden.
	private static string List(TestPlayer player, string list)
	{
		string shown = player.Run("show");
		// The trailing newline keeps one list name from matching a longer name that begins with
		// it.
		int start = shown.IndexOf("  list " + list + "\n");
		if (start < 0)
		{
			return null;
		}
		// The search starts one past the header so it finds the next list's header, not this one.
		// The slice then runs up to that header, or to the end of the output when this list is
		// last.
		int end = shown.IndexOf("  list ", start + 1);
		return end < 0 ? shown.Substring(start) : shown.Substring(start, end - start);
	}

	[Fact]
	public void StartingAGameRoutesEachChoiceAndLandsOnTheOverview()
	{
		TestPlayer ann = Player("startann"), bob = Player("startbob");
		InviteByUsername(ann, "nobodyhere");
		Assert.Equal("UserNotFoundPanel", ann.Panel);
		// "StartAnn" differs from ann's own name only in case, yet it still reaches
		// GameAgainstSelfPanel.
		ann.Run("tap OnOkayButtonClicked", "type 1 StartAnn", "tap OnStartGameButtonClicked");
		Assert.Equal("GameAgainstSelfPanel", ann.Panel);
		ann.Run("tap OnOkayButtonClicked", "type 1 startbob", "tap OnStartGameButtonClicked");
		Shows(ann, "OverviewPanel", "m_theirNameLabel: startbob");

		ann.Run("tap OnBackButtonClicked", "tap OnStartGameButtonClicked", "tap OnInviteFriendButtonClicked", "tap OnEmailButtonClicked",
			"type 1 nobody@example.com", "tap OnStartGameButtonClicked");
		Assert.Equal("EmailAddressNotFoundPanel", ann.Panel);
		ann.Run("tap OnOkayButtonClicked", "type 1 startbob@example.com", "tap OnStartGameButtonClicked");
		Shows(ann, "OverviewPanel", "m_theirNameLabel: startbob");

		ann.Run("tap OnBackButtonClicked");
		// Bob opens first and ann joins. The two-player count on the last game shows her request
		// was matched to his, not opened as a new game.
		RandomGame(bob, ann);
		Shows(ann, "OverviewPanel", "m_theirNameLabel: startbob");
		Assert.Equal(2, m_server.Server.Games.Last().Players.Count);

		// Ann now has three active games: the username invite, the e-mail invite and the random
		// game. With the limit at 3, a fourth is refused. The finally puts 20 back for the other
		// tests on this server.
		m_server.Server.MaxActiveGames = 3;
		try
		{
			ann.Run("tap OnBackButtonClicked", "tap OnStartGameButtonClicked", "tap OnRandomOpponentButtonClicked");
			Assert.Equal("MaximumActiveGamesPanel", ann.Panel);
		}
		finally
		{
			m_server.Server.MaxActiveGames = 20;
		}
	}

	[Fact]
	public void AnAccountWithoutAnAddressStartsAGameByEmail()
	{
		Player("mailbob");
		string users = Path.Combine(Directory.CreateTempSubdirectory("facebook").FullName, "users.json");
		File.WriteAllText(users, "{ \"users\": [ { \"id\": \"fbmail\", \"name\": \"Fay\" } ] }");
		TestPlayer fay = new TestPlayer(m_server.Root);
		// The type comes from fay's own load context, so setting its statics configures only her
		// player.
		Type facebook = fay.EngineType("FacebookStandIn");
		facebook.GetProperty("UsersFile").SetValue(null, users);
		facebook.GetProperty("UserId").SetValue(null, "fbmail");
		fay.Run("tap OnFacebookButtonClicked", "tap OnStartGameButtonClicked", "tap OnInviteFriendButtonClicked", "tap OnEmailButtonClicked",
			"type 1 mailbob@example.com", "tap OnStartGameButtonClicked");
		Shows(fay, "OverviewPanel", "m_theirNameLabel: mailbob");
	}

	[Fact]
	public void PacksStartFromPackZeroAndOwnedOnesGoToTheNewGameAndALockedOneOpensTheShop()
	{
		TestPlayer ann = Player("packann");
		Player("packbob");
		// The server gives the account pack 2; a sign-in brings it to the player.
		ann.Run("tap OnSettingsButtonClicked", "tap OnEditPasswordButtonClicked", "type 1 none", "type 2 secret1", "type 3 secret1",
			"tap OnChangeButtonClicked", "tap OnSignOutButtonClicked", "tap OnSignOutButtonClicked");
		// The item is added after sign-out, so only the next sign-in can bring it. The password
		// set just before gives SignIn one to type.
		m_server.Server.FindUser("packann").OwnedItems.Add(2);
		ann.SignIn("packann@example.com", "secret1");

		ann.Run("tap OnStartGameButtonClicked", "tap OnInviteFriendButtonClicked", "tap OnUsernameButtonClicked", "tap OnChooseCategoriesButtonClicked");
		// Pack 0 is checked by default, pack 1 is locked, and the owned pack 2 is checked and
		// unlocked.
		string shown = Shows(ann, "ChooseCategoriesPanel", "mark m_checkmark (m_buttons0)\n  mark m_lock (m_buttons1)\n  mark m_checkmark (m_buttons2)\n");
		Assert.DoesNotContain("m_lock (m_buttons2)", shown);
		// "OnClick 2" hits m_buttons1, the locked pack, since the shop opens. "OnClick 1" below
		// then unchecks pack 0, which leaves only pack 2 for the new game.
		ann.Run("tap OnClick 2");
		Assert.Equal("ShopPanel", ann.Panel);

		ann.Run("tap OnBackButtonClicked", "tap OnClick 1", "tap OnDoneButtonClicked", "type 1 packbob", "tap OnStartGameButtonClicked");
		Assert.Equal("OverviewPanel", ann.Panel);
		Assert.Equal(new[] { 2 }, m_server.Server.Games.Last().PackIds);
	}

	[Fact]
	public void TheGameListGroupsGamesAndAResumeBringsTheOpponentsMoveIn()
	{
		TestPlayer ann = Player("listann"), bob = Player("listbob");
		RandomGame(bob, ann);
		ann.Run("tap OnBackButtonClicked");
		InviteByUsername(ann, "listbob");
		ann.Run("tap OnBackButtonClicked");
		// The invite ann sent waits on her turn. The random game bob hosted waits on him.
		Assert.Contains("m_opponentNameLabel: listbob\n  label 3 m_lastMoveLabel: Last move: just now", List(ann, "m_yourTurnGameList"));
		Assert.Contains("m_opponentNameLabel: listbob", List(ann, "m_waitingForGameList"));

		bob.Run("tap OnResignButtonClicked", "tap OnResignButtonClicked");
		// Pause and resume make ann's player fetch the games again. The resigned game leaves the
		// waiting list, which is then empty and hidden.
		ann.Run("pause", "resume");
		Assert.Null(List(ann, "m_waitingForGameList"));
		Assert.Contains("You won", List(ann, "m_inactiveGameList"));
	}

	[Fact]
	public void AGameTheServerNoLongerKnowsDropsOutOfTheListAndTheSavedGames()
	{
		TestPlayer ann = Player("dropann");
		Player("dropbob");
		InviteByUsername(ann, "dropbob");
		ann.Run("tap OnBackButtonClicked");
		InviteByUsername(ann, "dropbob");
		ann.Run("tap OnBackButtonClicked");
		// These are the two games ann hosted, in the order the server holds them.
		string[] ids = m_server.Server.Games.Where(g => g.Players[0].DisplayName == "dropann").Select(g => g.GameId).ToArray();

		m_server.Server.ForgetGame(ids[0]);
		ann.Run("pause", "resume");
		// Splitting on the label gives one more piece than there are rows, so one row gives two
		// pieces and Skip(1) leaves one.
		Assert.Single(List(ann, "m_yourTurnGameList").Split("m_opponentNameLabel").Skip(1));
		// The saved-games file is a JSON array of strings, and one string holds the game id still
		// known.
		string[] saved = JsonConvert.DeserializeObject<string[]>(File.ReadAllText(Path.Combine(ann.DataPath, "savedGames.fcx")));
		Assert.Equal(2, saved.Length);
		Assert.Contains("\"m_gameId\":\"" + ids[1] + "\"", saved[1]);

		// The last game goes from the file too.
		m_server.Server.ForgetGame(ids[1]);
		ann.Run("pause", "resume");
		Assert.Single(JsonConvert.DeserializeObject<string[]>(File.ReadAllText(Path.Combine(ann.DataPath, "savedGames.fcx"))));
	}

	[Fact]
	public void ChatReachesTheOtherPlayerMarkedUnreadUntilRead()
	{
		TestPlayer ann = Player("chatann"), bob = Player("chatbob");
		RandomGame(bob, ann);
		// Sending with nothing typed records no message action on the server.
		ann.Run("tap OnChatButtonClicked", "tap OnSendButtonClicked");
		Assert.DoesNotContain(m_server.Server.Games.Last().Actions, a => a.actionType == GameServerStandIn.ActMessage);
		ann.Run("type 1 hello bob", "tap OnSendButtonClicked");
		Shows(ann, "ChatPanel", "m_label: hello bob");

		// The game list refreshes as it opens.
		bob.Run("tap OnBackButtonClicked");
		Shows(bob, "GameListPanel", "mark m_chatBubbleSprite");
		// "OnClick 1" opens the first row of the list, here the only game with ann.
		bob.Run("tap OnClick 1");
		Shows(bob, "OverviewPanel", "pulsing m_chatButton");
		bob.Run("tap OnChatButtonClicked");
		Shows(bob, "ChatPanel", "m_label: hello bob");
		bob.Run("tap OnBackButtonClicked");
		Assert.DoesNotContain("pulsing", Shows(bob, "OverviewPanel", ""));
		bob.Run("tap OnBackButtonClicked");
		Assert.DoesNotContain("m_chatBubbleSprite", Shows(bob, "GameListPanel", ""));
	}

	[Fact]
	public void ResigningEndsTheGameOnBothSides()
	{
		TestPlayer ann = Player("resann"), bob = Player("resbob");
		RandomGame(bob, ann);
		ann.Run("tap OnResignButtonClicked", "tap OnResignButtonClicked");
		Shows(ann, "OverviewPanel", "m_statusLabel: You resigned.");
		// Bob's overview only shows the result once he opens the game again from the list.
		bob.Run("tap OnBackButtonClicked", "tap OnClick 1");
		Shows(bob, "OverviewPanel", "m_statusLabel: You won! resann resigned.");
	}

	[Fact]
	public void DecliningAnInvitationEndsItOnBothSides()
	{
		TestPlayer ann = Player("decann"), bob = Player("decbob");
		// The invitee sees the game once its host has played.
		InviteByUsername(ann, "decbob");
		ann.Run("tap OnPlayButtonClicked", "tap OnFinishedButtonClicked", "tap OnSubmitButtonClicked");
		// Pause and resume fetch the game for bob before he opens and declines it.
		bob.Run("pause", "resume", "tap OnClick 1", "tap OnDeclineButtonClicked");
		Assert.Contains("You declined", List(bob, "m_inactiveGameList"));
		ann.Run("tap OnBackButtonClicked", "tap OnClick 1");
		Shows(ann, "OverviewPanel", "m_statusLabel: decbob declined.");
	}

	[Fact]
	public void ARematchStartsANewGameWithTheFinishedGamesPacks()
	{
		TestPlayer ann = Player("remann"), bob = Player("rembob");
		RandomGame(bob, ann);
		// The resign ends the game, and that is what puts the rematch button on the overview.
		ann.Run("tap OnResignButtonClicked", "tap OnResignButtonClicked", "tap OnRematchButtonClicked");
		Shows(ann, "RematchPanel", "Start a new game against rembob?");
		ann.Run("tap OnChooseCategoriesButtonClicked");
		Shows(ann, "ChooseCategoriesPanel", "mark m_checkmark (m_buttons0)");
		ann.Run("tap OnDoneButtonClicked", "tap OnRematchButtonClicked");
		Shows(ann, "OverviewPanel", "m_statusLabel: Your turn!");
		GameServerStandIn.Game rematch = m_server.Server.Games.Last();
		// The player who asked for the rematch is listed first.
		Assert.Equal(new[] { "remann", "rembob" }, rematch.Players.Select(p => p.DisplayName));
		Assert.True(rematch.Active);
	}
}
