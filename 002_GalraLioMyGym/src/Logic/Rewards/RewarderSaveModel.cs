/*
 * Persisted under the "Rewarder" component; maps GUID ids to the data of rewards still awaiting
 * their particle-delivery callback.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Rewards.Data;

namespace GalraLio.MyGym.Logic.Rewards {
	[SaveComponent("Rewarder")]
	public sealed class RewarderSaveModel : IComponentSave {
		public readonly Dictionary<string, RewardData> DelayRewards = 
			new Dictionary<string, RewardData>();
	}
}
