/*
 * A Reward subclass tagged as RewardType.CareerExp, built by passing 0 to the base constructor,
 * with an empty reward prefix.
 */
using GalraLio.MyGym.Logic.Rewards;

namespace GalraLio.MyGym.Modules.Career.Persons
{
    public class CareerExpReward : Logic.Rewards.Reward
    {
        public CareerExpReward() : base(0)
        {
        }

        public override RewardType Type { get { return RewardType.CareerExp; } }
        public override string RewardPrefix { get { return ""; } }
        protected override void GiveInternal()
        {
        }
    }
}
