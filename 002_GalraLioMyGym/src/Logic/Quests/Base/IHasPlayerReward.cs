using GalraLio.MyGym.Logic.Rewards;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public interface IHasPlayerReward
    {
        Reward PlayerReward { get; }
    }
}
