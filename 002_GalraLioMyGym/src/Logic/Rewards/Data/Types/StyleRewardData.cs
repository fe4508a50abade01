/*
 * Data form of a style reward that holds only its amount.
 */
namespace GalraLio.MyGym.Logic.Rewards.Data.Types
{
    public sealed class StyleRewardData : RewardData
    {
        public StyleRewardData(int amount) : base(amount)
        {
        }
    }
}
