/*
 * Experience reward that, on a level-up, sends a tutorial step analytics event for reaching level
 * 3, 4 or 5.
 */
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.Logic.Rewards.Types {
	public class ExpReward : Reward {

		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }

		public override RewardType Type => RewardType.Exp;

		public ExpReward(int amount) : base(amount) { }

		protected override void GiveInternal() {
			var prevLevel = PlayerProfile.level;
			PlayerProfile.AddExperience(Amount);
			var newLevel = PlayerProfile.level;
			// Only the final level is checked, so jumping from level 2 to 4 reports step 24 but
			// not step 16.
			if (newLevel > prevLevel) {
				SendAnalyticsEvents(newLevel);
			}
		}

		private void SendAnalyticsEvents(int newLevel) {
			switch (newLevel) {
				case 3:
					Analytics.TutorialStepEvent(16);
					break;
				case 4:
					Analytics.TutorialStepEvent(24);
					break;
				case 5:
					Analytics.TutorialStepEvent(31);
					break;
			}
		}
	}
}
