// Stand-in for the game's server: not the real server; answers the endpoints the client calls with plain, consistent
// answers. This file starts it: dotnet run --project stubs/GameServer -- [--port N] [--data DIR]
// (loopback only, port 5180 and the folder "gameserver-data" under the working directory by default).
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = 5180;
            var data = Path.Combine(Environment.CurrentDirectory, "gameserver-data");
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port" && int.TryParse(args[i + 1], out var p) && p > 0 && p < 65536) port = p;
                else if (args[i] == "--data") data = Path.GetFullPath(args[i + 1]);
                else
                {
                    Console.Error.WriteLine("Usage: GameServer [--port N] [--data DIR]");
                    return 2;
                }
            }

            using var server = new StandInServer(port, data) { Log = Console.WriteLine };
            server.Start();
            Console.WriteLine($"Game server stand-in on {server.BaseUrl}/ (data: {data}); Ctrl+C stops it.");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            return 0;
        }
    }
}
