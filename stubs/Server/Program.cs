// Stand-in for the game's servers, as a console program: port from the first argument, BUBBLES_SERVER_PORT, or 8765.
using System;
using System.Threading;
using BubblesServer;

static class Program
{
    static int Main(string[] args)
    {
        int port;
        if (!(args.Length > 0 && int.TryParse(args[0], out port)) && !int.TryParse(Environment.GetEnvironmentVariable("BUBBLES_SERVER_PORT"), out port))
            port = 8765;
        using (var server = new GameServer(port, args.Length > 1 ? args[1] : null))
        {
            server.Log = line => Console.WriteLine(line);
            Console.WriteLine("Game server stand-in listening on " + server.BaseAddress + " (conf: " + server.BaseAddress + GameServer.ConfPath + ")");
            Console.WriteLine("Stop with Ctrl+C.");
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            done.Wait();
        }
        return 0;
    }
}
