using System.Collections;
using System.Linq.Expressions;

// The game server stand-in answering the game's own SocialCoreManager, in-process, each user in its own
// player: sign-up then sign-in, and two users taking the first turns of one game.
public class ServerStandInTests : IClassFixture<ServerFixture>
{
	private const string ANSWERS = "{\"m_answers\":[\"Apple\",\"\"],\"m_timeBonus\":3}";
	private readonly ServerFixture m_server;

	public ServerStandInTests(ServerFixture server)
	{
		m_server = server;
	}

	/// <summary>A player's SocialCoreManager: requests by name, run until answered; their callback's arguments.</summary>
	private sealed class Client
	{
		public readonly TestPlayer Player;
		public readonly dynamic Scm;
		public object[] Answer;

		public Client(string root)
		{
			Player = new TestPlayer(root);
			Scm = Player.Game.GetType("SocialCoreManager").GetMethod("GetInstance").Invoke(null, null);
		}

		/// <summary>Calls METHOD(args..., callback) and returns the status the callback got.</summary>
		public int Request(string method, params object[] args)
		{
			var info = ((object)Scm).GetType().GetMethods().Single(m => m.Name == method && m.GetParameters().Length == args.Length + 1);
			Type callback = info.GetParameters()[args.Length].ParameterType;
			var parameters = callback.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
			var record = Expression.Assign(Expression.Field(Expression.Constant(this), "Answer"),
				Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
			Answer = null;
			info.Invoke((object)Scm, args.Append(Expression.Lambda(callback, record, parameters).Compile()).ToArray());
			Player.Run("wait 0.1");
			return Convert.ToInt32(Answer[0]);
		}

		public dynamic Poll(string gameId)
		{
			Scm.UpdateGameData();
			Player.Run("wait 0.1");
			return Scm.GetGameData().ContainsKey(gameId) ? Scm.GetGameData()[gameId] : null;
		}

		public IList Invite(string username)
		{
			Type invitation = Player.Game.GetType("GameInvitation");
			IList invites = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(invitation));
			invites.Add(invitation.GetMethod("CreateByUsername").Invoke(null, new object[] { username }));
			return invites;
		}
	}

	[Fact]
	public void SignUpSetsAPasswordThenSignInOnAnotherPlayerNeedsIt()
	{
		Client first = new Client(m_server.Root);
		Assert.Equal(0, first.Request("CreateUser", "kim@example.com", null, null, false));
		var user = m_server.Server.FindUser("kim@example.com");
		Assert.Equal(user.UserId, (string)first.Scm.GetLoggedInUserId());
		Assert.Equal(0, first.Request("ChangePassword", null, "secret1"));
		Assert.Equal("secret1", user.Password);
		Assert.Contains((string)first.Scm.GetAuthToken(), user.AuthTokens);

		Client second = new Client(m_server.Root);
		Assert.Equal(101, second.Request("CreateUser", "kim@example.com", null, null, false));
		Assert.Equal(user.UserId, second.Answer[1]);
		Assert.False((bool)second.Scm.IsLoggedIn());
		Assert.Equal(4, second.Request("Login", user.UserId, "wrong", false));
		Assert.False((bool)second.Scm.IsLoggedIn());
		Assert.Equal(0, second.Request("Login", user.UserId, "secret1", false));
		Assert.Equal(user.Username, (string)second.Scm.GetLoggedInUsername());
		Assert.Contains((string)second.Scm.GetAuthToken(), user.AuthTokens);
	}

	[Fact]
	public void TwoUsersTakeTheFirstTurnsAndEachSeesTheOthersMoveAfterPolling()
	{
		Client host = new Client(m_server.Root), guest = new Client(m_server.Root);
		host.Request("CreateUser", "host@example.com", null, null, false);
		guest.Request("CreateUser", "guest@example.com", "guestname", null, false);

		Assert.Equal(0, host.Request("CreateGame", host.Invite("guestname"), new[] { 0 }));
		string gameId = ((dynamic)host.Answer[1]).gameId;
		Assert.Null(guest.Poll(gameId));   // invited only once the host has played

		dynamic hostGame = host.Scm.GetGameData()[gameId];
		Assert.Equal(0, host.Request("TakeTurn", gameId, (int)hostGame.m_turnId, 2, ANSWERS, 0));
		Assert.Equal(1, (int)hostGame.m_wkCurrentGameStep);

		dynamic guestGame = guest.Poll(gameId);
		Assert.Equal(1, (int)guestGame.m_wkCurrentGameStep);
		Assert.Equal("Apple", (string)guestGame.m_wkGameRounds[0].m_theirAnswers[0]);
		Assert.Equal(1, (int)guestGame.m_players[guestGame.m_playerId].m_playerStatus);   // Invited

		Assert.Equal(0, guest.Request("TakeTurn", gameId, (int)guestGame.m_turnId, 2, ANSWERS, 0));
		Assert.Equal(5, (int)guestGame.m_players[guestGame.m_playerId].m_playerStatus);   // TakingTurn: accepted
		Assert.Equal(2, (int)host.Poll(gameId).m_wkCurrentGameStep);
		Assert.Equal(207, host.Request("TakeTurn", gameId, (int)hostGame.m_turnId, 3, "{}", 0));
		Assert.Equal(2, m_server.Server.FindGame(gameId).Step);
	}
}
