/*
 * Registered converter between CareerExpReward and CareerExpRewardData. Neither direction copies
 * any field; each call returns a fresh default instance, since both types carry only a zero
 * amount.
 */
using GalraLio.MyGym.Logic.Rewards.Data;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Modules.Career.Persons.Reward.Data;
using GalraLio.MyGym.Modules.Career.Persons.Reward;

namespace GalraLio.MyGym.Modules.Career.Persons.Reward.Converters
{
    using Logic.Rewards;

    /// <summary>
    /// Конвертер для карьерного опыта из <see cref="Reward"/> в <see cref="RewardData"/> и обратно
    /// </summary>
    [RegisterRewardDataConverter]
    public sealed class CareerExpRewardConverter : RewardDataConverter<CareerExpReward, CareerExpRewardData>
    {
        protected override CareerExpRewardData CreateData(CareerExpReward reward)
        {
            return new CareerExpRewardData();
        }

        protected override CareerExpReward CreateObject(CareerExpRewardData rewardData)
        {
            return new CareerExpReward();
        }
    }
}
