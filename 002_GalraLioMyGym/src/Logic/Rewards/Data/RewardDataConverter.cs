/*
 * Adapts a pair of typed create methods to the untyped converter interface: the Can methods test
 * the runtime type, and the untyped Create methods cast with as and forward to the typed
 * overrides.
 */
namespace GalraLio.MyGym.Logic.Rewards.Data
{
    public abstract class RewardDataConverter<TReward, TRewardData> : IRewardDataConverter
        where TReward : Reward
        where TRewardData : RewardData
    {
        protected abstract TRewardData CreateData(TReward reward);

        protected abstract TReward CreateObject(TRewardData rewardData);

        public bool CanConvertData(Reward reward)
        {
            return reward is TReward;
        }

        public RewardData CreateData(Reward reward)
        {
            // A mismatched type makes the as cast pass null to the override, so CanConvertData is
            // meant to be checked first.
            return CreateData(reward as TReward);
        }

        public bool CanConvertObject(RewardData rewardData)
        {
            return rewardData is TRewardData;
        }

        public Reward CreateObject(RewardData rewardData)
        {
            return CreateObject(rewardData as TRewardData);
        }
    }
}
