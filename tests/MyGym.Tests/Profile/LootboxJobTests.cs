using Xunit;

namespace MyGym.Tests.Profile
{
    /// <summary>
    /// The lootbox's rule (the paying run is the hot-key run in Modules/ModulesJobTests): the opening window claims the
    /// box only after its open clip's event has revealed the rewards (and 1.5 s more), so an earlier tap pays nothing.
    /// </summary>
    public class LootboxJobTests
    {
        [Fact]
        public void TapBeforeTheRevealClaimsNothing()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 1045 --click " + GameRun.AcceptLegal + ",1000:MiniGameResultWindow(Clone)/BtnClose,1030:LootboxOpeningWindow(Clone)/back --keys 850:KeypadEnter,900:Keypad0,950:Space");

            Assert.Contains("Showing GalraLio.MyGym.Logic.Rewards.Lootboxes.Windows.LootboxOpeningWindowType", log);
            Assert.DoesNotContain("nothing to click", log);
            Assert.DoesNotContain("LootboxOpened", log);
            Assert.Contains("[Report] level 1, experience 0, coins 200, bucks 10", log);
        }
    }
}
