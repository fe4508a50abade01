using Xunit;

namespace MyGym.Tests.Juice
{
    /// <summary>
    /// Job 23 from the program's start (see GameRun).
    /// </summary>
    public class JuiceJobTests
    {
        /// <summary>
        /// The juice bar's presenter starts with the scene's fruit trees: at the game's start the logic hands each
        /// tree its state (locked, its unlock level, its fruit), which the tree actors show.
        /// </summary>
        [Fact]
        public void JuiceBarPresenterStartsWithTheFruitTrees()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 850 --click " + GameRun.AcceptLegal);
            Assert.DoesNotContain("PresentationJuiceBarGame.Start()", log);
            Assert.Contains("[Report] juice bar trees: treeApple locked (level 3, fruits 0/5) treeBanana locked (level 3, fruits 0/5)"
                + " treeOrange locked (level 4, fruits 0/4); juice orders 0 of 2 slots, ready 0", log);
        }
    }
}
