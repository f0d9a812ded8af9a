// Stand-in for the game's server, run on its own: `dotnet run --project stubs/Server -- PORT` (0 or no
// PORT = a free port) prints the API root (http://127.0.0.1:PORT/api/1/) and serves until it is killed
// (Ctrl+C, SIGTERM) or, when its standard input is a pipe, until that pipe closes. FACEBOOK_STANDIN_FILE names
// the Facebook stand-in's users file, as for the player (see GameServerStandIn.FacebookUsersFile).

namespace GameServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 0;
            if (args.Length > 0 && (!int.TryParse(args[0], out port) || port < 0 || port > 65535))
            {
                Console.Error.WriteLine("usage: Server [PORT]");
                return 2;
            }
            using var server = new GameServerStandIn();
            server.Start(port);
            Console.WriteLine(server.Root);
            Console.Out.Flush();

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            if (StdinIsPipe())
                new Thread(() => { try { while (Console.In.ReadLine() != null) { } } catch (IOException) { } stop.Set(); }) { IsBackground = true }.Start();
            stop.Wait();
            server.Stop();
            return 0;
        }

        // Standard input from /dev/null or a terminal does not stop the server; a pipe's end does.
        static bool StdinIsPipe()
        {
            try { return (File.ResolveLinkTarget("/proc/self/fd/0", false)?.FullName ?? "").Contains("pipe:"); }
            catch (Exception) { return false; }
        }
    }
}
