using System.Text.RegularExpressions;
using Xunit;

namespace MyGym.Tests.Profile
{
    /// <summary>The profile jobs run from the start program: the player's taps and the state they leave.</summary>
    public class ProfileJobTests
    {
        [Fact]
        public void DailyBonusTileOfTheDayPaysItsCoins()
        {
            using var game = new GameRun();
            game.Run("--frames 800 --click " + GameRun.AcceptLegal); // the first run: the calendar is made on the next load
            var log = game.Run("--frames 1100 --click 900:dailyBonus,1000:item_0");
            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.DailyBonus", log);
            var paid = Regex.Match(log, @"DailyBonusComplete \(Level=1, Reward=CoinsOnly, Amount=(\d+)\)"); // day 1: 20..40 coins
            Assert.True(paid.Success, log);
            Assert.Contains($"[Report] level 1, experience 0, coins {200 + int.Parse(paid.Groups[1].Value)}, bucks 10", log);
            Assert.Contains("[Report] daily bonus: day 1, claimed today True", log);
        }

        [Fact]
        public void RankAchievementOfABoughtEquipmentIsClaimedInTheHq()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 1450 --click " + GameRun.AcceptLegal + ",900:shop,1000:btnEquipment,1100:item0/btnBuy,1200:placementConfirm"
                + ",1300:hq,1350:achievements,1400:items/item_1/btnClaim");
            Assert.Contains("Going to report achievement id rank2, type BuyEquip", log);
            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.HQ", log);
            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.RankAchievements", log);
            Assert.Contains("[Report] level 1, experience 0, coins 100, bucks 15", log); // the task's 5 bucks
            Assert.Contains("rank achievements: 1 of 3 claimed", log);
        }

        [Fact]
        public void SkipPanelFinishesTheAssemblyOfABoughtEquipment()
        {
            using var game = new GameRun();
            // The bought equipment's id follows the scene's three static ones (the plant, the rowing machine, the juice bar stool).
            var log = game.Run("--frames 1400 --click \"" + GameRun.AcceptLegal + ",900:shop,1000:btnEquipment,1100:item0/btnBuy,1200:placementConfirm"
                + ",1300:E:3 equipTreadmill,1350:skipPanel/SkipBtn\"");
            Assert.Contains("event Equipment Select (Equipment Name=equipTreadmill)", log);
            // Assembly takes longer than the run: only the skip makes it Idle; its few seconds left are under the free threshold.
            Assert.Contains("[Report] equipment 3 equipTreadmill in Club at 1:1: Idle", log);
            Assert.Contains("[Report] level 1, experience 0, coins 100, bucks 10", log);
        }
    }
}
