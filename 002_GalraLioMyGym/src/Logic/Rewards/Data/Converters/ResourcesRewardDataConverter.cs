/*
 * Converts resource rewards to and from their data form: the resource is stored as its id string
 * and resolved again through Storable.AsStorableType when rebuilding, while amount, spending info
 * and the force flag are copied unchanged.
 */
using GalraLio.MyGym.Logic.Rewards.Data.Types;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Rewards.Data.Converters
{
    [RegisterRewardDataConverter]
    public sealed class ResourcesRewardDataConverter : RewardDataConverter<ResourcesReward, ResourcesRewardData>
    {
        protected override ResourcesRewardData CreateData(ResourcesReward reward)
        {
            // A reward with no resource gives a null type id instead of throwing.
            return new ResourcesRewardData(reward.Resource?.Id, reward.Amount, reward.Info, reward.Force);
        }

        protected override ResourcesReward CreateObject(ResourcesRewardData rewardData)
        {
            return new ResourcesReward(Storable.AsStorableType(rewardData.TypeId), rewardData.Amount, rewardData.Info,
                rewardData.Force);
        }
    }
}
