/*
 * A career-experience reward with a zero amount, an empty prefix and a GiveInternal that does
 * nothing, so granting it changes no state here.
 */
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Modules.Career.Persons.Reward
{
    /// <summary>
    /// Награда типа Опыт карьера
    /// </summary>
    public class CareerExpReward : Logic.Rewards.Reward
    {
        public CareerExpReward() : base(0)
        {
            
        }
        
        /// <inheritdoc />
        public override RewardType Type => RewardType.CareerExp;

        /// <inheritdoc />
        public override string RewardPrefix => "";
        
        /// <inheritdoc />
        protected override void GiveInternal()
        {
            
        }
    }
}
