namespace GalraLio.MyGym.Logic.Rewards.Data
{
    public interface IRewardDataFactory
    {
        Reward CreateReward(RewardData rewardData);
        RewardData CreateData(Reward reward);
    }
}
