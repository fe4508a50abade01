/*
 * Converts experience rewards to and from their data form by carrying only the amount across; the
 * registration attribute lets RewardDataFactory create it by reflection when the factory is
 * constructed.
 */
using GalraLio.MyGym.Logic.Rewards.Data.Types;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.Rewards.Data.Converters
{
    [RegisterRewardDataConverter]
    public sealed class ExpRewardDataConverter : RewardDataConverter<ExpReward, ExpRewardData>
    {
        protected override ExpRewardData CreateData(ExpReward reward)
        {
            return new ExpRewardData(reward.Amount);
        }

        protected override ExpReward CreateObject(ExpRewardData rewardData)
        {
            return new ExpReward(rewardData.Amount);
        }
    }
}
