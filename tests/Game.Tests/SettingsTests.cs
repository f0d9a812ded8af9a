using GameServer;

// The account and settings jobs, driven as a player types them: change username, e-mail and password, forgot
// password, a refused session, push and sound, suggest a category, how to play and about, the review request.
public class SettingsTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture m_server;

	public SettingsTests(ServerFixture server)
	{
		m_server = server;
	}

	// What SocialCoreManager holds for the session, read with one of its own getters.
	private static object Session(TestPlayer player, string getter)
	{
		// Static finds no property named GetInstance, so it invokes the static method of that
		// name. The getter is called by reflection because the manager's type exists only in this
		// player's load context.
		object manager = player.Static("SocialCoreManager", "GetInstance");
		return manager.GetType().GetMethod(getter).Invoke(manager, null);
	}

	[Fact]
	public void ChangeUsernameRoutesEachAnswerAndShowsItUpdated()
	{
		// The taken name is registered first, so the case-changed "TakenName" below collides with
		// it and gives UsernameUnavailablePanel.
		new TestPlayer(m_server.Root).SignUp("name-taken@example.com", "takenname");
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("name@example.com", "firstname");

		// Tapping change with the field untouched, and again after typing an empty value, keeps
		// the player on the edit panel with no error panel.
		player.Run("tap OnSettingsButtonClicked", "tap OnEditUsernameButtonClicked", "tap OnChangeButtonClicked");
		Assert.Equal("EditUsernamePanel", player.Panel);
		player.Run("type 1 ", "tap OnChangeButtonClicked");
		Assert.Equal("EditUsernamePanel", player.Panel);
		player.Run("type 1 abc", "tap OnChangeButtonClicked");
		Assert.Equal("InvalidUsernamePanel", player.Panel);
		// Both 3 letters and 33 letters are refused, so an accepted name falls between those
		// lengths.
		player.Run("tap OnOkayButtonClicked", "type 1 " + new string('n', 33), "tap OnChangeButtonClicked");
		Assert.Equal("InvalidUsernamePanel", player.Panel);
		player.Run("tap OnOkayButtonClicked", "type 1 TakenName", "tap OnChangeButtonClicked");
		Assert.Equal("UsernameUnavailablePanel", player.Panel);
		Assert.Equal("firstname", Session(player, "GetLoggedInUsername"));

		player.Run("tap OnOkayButtonClicked", "type 1 secondname", "tap OnChangeButtonClicked");
		Assert.StartsWith("panel: SettingsPanel", player.Run("show"));
		// The label first shows the updated marker. After "wait 2" it shows the new name.
		Assert.Contains("m_usernameLabel: [29803E]updated", player.Run("show"));
		Assert.Equal("secondname", Session(player, "GetLoggedInUsername"));
		Assert.Equal("secondname", m_server.Server.FindUser("name@example.com").Username);
		player.Run("wait 2");
		Assert.Contains("m_usernameLabel: secondname", player.Run("show"));
	}

	[Fact]
	public void ChangeEmailRoutesEachAnswerAndShowsItUpdated()
	{
		new TestPlayer(m_server.Root).SignUp("mail-taken@example.com");
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("mail-old@example.com");

		player.Run("tap OnSettingsButtonClicked", "tap OnEditEmailButtonClicked", "type 1 not-an-address", "tap OnChangeButtonClicked");
		Assert.Equal("InvalidEmailPanel", player.Panel);
		player.Run("tap OnOkayButtonClicked", "type 1 mail-taken@example.com", "tap OnChangeButtonClicked");
		Assert.Equal("EmailUnavailablePanel", player.Panel);
		Assert.Equal("mail-old@example.com", Session(player, "GetLoggedInEmailAddress"));

		player.Run("tap OnOkayButtonClicked", "type 1 mail-new@example.com", "tap OnChangeButtonClicked");
		Assert.Contains("m_emailLabel: [29803E]updated", player.Run("show"));
		Assert.Equal("mail-new@example.com", Session(player, "GetLoggedInEmailAddress"));
		// The server's record moved to the new address, so the old one finds no user.
		Assert.Null(m_server.Server.FindUser("mail-old@example.com"));
	}

	[Fact]
	public void ChangePasswordRoutesEachAnswerAndTheNewOneSignsInNextTime()
	{
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("password@example.com");
		// The account has no password yet, so "none" goes in as the current one. The second change
		// then types mismatched new passwords, second2 and second3.
		player.Run("tap OnSettingsButtonClicked", "tap OnEditPasswordButtonClicked", "type 1 none", "type 2 first1", "type 3 first1",
			"tap OnChangeButtonClicked", "tap OnEditPasswordButtonClicked", "type 1 first1", "type 2 second2", "type 3 second3", "tap OnChangeButtonClicked");
		Assert.Equal("MismatchedEditPasswordPanel", player.Panel);
		// Field 3 is retyped to match field 2, so only the wrong current password is left to
		// refuse.
		player.Run("tap OnOkayButtonClicked", "type 1 wrong", "type 3 second2", "tap OnChangeButtonClicked");
		Assert.Equal("IncorrectEditPasswordPanel", player.Panel);
		player.Run("tap OnOkayButtonClicked", "type 1 first1", "type 2 ab", "type 3 ab", "tap OnChangeButtonClicked");
		Assert.Equal("InvalidEditPasswordPanel", player.Panel);

		// Field 1 still holds first1 from the previous try.
		player.Run("tap OnOkayButtonClicked", "type 2 second2", "type 3 second2", "tap OnChangeButtonClicked");
		Assert.Contains("m_passwordLabel: [29803E]updated", player.Run("show"));
		GameServerStandIn.User user = m_server.Server.FindUser("password@example.com");
		// After the change, the server keeps exactly one token, the one this session holds.
		Assert.Equal(new[] { (string)Session(player, "GetAuthToken") }, user.AuthTokens);
		player.Run("quit");

		// The same data path acts as a restart on the same device.
		TestPlayer again = new TestPlayer(m_server.Root, player.DataPath);
		again.SignIn("password@example.com", "second2");
		Assert.Equal("GameListPanel", again.Panel);
	}

	/// <summary>An account made on another device; a new player asks to reset its password.</summary>
	private TestPlayer ForgotPassword(string email)
	{
		// This player has its own data path, so the account comes from another device.
		new TestPlayer(m_server.Root).SignUp(email);
		TestPlayer player = new TestPlayer(m_server.Root);
		player.Run("tap OnEmailButtonClicked", "type 1 " + email, "tap OnPlayButtonClicked", "tap OnForgotPasswordButtonClicked");
		return player;
	}

	[Fact]
	public void ForgotPasswordMailsAPasswordThatSignsIn()
	{
		TestPlayer player = ForgotPassword("forgot@example.com");
		Assert.Equal("ResetPasswordPanel", player.Panel);
		player.Run("tap OnResetButtonClicked");
		Assert.Equal("ResetPasswordSuccessPanel", player.Panel);
		player.Run("tap OnOkayButtonClicked");
		Assert.Equal("EnterPasswordPanel", player.Panel);
		// The password the server stand-in's reset mail gives.
		string mailed = m_server.Server.FindUser("forgot@example.com").Password;
		player.Run("type 1 " + mailed, "tap OnPlayButtonClicked");
		Assert.Equal("GameListPanel", player.Panel);
	}

	[Fact]
	public void AFacebookAccountIsSentToTheFacebookResetPanel()
	{
		TestPlayer player = ForgotPassword("facebook-reset@example.com");
		// The server answers the reset as a Facebook account (status 9).
		m_server.Server.FindUser("facebook-reset@example.com").AccountType = GameServerStandIn.AccountFacebook;
		player.Run("tap OnResetButtonClicked");
		Assert.Equal("ResetPasswordFacebookPanel", player.Panel);

		// Signing in by e-mail to a Facebook account goes there at once.
		TestPlayer other = new TestPlayer(m_server.Root);
		other.Run("tap OnEmailButtonClicked", "type 1 facebook-reset@example.com", "tap OnPlayButtonClicked");
		Assert.Equal("ResetPasswordFacebookPanel", other.Panel);
		other.Run("tap OnOkayButtonClicked");
		Assert.Equal("EnterEmailPanel", other.Panel);
		// The server records no reset request for a Facebook account.
		Assert.DoesNotContain(m_server.Server.FindUser("facebook-reset@example.com").UserId, m_server.Server.PasswordResetRequests);
	}

	[Fact]
	public void ARefusedSessionShowsIncorrectAuthTokenOnTheNextMoveAndOkaySignsOut()
	{
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("expired@example.com");
		// With no tokens left, the server refuses the session's token. Pause and resume, then the
		// next move, meet that refusal.
		m_server.Server.FindUser("expired@example.com").AuthTokens.Clear();
		player.Run("pause", "resume", "tap OnSettingsButtonClicked");
		Assert.Equal("IncorrectAuthTokenPanel", player.Panel);
		Assert.False((bool)Session(player, "IsAuthTokenValid"));
		player.Run("tap OnOkayButtonClicked");
		Assert.Equal("LoginChoicesPanel", player.Panel);
		Assert.False((bool)Session(player, "IsLoggedIn"));
	}

	[Theory]
	[InlineData("tap OnEditUsernameButtonClicked", "type 1 someone")]
	[InlineData("tap OnEditEmailButtonClicked", "type 1 someone@example.com")]
	[InlineData("tap OnEditPasswordButtonClicked", "type 1 old1", "type 2 new1", "type 3 new1")]
	public void EachEditPanelRoutesARefusedSessionToIncorrectAuthToken(params string[] edit)
	{
		string email = edit[0].Substring(4) + "@example.com";
		TestPlayer player = new TestPlayer(m_server.Root).SignUp(email);
		player.Run("tap OnSettingsButtonClicked");
		// The fields are filled before the tokens are cleared, so only the change request meets
		// the refusal.
		player.Run(edit);
		m_server.Server.FindUser(email).AuthTokens.Clear();
		player.Run("tap OnChangeButtonClicked");
		Assert.Equal("IncorrectAuthTokenPanel", player.Panel);
	}

	[Fact]
	public void ANoLongerReachableServerShowsUnableToConnectFromEachSettingsJob()
	{
		// A separate server, so stopping it leaves the fixture's server running.
		GameServerStandIn server = new GameServerStandIn();
		server.Start();
		TestPlayer player = new TestPlayer(server.Root).SignUp("gone@example.com");
		player.Run("tap OnSettingsButtonClicked");
		server.Stop();
		string[][] jobs =
		{
			new[] { "tap OnEditUsernameButtonClicked", "type 1 newname", "tap OnChangeButtonClicked" },
			new[] { "tap OnEditEmailButtonClicked", "type 1 new@example.com", "tap OnChangeButtonClicked" },
			new[] { "tap OnEditPasswordButtonClicked", "type 1 old1", "type 2 new1", "type 3 new1", "tap OnChangeButtonClicked" },
			new[] { "tap OnSuggestCategoryButtonClicked", "type 1 rivers", "tap OnSendButtonClicked" },
			new[] { "tap OnPushNotificationsButtonClicked" },
		};
		foreach (string[] job in jobs)
		{
			player.Run(job);
			Assert.Equal("UnableToConnectPanel", player.Panel);
			// Okay and then back return to the settings panel for the next job.
			player.Run("tap OnOkayButtonClicked", "tap OnBackButtonClicked");
		}
	}

	[Fact]
	public void PushTurnsOffAndOnWithTheServerAndIsKeptPerUser()
	{
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("push@example.com");
		GameServerStandIn.User user = m_server.Server.FindUser("push@example.com");
		// After sign-up, the server holds exactly the token the player wrote to its data path.
		string token = File.ReadAllText(Path.Combine(player.DataPath, "pushwoosh-token.txt")).Trim();
		Assert.Equal(new[] { token }, user.PushTokens);

		player.Run("tap OnSettingsButtonClicked", "tap OnPushNotificationsButtonClicked");
		// Turning push off hides the check mark and empties the server's tokens.
		Assert.DoesNotContain("m_pushCheckSprite", player.Run("show"));
		Assert.Empty(user.PushTokens);
		player.Run("tap OnPushNotificationsButtonClicked");
		Assert.Contains("checked m_pushCheckSprite", player.Run("show"));
		Assert.Equal(new[] { token }, user.PushTokens);

		// Off for this user, then set a password to come back; another user on the device starts with it on.
		player.Run("tap OnPushNotificationsButtonClicked", "tap OnEditPasswordButtonClicked", "type 1 none", "type 2 pushpw", "type 3 pushpw",
			"tap OnChangeButtonClicked", "tap OnSignOutButtonClicked", "tap OnSignOutButtonClicked");
		// A second account on the same device finds push on, while the returning first account
		// finds it still off.
		player.SignUp("push-other@example.com").Run("tap OnSettingsButtonClicked");
		Assert.Contains("checked m_pushCheckSprite", player.Run("show"));
		player.Run("tap OnSignOutButtonClicked", "tap OnSignOutButtonClicked");
		player.SignIn("push@example.com", "pushpw").Run("tap OnSettingsButtonClicked");
		Assert.DoesNotContain("m_pushCheckSprite", player.Run("show"));
		Assert.Empty(user.PushTokens);
	}

	[Fact]
	public void APushReceivedRefreshesTheGames()
	{
		TestPlayer host = new TestPlayer(m_server.Root).SignUp("push-host@example.com", "pushhost");
		host.Run("tap OnStartGameButtonClicked", "tap OnRandomOpponentButtonClicked");
		Assert.Contains("m_theirNameLabel: <Random Opponent>", host.Run("show"));
		new TestPlayer(m_server.Root).SignUp("push-guest@example.com", "pushguest")
			.Run("tap OnStartGameButtonClicked", "tap OnRandomOpponentButtonClicked");

		// The host has not refreshed yet, so it still shows the placeholder after the guest joins.
		Assert.Contains("m_theirNameLabel: <Random Opponent>", host.Run("show"));
		// A push carrying a game id makes the host fetch its games, and the opponent's name
		// appears.
		host.Run("push {\"gameId\":\"1\"}");
		Assert.Contains("m_theirNameLabel: pushguest", host.Run("show"));
	}

	[Fact]
	public void SoundTurnsOffAndStaysOffAfterARestart()
	{
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("sound@example.com");
		player.Run("tap OnSettingsButtonClicked");
		Assert.Contains("checked m_soundCheckSprite", player.Run("show"));
		player.Run("tap OnSoundEffectsButtonClicked", "quit");

		// A different account on the same data path finds sound still off, so the sound setting is
		// kept per device.
		TestPlayer again = new TestPlayer(m_server.Root, player.DataPath).SignUp("sound-again@example.com");
		again.Run("tap OnSettingsButtonClicked");
		Assert.DoesNotContain("m_soundCheckSprite", again.Run("show"));
		again.Run("tap OnSoundEffectsButtonClicked");
		Assert.Contains("checked m_soundCheckSprite", again.Run("show"));
	}

	[Fact]
	public void SuggestCategorySendsOnlyWhatWasTyped()
	{
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("suggest@example.com");
		// A value of only spaces is not sent.
		player.Run("tap OnSettingsButtonClicked", "tap OnSuggestCategoryButtonClicked", "type 1    ", "tap OnSendButtonClicked");
		Assert.Equal("SuggestCategoryPanel", player.Panel);
		Assert.Empty(m_server.Server.SuggestedCategories);
		player.Run("type 1 Famous Bridges", "tap OnSendButtonClicked");
		Assert.Equal("CategorySuggestionSuccessPanel", player.Panel);
		// "Famous Bridges" is stored as "famous bridges".
		Assert.Equal(new[] { "famous bridges" }, m_server.Server.SuggestedCategories);
		player.Run("tap OnOkayButtonClicked");
		// After okay, the suggestion input is empty again.
		Assert.Contains("input 1 m_suggestionInput: \n", player.Run("show"));
	}

	[Fact]
	public void HowToPlayPagesEndOnTheGameListAndAboutGoesBack()
	{
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("howto@example.com");
		// Two taps on next still leave the player on the how-to-play pages.
		player.Run("tap OnHowToPlayButtonClicked", "tap OnNextButtonClicked", "tap OnNextButtonClicked");
		Assert.Equal("HowToPlayPanel", player.Panel);
		player.Run("tap OnFinishedButtonClicked");
		Assert.Equal("GameListPanel", player.Panel);
		player.Run("tap OnSettingsButtonClicked", "tap OnAboutButtonClicked");
		Assert.Equal("AboutCategoricalPanel", player.Panel);
		player.Run("tap OnBackButtonClicked");
		Assert.Equal("SettingsPanel", player.Panel);
	}

	[Fact]
	public void TheGameListAsksForAReview()
	{
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		// The console is process-wide, so output is captured only during sign-up and restored in
		// the finally.
		Console.SetOut(output);
		try
		{
			new TestPlayer(m_server.Root).SignUp("review@example.com");
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Contains("[review] Please rate us!", output.ToString());
	}
}
