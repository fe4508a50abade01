using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace MyGym.Tests.Start
{
    /// <summary>
    /// Starts the game as the start program does, in its own process, against the game-server
    /// stand-in: a first run with no save, then a second run on the same data folder.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FirstRunStartsWithTheInitialSaveAndTheSecondFindsIt()
        {
            using var game = new GameRun();

            // First run: a fresh initial save, no download; the game launches and saves locally
            // and to the server.
            var first = game.Run("--frames 600");
            Assert.Contains("Loading step 'Launching'", first);
            Assert.DoesNotContain("Loading step 'Downloaded'", first);
            Assert.True(File.Exists(Path.Combine(game.Client, "persistent", "savegame.dat")), first);
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(game.Root, "server", "profiles")));

            // Second run: the returning player's save is read back before the game launches.
            var second = game.Run("--frames 600");
            Assert.Contains("Loading step 'Downloaded'", second);
            Assert.Contains("Loading step 'Launching'", second);
        }

        [Fact]
        public void AKeyGivenAgainCountsAgain()
        {
            // The back button at each press closes the window open: the storage window, then Settings.
            using var game = new GameRun();
            var log = game.Run("--frames 1100 --click " + GameRun.AcceptLegal + ",850:storage,950:HUD/settings --keys 900:Escape,1000:Escape");
            var storage = log.IndexOf("on show GalraLio.MyGym.View.UI.WindowTypes.Storage", StringComparison.Ordinal);
            Assert.True(storage > 0, log);
            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.Settings", log);
            Assert.Equal(2, Regex.Matches(log.Substring(storage), "on show GalraLio.MyGym.View.UI.WindowTypes.NoWindow").Count);
        }
    }
}
