using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GameServer;

namespace MyGym.Tests
{
    /// <summary>
    /// Runs the game as the start program does, in its own process, against an in-process game-server
    /// stand-in on a free loopback port; the first run of a data folder accepts the terms and the consent
    /// (frames 650 and 750). Returns the game's log.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public const string AcceptLegal = "650:btnAccept,750:btnAccept";
        public readonly string Root = Path.Combine(Path.GetTempPath(), "mygym-run-" + Guid.NewGuid().ToString("N"));
        public readonly int Port;
        private readonly StandInServer server;

        public GameRun()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new StandInServer(Port, Path.Combine(Root, "server"));
            server.Start();
        }

        public string Client => Path.Combine(Root, "client");

        /// <summary>Runs the start program with the given arguments (frames, clicks, keys...) and --report; a
        /// client folder other than Client runs another player against the same server.</summary>
        public string Run(string args, string client = null)
        {
            var start = typeof(MyGym.Start.Program).Assembly.Location;
            var info = new ProcessStartInfo("dotnet", $"\"{start}\" --data \"{client ?? Client}\" --server http://127.0.0.1:{Port} --report {args}")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            using var process = Process.Start(info);
            var log = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return log;
        }

        public void Dispose()
        {
            server.Dispose();
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
        }
    }
}
