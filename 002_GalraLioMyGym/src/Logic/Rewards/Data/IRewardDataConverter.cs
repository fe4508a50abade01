namespace GalraLio.MyGym.Logic.Rewards.Data
{
    /// <summary>
    /// Turns one kind of reward into its save data and back.
    /// </summary>
    public interface IRewardDataConverter
    {
        bool CanConvertData(Reward reward);
        RewardData CreateData(Reward reward);
        bool CanConvertObject(RewardData rewardData);
        Reward CreateObject(RewardData rewardData);
    }
}
