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

        /// <summary>Job 21: level 3 unlocks the pull-up bar, the capacity and the Club's expand; its reward (200 coins,
        /// one Cement, one Saw) is given on the collect tap. Level 3 is below the rate-us level (4).</summary>
        [Fact]
        public void LevelUpWindowShowsTheUnlocksAndItsCollectGivesTheReward()
        {
            using var game = new GameRun();
            game.Run("--frames 800 --click " + GameRun.AcceptLegal);
            Raise(game, 2, 90);
            var log = game.Run("--frames 750 --click 650:LevelUpView/btnCollect");

            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.LevelUp", log);
            Assert.Contains("[Report] level-up window: level 3, unlocks [icon, Capacity, Expand], rewards [Coins 200,", log);
            Assert.Contains("[Report] level 3, experience 110, coins 400, bucks 10", log);
            Assert.Contains("[Report] storage 2/50: Cement=1 Saw=1", log);
            Assert.DoesNotContain("WindowTypes.RateUs", log);
        }

        /// <summary>Job 40: at level 4 the collected level-up is followed by rate-us, whose rate button opens the
        /// store page and reports the rating.</summary>
        [Fact]
        public void RateUsFollowsTheLevelUpAndItsRateButtonOpensTheStore()
        {
            using var game = new GameRun();
            game.Run("--frames 800 --click " + GameRun.AcceptLegal);
            Raise(game, 3, 200);
            var log = game.Run("--frames 750 --click 650:LevelUpView/btnCollect,700:RateUsWindow(Clone)/btnRate");

            Assert.Contains("[Report] level 4, experience 220, coins 500, bucks 10", log);
            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.RateUs", log);
            Assert.Contains("OpenURL: http://play.google.com/store/apps/details?id=", log);
            Assert.Contains("[DevToDev] event RateUS", log);
        }
    }
}
