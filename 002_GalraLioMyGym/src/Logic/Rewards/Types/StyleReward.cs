/*
 * Reward whose giving only dispatches StyleUpdated; the amount passed to the constructor is stored
 * but not read here.
 */
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Logic.Rewards.Types {
	public class StyleReward : Reward {
		
		[Inject] public StyleUpdated StyleUpdated { get; set; }
		
		protected override void GiveInternal() {
			StyleUpdated.Dispatch();
		}

		public override RewardType Type => RewardType.Style;

		public StyleReward(int amount) : base(amount) { }
	}
}
