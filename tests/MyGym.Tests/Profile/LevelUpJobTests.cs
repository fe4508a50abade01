using Newtonsoft.Json.Linq;
using Xunit;

namespace MyGym.Tests.Profile
{
    /// <summary>
    /// The level-up sequence run from the program's start: a returning player's save holds 20 experience
    /// not yet given, which raises the level at load; the player collects the level-up window's reward and the
    /// sequence goes on to rate-us.
    /// </summary>
    public class LevelUpJobTests
    {
        /// <summary>The returning player's save (the game's own packer) at a level and experience, with a pending
        /// 20 experience reward, the tutorials done (a running tutorial holds rate-us back) and the starter offer
        /// run out (an offer window popping at start would close the level-up window before the player's tap).</summary>
        private static void Raise(GameRun game, int level, int experience)
        {
            game.EditSave(save =>
            {
                save["PlayerProfile"]["data"]["level"] = level;
                save["PlayerProfile"]["data"]["experience"] = experience;
                save["Rewarder"]["DelayRewards"]["exp"] = new JObject { ["$type"] = "GalraLio.MyGym.Logic.Rewards.Data.Types.ExpRewardData, 002_GalraLioMyGym", ["Amount"] = 20 };
                save["TutorialSave"]["finishedTutorials"] = new JArray(GameRun.Tutorials);
                save["SpecialOffers"]["offers"][0]["state"] = "Outdated";
            });
        }

        /// <summary>Level 4's reward (200 coins) is given on the level-up window's collect tap, and the
        /// collected level-up is followed by rate-us, whose rate button opens the store page and reports the rating.</summary>
        [Fact]
        public void RateUsFollowsTheLevelUpAndItsRateButtonOpensTheStore()
        {
            using var game = new GameRun();
            game.Run("--frames 800 --click " + GameRun.AcceptLegal);
            Raise(game, 3, 200);
            var log = game.Run("--frames 750 --click 650:LevelUpView/btnCollect,700:RateUsWindow(Clone)/btnRate");

            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.LevelUp", log);
            Assert.Contains("[Report] level 4, experience 220, coins 500, bucks 10", log);
            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.RateUs", log);
            Assert.Contains("OpenURL: http://play.google.com/store/apps/details?id=", log);
            Assert.Contains("[DevToDev] event RateUS", log);
        }
    }
}
