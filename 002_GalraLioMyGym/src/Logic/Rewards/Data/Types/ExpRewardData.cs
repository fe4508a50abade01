/*
 * Data form of an experience reward that holds only its amount.
 */
namespace GalraLio.MyGym.Logic.Rewards.Data.Types
{
    public sealed class ExpRewardData : RewardData
    {
        public ExpRewardData(int amount) : base(amount)
        {
        }
    }
}
