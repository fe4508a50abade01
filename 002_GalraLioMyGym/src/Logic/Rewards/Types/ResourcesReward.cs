using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Rewards.Types {
	public class ResourcesReward : Reward {
		public readonly SpendingInfo Info;
		public readonly bool Force;
		public readonly bool SkipAnimation;

		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }

		/// <summary>
		/// Info and force are passed to AddResource unchanged. Amount is stored by the base class.
		/// SkipAnimation only marks the reward (offer purchases set it); nothing here reads it.
		/// </summary>
		public ResourcesReward(StorableType type, int amount, 
							   SpendingInfo info = null, bool force = false, bool skipAnimation = false) : base(amount) {
			Resource = type;
			Info = info;
			Force = force;
			SkipAnimation = skipAnimation;
		}

		protected override void GiveInternal() {
			PlayerProfile.AddResource(Resource, Amount, Info, Force);
		}

		public override RewardType Type => RewardType.Resources;
		public StorableType Resource { get; }
	}
}
