using System.Collections.Generic;

namespace GalraLio.MyGym.Logic.Rewards
{
    /// <summary>
    /// Gives rewards at once or after their particles land; rewards in flight are kept by id.
    /// </summary>
    public interface IRewarder
    {
        void Prepare();
        void GiveReward(Reward reward);
        void GiveReward(RewardOptions rewardOptions);
        void GiveRewards(params Reward[] rewards);
        void GiveRewards(List<RewardOptions> rewards);
        string SaveDelayReward(Reward reward);
        bool RemoveDelayReward(string id);
        bool TryGiveDelayReward(string id, bool immediately = false);
    }
}
