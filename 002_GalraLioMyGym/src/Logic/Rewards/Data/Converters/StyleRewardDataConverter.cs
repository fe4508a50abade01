/*
 * Converts style rewards to and from their data form by carrying only the amount; the registration
 * attribute lets RewardDataFactory create it by reflection when the factory is constructed.
 */
using GalraLio.MyGym.Logic.Rewards.Data.Types;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.Rewards.Data.Converters
{
    [RegisterRewardDataConverter]
    public sealed class StyleRewardDataConverter : RewardDataConverter<StyleReward, StyleRewardData>
    {
        protected override StyleRewardData CreateData(StyleReward reward)
        {
            return new StyleRewardData(reward.Amount);
        }

        protected override StyleReward CreateObject(StyleRewardData rewardData)
        {
            return new StyleReward(rewardData.Amount);
        }
    }
}
