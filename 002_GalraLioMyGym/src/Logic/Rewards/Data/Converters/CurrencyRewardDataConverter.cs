/*
 * Converts currency rewards to and from their data form, copying currency, spending info and the
 * in-app flag one to one; the registration attribute lets RewardDataFactory find and create it by
 * reflection when the factory is constructed.
 */
using GalraLio.MyGym.Logic.Rewards.Data.Types;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.Rewards.Data.Converters
{
    [RegisterRewardDataConverter]
    public sealed class CurrencyRewardDataConverter : RewardDataConverter<CurrencyReward, CurrencyRewardData>
    {
        protected override CurrencyRewardData CreateData(CurrencyReward reward)
        {
            return new CurrencyRewardData(reward.Currency, reward.SpendingInfo, reward.IsInApp);
        }

        protected override CurrencyReward CreateObject(CurrencyRewardData rewardData)
        {
            return new CurrencyReward(rewardData.Currency, rewardData.SpendingInfo, rewardData.IsInApp);
        }
    }
}
