// The first jobs from the start, driven as a player types them: first start, sign-up, sign-in, resume,
// sign-out, and no server.
public class AccountStartTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Every test in the class shares this one fixture and its server, and each test signs up an
	/// e-mail address that no other test uses.
	/// </summary>
	private readonly ServerFixture m_server;

	public AccountStartTests(ServerFixture server)
	{
		m_server = server;
	}

	[Fact]
	public void FirstStartShowsTheLoginChoices()
	{
		Assert.Equal("LoginChoicesPanel", new TestPlayer(m_server.Root).Panel);
	}

	[Fact]
	public void SignUpByEmailRoutesBadInputAndLandsOnTheGameList()
	{
		// A separate player first claims "takenname", so that the later attempt to choose it
		// reaches UsernameUnavailablePanel.
		new TestPlayer(m_server.Root).SignUp("taken@example.com", "takenname");
		TestPlayer player = new TestPlayer(m_server.Root);

		// "type 1 " leaves the first field empty, and an empty address is turned back through the
		// same InvalidEmailPanel as a malformed one.
		player.Run("tap OnEmailButtonClicked", "type 1 ", "tap OnPlayButtonClicked");
		Assert.Equal("InvalidEmailPanel", player.Panel);
		player.Run("tap OnOkayButtonClicked", "type 1 not-an-address", "tap OnPlayButtonClicked");
		Assert.Equal("InvalidEmailPanel", player.Panel);

		player.Run("tap OnOkayButtonClicked", "type 1 new@example.com", "tap OnPlayButtonClicked");
		string shown = player.Run("show");
		Assert.StartsWith("panel: ChangeInitialUsernamePanel", shown);
		// The server picks the initial username, so the test reads it back from the server's
		// records rather than fixing it, then checks that the panel shows it in parentheses.
		string assigned = m_server.Server.FindUser("new@example.com").Username;
		Assert.Contains("(" + assigned + ")", shown);

		player.Run("type 1 abc", "tap OnChangeButtonClicked");
		Assert.Equal("InvalidUsernamePanel", player.Panel);
		player.Run("tap OnOkayButtonClicked", "type 1 takenname", "tap OnChangeButtonClicked");
		Assert.Equal("UsernameUnavailablePanel", player.Panel);
		player.Run("tap OnOkayButtonClicked", "type 1 newname", "tap OnChangeButtonClicked");
		Assert.Equal("GameListPanel", player.Panel);
		// This checks that the change reached the server's record, not only the screen.
		Assert.Equal("newname", m_server.Server.FindUser("new@example.com").Username);
	}

	[Fact]
	public void SignInNeedsTheRightPassword()
	{
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("signin@example.com");
		// This sets the password to "secret1" through the settings panels. The sign-out button is
		// tapped twice because the first tap opens SignOutPanel and the second confirms it.
		player.Run("tap OnSettingsButtonClicked", "tap OnEditPasswordButtonClicked", "type 1 none", "type 2 secret1", "type 3 secret1",
			"tap OnChangeButtonClicked", "tap OnSignOutButtonClicked", "tap OnSignOutButtonClicked");
		Assert.Equal("LoginChoicesPanel", player.Panel);

		player.Run("tap OnEmailButtonClicked", "type 1 signin@example.com", "tap OnPlayButtonClicked");
		Assert.Equal("EnterPasswordPanel", player.Panel);
		player.Run("type 1 wrong", "tap OnPlayButtonClicked");
		Assert.Equal("IncorrectLoginPasswordPanel", player.Panel);
		player.Run("tap OnOkayButtonClicked", "type 1 secret1", "tap OnPlayButtonClicked");
		Assert.Equal("GameListPanel", player.Panel);
	}

	[Fact]
	public void AStartOnTheSameDataResumesAsTheAccountTypeSays()
	{
		// Quitting ends the first run, so a second player can start on the same data folder.
		TestPlayer first = new TestPlayer(m_server.Root).SignUp("resume@example.com");
		first.Run("quit");
		// An e-mail account goes back to the login choices, which ends the stored session.
		TestPlayer again = new TestPlayer(m_server.Root, first.DataPath);
		Assert.Equal("LoginChoicesPanel", again.Panel);
	}

	[Fact]
	public void SignOutEndsTheSession()
	{
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("signout@example.com");
		player.Run("tap OnSettingsButtonClicked", "tap OnSignOutButtonClicked");
		Assert.Equal("SignOutPanel", player.Panel);
		player.Run("tap OnSignOutButtonClicked");
		Assert.Equal("LoginChoicesPanel", player.Panel);
		player.Run("quit");
		// Quit writes PlayerPrefs.json. After a sign-out, the auth-token key must not appear there
		// with a string value after it.
		Assert.DoesNotContain("SocialCore_authToken\": \"", File.ReadAllText(Path.Combine(player.DataPath, "PlayerPrefs.json")));
	}

	[Fact]
	public void NoServerShowsUnableToConnectAndOkayGoesBack()
	{
		// The test expects no server to listen on this loopback port, so the e-mail lookup fails
		// to connect.
		TestPlayer player = new TestPlayer("http://127.0.0.1:9/api/1/");
		player.Run("tap OnEmailButtonClicked", "type 1 nobody@example.com", "tap OnPlayButtonClicked");
		Assert.Equal("UnableToConnectPanel", player.Panel);
		player.Run("tap OnOkayButtonClicked");
		// Okay goes back to e-mail entry, not to the login choices.
		Assert.Equal("EnterEmailPanel", player.Panel);
	}
}
