using System.IO;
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
    }
}
