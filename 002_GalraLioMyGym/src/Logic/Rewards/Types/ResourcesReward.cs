using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Rewards.Types {
	public class ResourcesReward : Reward {
		public readonly SpendingInfo Info;
		public readonly bool Force;

		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }

		/// <summary>
		/// Info and force are passed to AddResource unchanged. Amount is stored by the base class.
		/// </summary>
		public ResourcesReward(StorableType type, int amount, 
							   SpendingInfo info = null, bool force = false) : base(amount) {
			Resource = type;
			Info = info;
			Force = force;
		}

		protected override void GiveInternal() {
			PlayerProfile.AddResource(Resource, Amount, Info, Force);
		}

		public override RewardType Type => RewardType.Resources;
		public StorableType Resource { get; }
	}
}
