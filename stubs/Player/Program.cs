// Stand-in for the Unity player (Unity is not here): the start. Loads the scene and reads typed commands
// (see PlayerSession) from standard input until quit or end of input.
//   dotnet run --project stubs/Player -- --server http://127.0.0.1:PORT/api/1/ --data DIR
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		string server = null;
		string data = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--server") server = args[i + 1];
			else if (args[i] == "--data") data = args[i + 1];
		}

		PlayerSession session = new PlayerSession(server, data);
		Console.Out.Write(session.Run("show"));
		string line;
		while (!session.Quit && (line = Console.In.ReadLine()) != null)
		{
			Console.Out.Write(session.Run(line));
			Console.Out.Flush();
		}
		session.Run("quit");
		return 0;
	}
}
