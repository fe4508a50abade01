using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GameServer;
using Xunit;

namespace MyGym.Tests.Start
{
    /// <summary>
    /// Starts the game as the start program does, in its own process, against the game-server
    /// stand-in: a first run with no save, then a second run on the same data folder.
    /// </summary>
    public class StartTests
    {
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static string RunGame(string data, int port)
        {
            var start = typeof(MyGym.Start.Program).Assembly.Location;
            var info = new ProcessStartInfo("dotnet", $"\"{start}\" --frames 600 --data \"{data}\" --server http://127.0.0.1:{port}")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            using var process = Process.Start(info);
            var log = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return log;
        }

        [Fact]
        public void FirstRunStartsWithTheInitialSaveAndTheSecondFindsIt()
        {
            var port = FreePort();
            var root = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                using var server = new StandInServer(port, Path.Combine(root, "server"));
                server.Start();

                // First run: a fresh initial save, no download; the game launches and saves locally
                // and to the server.
                var first = RunGame(Path.Combine(root, "client"), port);
                Assert.Contains("Loading step 'Launching'", first);
                Assert.DoesNotContain("Loading step 'Downloaded'", first);
                Assert.True(File.Exists(Path.Combine(root, "client", "persistent", "savegame.dat")), first);
                Assert.NotEmpty(Directory.GetFiles(Path.Combine(root, "server", "profiles")));

                // Second run: the returning player's save is read back before the game launches.
                var second = RunGame(Path.Combine(root, "client"), port);
                Assert.Contains("Loading step 'Downloaded'", second);
                Assert.Contains("Loading step 'Launching'", second);
            }
            finally
            {
                if (Directory.Exists(root)) Directory.Delete(root, true);
            }
        }
    }
}
