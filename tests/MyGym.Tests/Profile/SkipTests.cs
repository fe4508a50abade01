/*
 * Gives a wallet 10 FitBucks, prices a 600-second skip through DefaultSkipStrategy, and expects
 * the skip to fail and leave the balance untouched. The fake account factory builds a real Account
 * from the currency and amount it is asked for, so the wallet holds a working balance.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using Xunit;

namespace MyGym.Tests.Profile
{
    public class SkipTests
    {
        [Fact]
        public void SkipWithTooFewBucksFailsAndSpendsNothing()
        {
            var wallet = new Wallet
            {
                SaveRequested = new SaveRequested(),
                AccountFactory = Fake<IAccountFactory>.With((method, args) =>
                    new Account((CurrencyType) args[0], (int) args[1]) { AccountValueChanged = new AccountValueChanged() }),
            };
            wallet.Add(new FitBucks(10));
            var profile = new LogicPlayerProfileGame { Wallet = wallet, Storage = Fake<IStorage>.With((method, args) => true) };
            var strategy = new DefaultSkipStrategy { PlayerProfile = profile };
            // 600 s left at 60 per minute costs floor(sqrt(600)) = 24 bucks.
            var settings = new CustomSkipSettings { SkipRatio = 1f, SkipCostPerMinute = 60f };

            // Blocks on the task's result on the test thread, with no frame loop running.
            var result = strategy.TrySkipAsync(settings, 600f, "Test").Result;

            // 24 is more than the 10 held, so the cost cannot be paid and Failed follows.
            Assert.Equal(24, strategy.GetSkipCost(settings, 600f).FitBucks().Amount);
            Assert.Equal(SkipResult.Failed, result);
            Assert.Equal(10, wallet.GetAmountOf(CurrencyType.FitBucks));
        }
    }
}
