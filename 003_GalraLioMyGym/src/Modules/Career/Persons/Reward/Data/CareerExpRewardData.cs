using GalraLio.MyGym.Logic.Rewards.Data;

namespace GalraLio.MyGym.Modules.Career.Persons.Reward.Data
{
	/// <summary>
	/// Данные опыта карьеры в <see cref="RewardData"/>
	/// </summary>
	public sealed class CareerExpRewardData : RewardData
	{
		/// <summary>
		/// The amount is always zero, matching CareerExpReward.
		/// </summary>
		public CareerExpRewardData() : base(0)
		{
		}
	}
}
