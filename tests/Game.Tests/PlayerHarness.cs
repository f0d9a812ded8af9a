using System.Reflection;
using System.Runtime.Loader;
using GameServer;

// Drives the game as the player stand-in does, one player per load context, so that each has its own
// engine, scene and statics (the game's singletons), against one in-process server stand-in.
public sealed class TestPlayer
{
	private static readonly string[] s_isolated = { "Player", "Game", "Engine" };
	private readonly object m_session;
	private readonly MethodInfo m_run;
	public readonly string DataPath;
	public readonly Assembly Game;

	private sealed class Context : AssemblyLoadContext
	{
		public Context() : base(isCollectible: false) { }
		protected override Assembly Load(AssemblyName name)
		{
			return Array.IndexOf(s_isolated, name.Name) >= 0
				? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"))
				: null;
		}
	}

	/// <param name="beforeStart">Runs before the scene loads, e.g. to set this player's stand-in settings (EngineType).</param>
	public TestPlayer(string serverRoot, string dataPath = null, Action<TestPlayer> beforeStart = null)
	{
		DataPath = dataPath ?? Directory.CreateTempSubdirectory("player").FullName;
		Context context = new Context();
		Assembly player = context.LoadFromAssemblyName(new AssemblyName("Player"));
		Game = context.LoadFromAssemblyName(new AssemblyName("Game"));
		beforeStart?.Invoke(this);
		Type sessionType = player.GetType("PlayerSession");
		m_session = Activator.CreateInstance(sessionType, serverRoot, DataPath);
		m_run = sessionType.GetMethod("Run");
	}

	/// <summary>A type of this player's engine stand-in (stubs/Engine), whose statics are this player's own.</summary>
	public Type EngineType(string name)
	{
		return AssemblyLoadContext.GetLoadContext(Game).LoadFromAssemblyName(new AssemblyName("Engine")).GetType(name);
	}

	/// <summary>Runs typed commands; returns the output of the last.</summary>
	public string Run(params string[] commands)
	{
		string output = "";
		foreach (string command in commands)
		{
			output = (string)m_run.Invoke(m_session, new object[] { command });
		}
		return output;
	}

	public string Panel
	{
		get
		{
			string shown = Run("show");
			return shown.Substring("panel: ".Length, shown.IndexOf('\n') - "panel: ".Length);
		}
	}

	/// <summary>The panel on screen (the player's scene object).</summary>
	public object ActivePanel
	{
		get { return m_session.GetType().GetProperty("ActivePanel").GetValue(m_session); }
	}

	/// <summary>Calls a static method, or reads a static property, of a type in this player's context: the
	/// stand-ins' test hooks, e.g. Static("GoogleIAB", "TestMakeNextPurchaseSucceed").</summary>
	public object Static(string typeName, string member)
	{
		Type type = Game.GetType(typeName) ?? EngineType(typeName);
		PropertyInfo property = type.GetProperty(member);
		return property != null ? property.GetValue(null) : type.GetMethod(member).Invoke(null, null);
	}

	/// <summary>Signs up a new e-mail account and lands on the game list.</summary>
	public TestPlayer SignUp(string email, string username = null)
	{
		Run("tap OnEmailButtonClicked", "type 1 " + email, "tap OnPlayButtonClicked");
		if (username != null)
		{
			Run("type 1 " + username, "tap OnChangeButtonClicked");
		}
		else
		{
			Run("tap OnSkipButtonClicked");
		}
		return this;
	}

	/// <summary>Signs in to an e-mail account with its password and lands on the game list.</summary>
	public TestPlayer SignIn(string email, string password)
	{
		Run("tap OnEmailButtonClicked", "type 1 " + email, "tap OnPlayButtonClicked", "type 1 " + password, "tap OnPlayButtonClicked");
		return this;
	}
}

public sealed class ServerFixture : IDisposable
{
	public readonly GameServerStandIn Server = new GameServerStandIn(7);

	public ServerFixture()
	{
		Server.Start();
	}

	public string Root { get { return Server.Root; } }

	public void Dispose()
	{
		Server.Stop();
	}
}
