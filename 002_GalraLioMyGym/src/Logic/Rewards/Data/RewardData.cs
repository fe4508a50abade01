/*
 * Base for reward data records, holding an amount that stays zero under the parameterless
 * constructor.
 */
namespace GalraLio.MyGym.Logic.Rewards.Data
{
    public abstract class RewardData
    {
        public readonly int Amount;


        protected RewardData(int amount)
        {
            Amount = amount;
        }

        protected RewardData()
        {
        }
    }
}
