/*
 * Checks that a lootbox claimed twice pays its coins only once. The Rewarder and the
 * LootboxGenerator are wired through a real strange InjectionBinder. A wallet fake sums every
 * currency added to it, and a visual rewarder fake completes each reward flight at once.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Data;
using GalraLio.MyGym.Logic.Rewards.Lootboxes;
using GalraLio.MyGym.Logic.Serialization;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using Xunit;

namespace MyGym.Tests.Profile
{
    /// <summary>
    /// The profile jobs whose start needs progress a short run does not reach (experience, a lootbox),
    /// through the game's own classes as the gameplay context binds them.
    /// </summary>
    [Collection("DataTables")]
    public class ProfileChainTests
    {
        [Fact]
        public void LootboxClaimedPaysItsCoinsIntoTheWalletOnce()
        {
            // The lambdas capture this local, so it holds the total coins added to the wallet.
            var coins = 0; // the wallet as the rewards reach it
            var wallet = Fake<IWallet>.With((method, args) =>
            {
                // Each Add call adds the amount of its currency argument; any other method returns
                // null.
                if (method == nameof(IWallet.Add)) coins += ((ICurrency) args[0]).Amount;
                return null;
            });
            var binder = new InjectionBinder();
            // The binder is bound to itself, with the wallet, signals and analytics fake, so types
            // resolved through it receive these instances.
            binder.Bind<IInjectionBinder>().ToValue(binder);
            binder.Bind<IWallet>().ToValue(wallet);
            binder.Bind<SaveRequested>().ToValue(new SaveRequested());
            binder.Bind<IAnalytics>().ToValue(Fake<IAnalytics>.With((method, args) => null));
            binder.Bind<UserGainedSomething>().ToValue(new UserGainedSomething());
            binder.Bind<LootboxOpened>().ToValue(new LootboxOpened());
            var rewarder = new Rewarder
            {
                Binder = binder,
                SaveRequested = new SaveRequested(),
                RewardDataFactory = Fake<IRewardDataFactory>.With((method, args) => null),
                // The view with no fly goals: a reward in flight lands at once.
                VisualRewarder = Fake<IVisualRewarder>.With((method, args) =>
                {
                    // Calls the completion callback at once with the reward options, so the reward
                    // lands without waiting.
                    if (method == nameof(IVisualRewarder.GiveRewardWithParticles)) ((Action<RewardOptions>) args[1])((RewardOptions) args[0]);
                    return null;
                }),
            };
            ((IPersistent) rewarder).InitDefaultData();
            var lootbox = new LootboxGenerator { Binder = binder }.Create<MediumLootbox>(false);

            lootbox.Claim(rewarder);
            lootbox.Claim(rewarder);

            // 30 coins after two claims shows that the second claim paid nothing more.
            Assert.Equal(30, coins);
            // No reward is left pending in the serialized delayed rewards after the claims.
            Assert.Empty(rewarder.Serialize().DelayRewards);
        }
    }
}
