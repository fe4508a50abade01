using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MyGym.Tests.Saves
{
    /// <summary>
    /// The save and server jobs run from the start: server connection and maintenance (3), autosave (4), save conflict (5)
    /// and the reload after a long pause (6).
    /// </summary>
    public class SaveJobTests
    {
        private static string SaveFile(GameRun game) => Path.Combine(game.Client, "persistent", "savegame.dat");

        [Fact]
        public void UnreachableServerLetsThePlayerPlayOfflineUntilTheRetriedSessionStarts()
        {
            using var game = new GameRun();
            var port = Loopback.FreePort();
            using var server = new StandInServer(port, Path.Combine(game.Root, "late-server"));
            // The server comes up only once the game runs offline and has saved on the device.
            Task.Run(() =>
            {
                for (var waited = 0; !File.Exists(SaveFile(game)) && waited < 600; waited++) Thread.Sleep(100);
                server.Start();
            });

            var log = game.Run($"--frames 2000 --server http://127.0.0.1:{port} --click 300:ModalConfirmWindow/btnConfirm," + GameRun.AcceptLegal);

            Assert.True(log.Contains("Connection status: ConnectionFailed"), log);
            var launched = log.IndexOf("Loading step 'Launching'", StringComparison.Ordinal);
            Assert.True(launched > 0, log);
            Assert.True(log.IndexOf("Profile (User) ID assigned", StringComparison.Ordinal) > launched, log);
        }

        [Fact]
        public void MaintenanceEndingWhileThePlayerPlaysOfflineLetsTheRetriedSessionStart()
        {
            using var game = new GameRun();
            var boot = Path.Combine(game.Root, "server", "boot.json");
            File.WriteAllText(boot, $"{{\"maintenance\": true, \"force_update_to\": \"1.0.0\", \"servers\": {{\"default\": \"http://127.0.0.1:{game.Port}\"}}}}");
            // The maintenance ends once the game runs offline and has saved on the device; a maintenance answer is not kept.
            Task.Run(() =>
            {
                for (var waited = 0; !File.Exists(SaveFile(game)) && waited < 600; waited++) Thread.Sleep(100);
                File.Delete(boot);
            });

            var log = game.Run("--frames 2400 --click 300:ModalConfirmWindow/btnConfirm," + GameRun.AcceptLegal);

            var retried = log.IndexOf("Returning Boot Status ServerMaintenance", StringComparison.Ordinal);
            Assert.True(retried > 0, log);
            Assert.True(log.IndexOf("Profile (User) ID assigned", StringComparison.Ordinal) > retried, log);
        }

        [Fact]
        public void StorageUpgradeIsSavedOnTheDeviceAndUploaded()
        {
            using var game = new GameRun();
            // The save of the launch is uploaded at once; the next upload comes saveGameUploadRate (30 s) later.
            game.Run("--frames 6500 --click " + GameRun.AcceptLegal + ",900:storage,950:btnUpgrade,1000:btnBuy");

            var packer = new SavePacker();
            int CapacityLevel(byte[] save) => packer.Unpack(save).SelectTokens("$..capacityIdx").Single().Value<int>();
            var profile = JsonNode.Parse(File.ReadAllText(Directory.GetFiles(Path.Combine(game.Root, "server", "profiles")).Single()));
            Assert.Equal(1, CapacityLevel(File.ReadAllBytes(SaveFile(game))));
            Assert.Equal(1, CapacityLevel(Convert.FromBase64String((string)profile["Save"])));
        }

        [Fact]
        public void ConflictOfAnOlderButFurtherDeviceSaveWithTheCloudIsSolvedByThePlayer()
        {
            using var game = new GameRun();
            game.Run("--frames 700 --click " + GameRun.AcceptLegal);
            // The device holds progress the cloud never got, in a save older than the cloud's.
            var packer = new SavePacker();
            var device = packer.Unpack(File.ReadAllBytes(SaveFile(game)));
            device["PlayerProfile"]["data"]["experience"] = 7;
            device["header"]["saveDate"] = device["header"]["saveDate"].Value<DateTime>().AddHours(-1);
            File.WriteAllBytes(SaveFile(game), packer.Pack(device));

            // A run that ends while the conflict view waits for the player has no save launched to report.
            Assert.Contains("[Report] no save launched", game.Run("--frames 500"));
            var log = game.Run("--frames 700 --click 400:SaveConflict/btnUseDevice");

            // Launched with the device's save, which only the player's choice in the conflict view can give.
            Assert.True(log.Contains("[Report] level 1, experience 7,"), log);
        }

        [Fact]
        public void PauseLongerThanTheReloadTimeReloadsTheGym()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 1300 --click " + GameRun.AcceptLegal + " --pause 900:601");

            var paused = log.IndexOf("Loading step 'Loading'", StringComparison.Ordinal);
            Assert.True(paused > 0, log);
            Assert.True(log.IndexOf("Loading step 'Launching'", paused, StringComparison.Ordinal) > paused, log);
        }
    }
}
