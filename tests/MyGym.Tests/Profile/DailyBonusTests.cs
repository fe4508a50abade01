/*
 * Fills DataTables with 28 level-1 daily bonus days, each one box of 50 coins. It builds
 * DailyBonusLogic with fakes that count AddPriceAsReward calls, then claims the current day twice.
 * The IPersistent calls bring the logic to a default state with no loaded save before any claim.
 * The test expects exactly one payout and the bonus no longer available.
 */
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.DailyBonus;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.DailyBonus;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Storables;
using Xunit;

namespace MyGym.Tests.Profile
{
    /// <summary>
    /// The collection runs serially with the other tests that write the static DataTables.instance,
    /// so they don't overwrite each other's tables.
    /// </summary>
    [Collection("DataTables")]
    public class DailyBonusTests
    {
        [Fact]
        public void DailyBonusClaimedTwiceInADayPaysOnce()
        {
            // 28 level-1 days, each a box of 50 coins.
            var days = Enumerable.Range(0, 28).Select(i => new DailyBonusDay
            {
                dayIdx = i,
                level = 1,
                boxes = { new DailyBonusBox { rewards = new Parser().ParseStringToObjects<DailyBonusReward>(
                    "boxId,dropRate,countMin,countMax,reward\n1,1,50,50,Coins\n") } },
            }).ToArray();
            // dailyBonusDays is set by reflection on the shared instance, and the value stays
            // there after the test.
            typeof(DataTables).GetProperty(nameof(DataTables.dailyBonusDays)).SetValue(DataTables.instance, days);

            var paid = 0;
            var bonus = new DailyBonusLogic
            {
                PlayerProfile = Fake<IPlayerProfileManager>.With((method, args) =>
                {
                    if (method == nameof(IPlayerProfileManager.AddPriceAsReward)) paid++;
                    // Level queries answer 1, matching the level of the days; every other call
                    // returns null.
                    return method == "get_level" ? (object) 1 : null;
                }),
                Storage = Fake<IStorage>.With((method, args) => true),
                Analytics = Fake<IAnalytics>.With((method, args) => null),
                SaveRequested = new SaveRequested(),
                NewDayStarted = new NewDayStarted(),
            };
            // Default data, pre-load, then load skipped, in this order, so the logic starts as if
            // no save had been loaded.
            var persistent = (IPersistent) bonus;
            persistent.InitDefaultData();
            persistent.OnPreLoad();
            persistent.OnLoadSkipped();

            bonus.Unlock(bonus.currentDay);
            // The second claim of the same day must pay nothing.
            bonus.Unlock(bonus.currentDay);

            Assert.Equal(1, paid);
            Assert.False(bonus.IsAvailable());
            bonus.Destroy(); // leaves the static level-up event
        }
    }
}
