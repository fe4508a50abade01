/*
 * Tracks one visitor quest objective, either an Exercise objective that repeats a single exercise
 * or a Stats objective that collects stat points of one exercise type. Completing steps adds coins
 * and experience into accumulated totals kept in the data, scaled by per-upgrade-level multipliers
 * from the balance tables. The reported rewards are those totals plus a base-rate estimate for the
 * iterations still left. The constructor repairs saved progress whose totals are zero. The class
 * also prices skipping the rest, estimates the extra reward from upgraded equipment, and decides
 * whether equipment serves the objective.
 */
namespace GalraLio.MyGym.Logic.Quests.Visitor
{
	using System;
	using System.Linq;
	using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
	using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
	using GalraLio.MyGym.Logic.Quests.Base;
	using GalraLio.MyGym.Data;
	using GalraLio.MyGym.Data.Estate;
	using GalraLio.MyGym.Data.Estate.Info;
	using GalraLio.MyGym.Data.Quests.Visitor;
	using GalraLio.MyGym.Logic.Currencies;
	using GalraLio.MyGym.Logic.Shop.Items;
	using Newtonsoft.Json;
	using UnityEngine;
	using Debug = GalraLio.Debug;

	/// <summary>
	/// Opt-in serialization writes only members marked for it, and none of the members declared
	/// here are marked.
	/// </summary>
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class VisitorQuestObjectiveLogic : BaseQuestObjectiveLogic<VisitorQuestObjectiveData>
	{
		/// <summary>
		/// Accumulated coins plus the remaining iterations at base rate; no equipment multiplier is
		/// applied to the part still to come.
		/// </summary>
		public override int CoinsReward => GetBaseCoinsReward();

		public override int ExperienceReward => GetBaseExperienceReward();

		public VisitorQuestType Type => data.type;

		public ExerciseType ExerciseType => data.exerciseType;

		public Exercise Exercise => data.exercise;

		/// <summary>
		/// Read only by GetRemainingSkipCost for Exercise objectives, so it must be injected before
		/// that call.
		/// </summary>
		[Inject]
		public ISkipStrategy SkipStrategy { get; set; }

		public VisitorQuestObjectiveLogic(VisitorQuestObjectiveData data) : base(data)
		{
			// Repairs saved progress with iterations done but a zero total. It recomputes both
			// totals at base rate, and if either recomputed value is larger, both are overwritten
			// together. Example: 3 done, exercise coins 10, exp 5, stored coins 0 and exp 15 gives
			// 30 > 0, so the totals become 30 and 15.
			if (data.iterationsDone > 0 && (data.accumulatedCoinsReward == 0 || data.accumulatedExperienceReward == 0))
			{
				var compatCoins = CompatGetRewardCoinsForDoneIterations();
				var compatExperience = CompatGetRewardExpForDoneIterations();
				if (compatCoins > data.accumulatedCoinsReward || compatExperience > data.accumulatedExperienceReward)
				{
					Debug.LogFormat(
						"Fixing Visitor Quest objective accumulated reward. Steps done: {0}, Coins: {1} (was {2}), Experience: {3} (was {4}).",
						IterationsDone, compatCoins, data.accumulatedCoinsReward, compatExperience,
						data.accumulatedExperienceReward);

					data.accumulatedCoinsReward = compatCoins;
					data.accumulatedExperienceReward = compatExperience;
				}
			}
		}

		/// <summary>
		/// Exercise objectives advance one step per call, priced from this objective's exercise,
		/// not from the argument. Stats objectives take the argument's stat for ExerciseType,
		/// capped at IterationsLeft. Example: 5 left, stat 3, balance coin multiplier 2, upgrade
		/// multiplier 1.5 gives floor(3*2*1.5)=9 coins and 3 steps. equipmentUpgradeLevel must be a
		/// valid index into both multiplier arrays.
		/// </summary>
		public void CompleteSteps(Exercise exercise, int equipmentUpgradeLevel)
		{
			if (Completed)
			{
				Debug.LogError("Trying to call CompleteSteps for completed objective ");
				return;
			}

			switch (Type)
			{
				case VisitorQuestType.Exercise:
				{
					data.accumulatedCoinsReward += Mathf.FloorToInt(data.exercise.profits.coins *
						DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[
							equipmentUpgradeLevel]);

					data.accumulatedExperienceReward += Mathf.FloorToInt(data.exercise.profits.exp *
						DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[
							equipmentUpgradeLevel]);

					// Calls the base directly, so the override below does not run and add rewards
					// a second time.
					base.CompleteSteps(1);
					break;
				}
				case VisitorQuestType.Stats:
				{
					// If the stat is zero, or nothing is left, no reward is added and no step is
					// recorded.
					var maxSteps = Mathf.Min(IterationsLeft, exercise.stats.Get(ExerciseType));
					if (maxSteps > 0)
					{
						if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(
							ExerciseType, out var statsObjectiveBalance))
						{
							data.accumulatedCoinsReward += Mathf.FloorToInt(maxSteps * statsObjectiveBalance.coinsRewardMultiplier *
								DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[
									equipmentUpgradeLevel]);
							data.accumulatedExperienceReward += Mathf.FloorToInt(maxSteps * statsObjectiveBalance.experienceRewardMultiplier *
								DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[
									equipmentUpgradeLevel]);
						}
						else
						{
							// Without a balance entry for this exercise type, each step is worth 1
							// before the upgrade multiplier.
							data.accumulatedCoinsReward += Mathf.FloorToInt(maxSteps *
								DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[
									equipmentUpgradeLevel]);
							data.accumulatedExperienceReward += Mathf.FloorToInt(maxSteps *
								DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[
									equipmentUpgradeLevel]);
						}

						base.CompleteSteps(maxSteps);
					}
					break;
				}
				default:
					Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
					break;
			}
		}

		/// <summary>
		/// Same pricing as the overload above, but at upgrade index 0 and with a caller-chosen step
		/// count. Example: Exercise objective, 4 steps requested, 2 left, coins 10, multiplier[0] 1
		/// gives 2 steps and 20 coins.
		/// </summary>
		public override void CompleteSteps(int steps)
		{
			if (Completed)
			{
				Debug.LogError("Trying to call CompleteSteps for completed objective ");
				return;
			}

			// Clamping first keeps rewards from being added for steps beyond the objective's end;
			// zero or negative requests change nothing.
			steps = Math.Min(IterationsLeft, steps);
			if (steps <= 0)
			{
				return;
			}

			switch (Type)
			{
				case VisitorQuestType.Exercise:
				{
					data.accumulatedCoinsReward += Mathf.FloorToInt(steps * data.exercise.profits.coins *
						DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[0]);

					data.accumulatedExperienceReward += Mathf.FloorToInt(steps * data.exercise.profits.exp *
						DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[0]);

					base.CompleteSteps(steps);
					break;
				}
				case VisitorQuestType.Stats:
				{
					if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(
						ExerciseType, out var statsObjectiveBalance))
					{
						data.accumulatedCoinsReward += Mathf.FloorToInt(steps * statsObjectiveBalance.coinsRewardMultiplier *
							DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[0]);
						data.accumulatedExperienceReward += Mathf.FloorToInt(steps * statsObjectiveBalance.experienceRewardMultiplier *
							DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[0]);
					}
					else
					{
						data.accumulatedCoinsReward += Mathf.FloorToInt(steps *
							DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[0]);
						data.accumulatedExperienceReward += Mathf.FloorToInt(steps *
							DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[0]);
					}

					// Goes to the base for the same reason as in the overload, so the override is
					// not re-entered.
					base.CompleteSteps(steps);
					break;
				}
				default:
					Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
					break;
			}
		}

		/// <summary>
		/// For Exercise, the strategy prices one exercise duration and the FitBucks amount is
		/// taken, or 0 if any part is null. For Stats, each remaining iteration costs skipCost.
		/// Example: 4 left at 2.5 gives 10. A Stats objective with no balance entry costs 0.
		/// </summary>
		public int GetRemainingSkipCost(ISkipSettings skipSettings)
		{
			switch (Type)
			{
				case VisitorQuestType.Exercise:
					var itemPrice = SkipStrategy.GetSkipCost(skipSettings, (float) data.exercise.duration.TotalSeconds);
					return itemPrice?.FitBucks()?.Amount ?? 0;
				case VisitorQuestType.Stats:
					if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(
						ExerciseType, out var statsObjectiveBalance))
					{
						return Mathf.FloorToInt(IterationsLeft * statsObjectiveBalance.skipCost);
					}
					break;
				default:
					Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
					break;
			}

			return 0;
		}

		/// <summary>
		/// Equipment that is missing or at upgrade level 0 or below yields zero bonus of both
		/// kinds.
		/// </summary>
		public QuestRewards CalculateEstimatedBonusRewardsForEquipment(IEquipmentInfo equipmentInfo)
		{
			if (equipmentInfo == null || equipmentInfo.upgradeLevel <= 0)
			{
				return new QuestRewards(
					new CurrencyQuestRewardItem<Coins>(0),
					new ExpQuestRewardItem(0)
				);
			}

			return new QuestRewards(
				GetCoinsBonusRewardForEquipment(equipmentInfo),
				GetExperienceBonusRewardForEquipment(equipmentInfo)
			);
		}

		// This method should return true even if Type != VisitorQuestType.Exercise
		public bool CanUseEquipment(EstateType estateType, int tier)
		{
			// Exercise objectives need the estate to list this exercise's id and the given tier to
			// equal the exercise's tier. Stats objectives ignore the tier and need a positive stat
			// of ExerciseType. Unusable equipment or a completed objective always gives false.
			if (estateType.isUsable && !Completed)
			{
				if (Type == VisitorQuestType.Exercise)
				{
					foreach (var exerciseId in estateType.exercisesIds)
					{
						if (exerciseId == Exercise.id && Exercise.tier == tier)
						{
							return true;
						}
					}
				}
				else if (Type == VisitorQuestType.Stats)
				{
					return estateType.stats.Get(ExerciseType) > 0;
				}
			}

			return false;
		}

		/// <summary>
		/// Same as the overload above, except that no tier is compared.
		/// </summary>
		public bool CanUseEquipment(EstateType estateType)
		{
			if (estateType.isUsable && !Completed)
			{
				if (Type == VisitorQuestType.Exercise)
				{
					foreach (var exerciseId in estateType.exercisesIds)
					{
						if (exerciseId == Exercise.id)
						{
							return true;
						}
					}
				}
				else if (Type == VisitorQuestType.Stats)
				{
					return estateType.stats.Get(ExerciseType) > 0;
				}
			}

			return false;
		}



		/// <summary>
		/// Stats example: 4 left, balance multiplier 1.5, accumulated 7 gives 7 + floor(6) = 13.
		/// Without a balance entry, each remaining iteration counts 1.
		/// </summary>
		private int GetBaseCoinsReward()
		{
			switch (Type)
			{
				case VisitorQuestType.Exercise:
					return data.accumulatedCoinsReward + data.exercise.profits.coins * IterationsLeft;
				case VisitorQuestType.Stats:
					if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(
						ExerciseType, out var statsObjectiveBalance))
					{
						return data.accumulatedCoinsReward +
							Mathf.FloorToInt(IterationsLeft * statsObjectiveBalance.coinsRewardMultiplier);
					}
					else
					{
						return data.accumulatedCoinsReward + IterationsLeft;
					}
				default:
					Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
					return 0;
			}
		}

		/// <summary>
		/// Picks the branch by whether Exercise is set before looking at Type, so any objective
		/// carrying an exercise is priced from its profits.
		/// </summary>
		private int GetBaseExperienceReward()
		{
			if (Exercise != null)
			{
				return data.accumulatedExperienceReward + data.exercise.profits.exp * IterationsLeft;
			}
			else if (Type == VisitorQuestType.Stats)
			{
				if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(
					ExerciseType, out var statsObjectiveBalance))
				{
					return data.accumulatedExperienceReward +
						Mathf.FloorToInt(IterationsLeft * statsObjectiveBalance.experienceRewardMultiplier);
				}
				else
				{
					return data.accumulatedExperienceReward + IterationsLeft;
				}
			}

			Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
			return 0;
		}

		/// <summary>
		/// Computes only the share above base rate, from multiplier minus 1 and floored at 0.
		/// Exercise example: coins 10, multiplier 1.5 gives 5 as both bounds. Stats objectives
		/// estimate a range from the equipment's weakest and strongest exercise. The tier argument
		/// 0 does not matter, because the Stats check ignores tier.
		/// </summary>
		private CurrencyQuestRewardItem<Coins> GetCoinsBonusRewardForEquipment(IEquipmentInfo equipmentInfo)
		{
			if (Type == VisitorQuestType.Exercise)
			{
				if (IterationsLeft > 0 && CanUseEquipment(equipmentInfo.estateType, data.exercise.tier))
				{
					var reward = Mathf.FloorToInt(data.exercise.profits.coins * Mathf.Max(0,
						(DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[
							equipmentInfo.upgradeLevel] - 1)));
					return new CurrencyQuestRewardItem<Coins>(0, reward, reward);
				}
			}
			else if (Type == VisitorQuestType.Stats)
			{
				if (IterationsLeft > 0 && CanUseEquipment(equipmentInfo.estateType, 0))
				{
					bool hasSpecificBalance = DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives
						.TryGetValue(
							ExerciseType, out var statsObjectiveBalance);

					// min reward
					var minReward = 0;
					// The lowest stat among the equipment's exercises, capped by what is left.
					// Example: stats 2 and 8, 5 left, multiplier 1.5, balance 2 gives a minimum of
					// floor(2*0.5*2)=2 and a maximum of floor(5*0.5*2)=5.
					var minSteps = Mathf.Min(IterationsLeft,
						equipmentInfo.estateType.exercises.Min(x => x.stats.Get(ExerciseType)));
					if (minSteps > 0)
					{
						minReward = Mathf.FloorToInt(minSteps *
							Mathf.Max(0, (DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[
								equipmentInfo.upgradeLevel] - 1)) * (hasSpecificBalance
								? statsObjectiveBalance.coinsRewardMultiplier
								: 1f));
					}

					// max reward
					var maxReward = 0;
					var maxSteps = Mathf.Min(IterationsLeft,
						equipmentInfo.estateType.exercises.Max(x => x.stats.Get(ExerciseType)));
					if (maxSteps > 0)
					{
						maxReward = Mathf.FloorToInt(maxSteps *
							Mathf.Max(0, (DataTables.instance.balanceData.Equipment.Upgrades.coinsRewardMultipliers[
								equipmentInfo.upgradeLevel] - 1)) * (hasSpecificBalance
								? statsObjectiveBalance.coinsRewardMultiplier
								: 1f));
					}

					return new CurrencyQuestRewardItem<Coins>(0, minReward, maxReward);
				}
			}
			else
			{
				Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
			}

			// Reached when the objective has nothing left, the equipment does not apply, or the
			// type is unknown.
			return new CurrencyQuestRewardItem<Coins>(0);
		}

		/// <summary>
		/// Mirrors the coin bonus, using the experience multipliers and experienceRewardMultiplier.
		/// </summary>
		private ExpQuestRewardItem GetExperienceBonusRewardForEquipment(IEquipmentInfo equipmentInfo)
		{
			if (Type == VisitorQuestType.Exercise)
			{
				if (IterationsLeft > 0 && CanUseEquipment(equipmentInfo.estateType, data.exercise.tier))
				{
					var reward = Mathf.FloorToInt(data.exercise.profits.exp * Mathf.Max(0,
						(DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[
							equipmentInfo.upgradeLevel] - 1)));
					return new ExpQuestRewardItem(0, reward, reward);
				}
			}
			else if (Type == VisitorQuestType.Stats)
			{
				if (IterationsLeft > 0 && CanUseEquipment(equipmentInfo.estateType, 0))
				{
					bool hasSpecificBalance = DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives
						.TryGetValue(
							ExerciseType, out var statsObjectiveBalance);

					// min reward
					var minReward = 0;
					// Weakest exercise on the equipment, capped by the iterations left, as on the
					// coin side.
					var minSteps = Mathf.Min(IterationsLeft,
						equipmentInfo.estateType.exercises.Min(x => x.stats.Get(ExerciseType)));
					if (minSteps > 0)
					{
						minReward = Mathf.FloorToInt(minSteps *
							Mathf.Max(0, (DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[
								equipmentInfo.upgradeLevel] - 1)) * (hasSpecificBalance
								? statsObjectiveBalance.experienceRewardMultiplier
								: 1f));
					}

					// max reward
					var maxReward = 0;
					var maxSteps = Mathf.Min(IterationsLeft,
						equipmentInfo.estateType.exercises.Max(x => x.stats.Get(ExerciseType)));
					if (maxSteps > 0)
					{
						maxReward = Mathf.FloorToInt(maxSteps *
							Mathf.Max(0, (DataTables.instance.balanceData.Equipment.Upgrades.experienceRewardMultipliers[
								equipmentInfo.upgradeLevel] - 1)) * (hasSpecificBalance
								? statsObjectiveBalance.experienceRewardMultiplier
								: 1f));
					}

					return new ExpQuestRewardItem(0, minReward, maxReward);
				}
			}
			else
			{
				Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
			}

			return new ExpQuestRewardItem(0);
		}

		/// <summary>
		/// Base-rate coins for the iterations already done, with no upgrade multipliers; only the
		/// constructor's repair uses it.
		/// </summary>
		private int CompatGetRewardCoinsForDoneIterations()
		{
			switch (Type)
			{
				case VisitorQuestType.Exercise:
					return data.exercise.profits.coins * IterationsDone;
				case VisitorQuestType.Stats:
					if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(
						ExerciseType, out var statsObjectiveBalance))
					{
						return Mathf.FloorToInt(IterationsDone * statsObjectiveBalance.coinsRewardMultiplier);
					}
					else
					{
						return IterationsDone;
					}
				default:
					Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
					return 0;
			}
		}

		/// <summary>
		/// Experience counterpart of the coin value above. Like GetBaseExperienceReward, it checks
		/// for an exercise before looking at Type.
		/// </summary>
		private int CompatGetRewardExpForDoneIterations()
		{
			if (Exercise != null)
			{
				return data.exercise.profits.exp * IterationsDone;
			}
			else if (Type == VisitorQuestType.Stats)
			{
				if (DataTables.instance.balanceData.Quests.VisitorQuests.StatsObjectives.TryGetValue(
					ExerciseType, out var statsObjectiveBalance))
				{
					return Mathf.FloorToInt(IterationsDone * statsObjectiveBalance.experienceRewardMultiplier);
				}
				else
				{
					return IterationsDone;
				}
			}

			Debug.LogError("VisitorQuestObjectiveLogic : wrong quest type");
			return 0;
		}
	}
}
