/*
 * Multiplies a lootbox's coin reward by a fixed factor, replacing the first coin currency reward
 * with a new one whose amount is the old amount times the multiplier.
 */
using System.Linq;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    public class LootboxCoinsMultiplier : LootboxModifier
    {
        private readonly int multiplier;

        public LootboxCoinsMultiplier(int multiplier)
        {
            this.multiplier = multiplier;
        }

        public override void ApplyTo(Lootbox lootbox)
        {
            var currencyReward = lootbox.Rewards.FirstOrDefault(reward => reward is CurrencyReward coinReward && coinReward.CurrencyType == CurrencyType.Coins);

            // A lootbox without a coin reward is left unchanged.
            if (currencyReward == null)
            {
                return;
            }

            lootbox.Rewards.Remove(currencyReward);
            // For example, 50 coins with a multiplier of 3 become a new 150-coin reward added at
            // the end of the list, with no spending info and not marked in-app.
            lootbox.Rewards.Add(new CurrencyReward((currencyReward.Amount * multiplier).Of<Coins>(), null, false));
        }
    }
}
