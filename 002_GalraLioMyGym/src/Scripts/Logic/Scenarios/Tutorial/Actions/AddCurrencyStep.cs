/*
 * Gives the player a currency reward through the injected rewarder. The amount is either fixed or
 * just enough to bring the wallet up to a goal. The amount is worked out once on entry. The step
 * finishes in the same call whether or not anything was given.
 */
using HutongGames.PlayMaker;
using strange.extensions.injector.impl;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.Utils;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class AddCurrencyStep : TutorialStep
    {
        public FsmInt Amount;
        [Tooltip("If chosen, Amount is used as goal amount - if user has 30$ and goal amount is $50, he will be given $20, otherwise - all $50")]
        public bool IsGoalAmount;
        public CurrencyType Currency;
        public bool Particles;

        [Inject]
        public IRewarder Rewarder { get; set; }

        [Inject]
        public IWallet Wallet { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();

            var amount = Amount.Value;
            int finalAmount = amount;
            if (IsGoalAmount)
            {
                int oldAmount = Wallet.GetAmountOf(Currency);
                // Goal mode example: a goal of 50 with 30 in the wallet gives 20. With 60 already
                // held, the difference is -10.
                finalAmount = amount - oldAmount;
            }

            // Zero or negative amounts skip the reward, so goal mode never takes currency away.
            if (finalAmount <= 0)
            {
                Finish();
                return;
            }

            // The reward is tagged with a spending info built from two fixed strings.
            var rewardOptions = new RewardOptions()
            {
                Reward = new CurrencyReward(finalAmount.Of(Currency), new SpendingInfo("Tutorial", "Delivery skip"))
            };

            if (!Particles)
            {
                rewardOptions.Explosion = OptionalPosition.Empty;
                rewardOptions.Particles = OptionalPosition.Empty;
            }
            
            Rewarder.GiveReward(rewardOptions);
            Finish();
        }
    }
}
