/*
 * Central reward dispatcher. Each reward is injected and then given at once, unless particles are
 * enabled. In that case it is stored in the save model under a GUID and given only when the visual
 * rewarder's particle flight calls back. Those stored entries are what survive a restart:
 * OnGameStarted gives every leftover one without visuals and clears them. The save model is
 * created by InitDefaultData or supplied by Deserialize, and Serialize returns that same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Logic.FacadesBase;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Rewards.Data;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.View.Rewards;

namespace GalraLio.MyGym.Logic.Rewards {
	public sealed class Rewarder : LogicComponent,
		IRewarder,
		IPersistent<RewarderSaveModel> {
		[Inject] public IVisualRewarder VisualRewarder { get; set; }
		[Inject] public IRewardDataFactory RewardDataFactory { private get; set; }

		private RewarderSaveModel _saveModel;

		public override void OnGameStarted(GameStartedData startedData) {
			base.OnGameStarted(startedData);
			if (_saveModel == null)
				return;

			// Copy before clearing, since the loop gives from the copy. Entries whose data can't
			// be rebuilt into a reward are dropped.
			var rewardsForGive = new List<RewardData>(_saveModel.DelayRewards.Values.ToList());
			_saveModel.DelayRewards.Clear();
			foreach (var rewardData in rewardsForGive) {
				var reward = RewardDataFactory.CreateReward(rewardData);
				if (reward == null)
					continue;

				Binder.injector.Inject(reward);
				reward.Give();
			}

			// Persist the emptied dictionary so that restored rewards cannot be given twice.
			SaveRequested.Dispatch(SaveType.OnThisFrame);
		}

		public void GiveReward(Reward reward) {
			GiveRewards(new List<RewardOptions> {
				new RewardOptions {
					Reward = reward
				}
			});
		}

		public void GiveReward(RewardOptions rewardOptions) {
			GiveRewards(new List<RewardOptions> {
				rewardOptions
			});
		}

		public void GiveRewards(params Reward[] rewards) {
			GiveRewards(rewards.Select(reward => new RewardOptions {
				Reward = reward
			}).ToList());
		}

		public void GiveRewards(List<RewardOptions> rewards) {
			foreach (var rewardOptions in rewards) {
				Binder.injector.Inject(rewardOptions.Reward);
				GiveSingleReward(rewardOptions);
			}

			// One popup covers the whole batch, placed at the position of the first
			// particle-enabled option.
			var rewardsWithParticles = rewards.Where(options => options.Particles.Activated).ToList();
			if (rewardsWithParticles.Any())
				VisualRewarder.ShowRewardsPopup(rewardsWithParticles.First().Particles.Position,
					rewardsWithParticles.Select(options => options.Reward).ToArray());
		}

		public string SaveDelayReward(Reward reward) {
			var id = Guid.NewGuid().ToString();
			_saveModel.DelayRewards.Add(id, RewardDataFactory.CreateData(reward));
			SaveRequested.Dispatch(SaveType.OnThisFrame);
			return id;
		}

		public bool RemoveDelayReward(string id) {
			var removed = _saveModel.DelayRewards.Remove(id);
			SaveRequested.Dispatch(SaveType.OnThisFrame);
			return removed;
		}

		public bool TryGiveDelayReward(string id, bool immediately) {
			if (!_saveModel.DelayRewards.TryGetValue(id, out var rewardData))
				return false;
			
			// With immediately false, the reward goes through particles again, so it is saved
			// under a new id before the old entry is removed. With immediately true, both effects
			// are skipped and the reward is given on the spot.
			var rewardOptions = new RewardOptions {
				Reward = RewardDataFactory.CreateReward(rewardData)
			};
			if (immediately) {
				rewardOptions.Particles = OptionalPosition.Empty;
				rewardOptions.Explosion = OptionalPosition.Empty;
			}

			GiveReward(rewardOptions);
			return RemoveDelayReward(id);
		}

		private void GiveSingleReward(RewardOptions rewardOptions) {
			var reward = rewardOptions.Reward;
			
			// The explosion effect is independent of whether particles are shown.
			if (rewardOptions.Explosion.Activated)
				VisualRewarder.ShowParticlesExplosion(reward, rewardOptions.Explosion.Position);

			if (!rewardOptions.Particles.Activated) {
				reward.Give();
				return;
			}

			// Saved before the animation starts, so a reward in flight is not lost if the game
			// stops before the callback.
			rewardOptions.DelayId = SaveDelayReward(rewardOptions.Reward);
			VisualRewarder.GiveRewardWithParticles(rewardOptions, GiveDelayReward);
		}

		private void GiveDelayReward(RewardOptions options) {
			options.Reward.Give();
			RemoveDelayReward(options.DelayId);
		}

		public Priority LoadPriority => Priority.High;
		public void OnPreLoad() { /* nop */ }
		public void OnLoaded(bool success) { /* nop */ }
		public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC) { /* nop */ }
		public void OnLoadSkipped() { /* nop */ }
		public void InitDefaultData() {
			_saveModel = new RewarderSaveModel();
		}

		public RewarderSaveModel Serialize() {
			return _saveModel;
		}

		public bool Deserialize(RewarderSaveModel save) {
			_saveModel = save;
			return true;
		}
	}
}
