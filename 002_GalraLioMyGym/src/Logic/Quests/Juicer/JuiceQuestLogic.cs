/*
 * Models a juice quest made of at most four objectives, each naming a juice, an amount, drink
 * seconds and exercise ids. The quest's order is a resources-only cost built by adding each
 * objective's juice and amount. Total drink time is the sum over all objectives, and both exercise
 * ids come from the first objective. Readiness is decided by the CanSpend callback the owner
 * passes in, called with that order. The reward starts from the base coins and experience and then
 * passes through each modifier in turn.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.Juicer
{
    public class JuiceQuestLogic : BaseQuestLogicWithObjectives<JuiceQuestLogic, JuiceQuestData, JuiceQuestObjectiveLogic, JuiceQuestObjectiveData>
    {
        /// <summary>
        /// Supplied by the owner. IsReadyToComplete calls it with the current order, and the second
        /// argument is always false there.
        /// </summary>
        private Func<Cost, bool, bool> CanSpend;
        /// <summary>
        /// Remove hands this quest to the callback, so taking it out of any collection is the
        /// owner's job.
        /// </summary>
        private Action<JuiceQuestLogic> RemoveQuest;

        public int JuicerId => data.juicerId;
        public Cost Order => GetOrder();
        public float DrinkSeconds => GetDrinkSeconds();
        public int ExerciseId => GetExerciseId();
        public int ExerciseCompleteId => GetExerciseCompleteId();
        public bool ReadyToComplete => IsReadyToComplete();

		/// <summary>
		/// Recomputed on each read, so a modifier sees the quest's state at the moment Reward is
		/// read.
		/// </summary>
		public override QuestRewards Reward =>
			// Base Reward.
			ApplyBonusesToObjectiveReward(new QuestRewards(GetBaseCoinsReward(), GetBaseExperienceReward()));

        /// <summary>
        /// Starts as an empty array so the modifier loop does nothing when no modifiers are given.
        /// </summary>
        private readonly IQuestRewardModifier<JuiceQuestLogic>[] rewardModifiers = new IQuestRewardModifier<JuiceQuestLogic>[0];

		public JuiceQuestLogic(JuiceQuestData juiceQuestData, Func<Cost, bool, bool> CanSpend, Action<JuiceQuestLogic> RemoveQuest, IQuestRewardModifier<JuiceQuestLogic>[] modifiers)
            : base(juiceQuestData)
        {
            this.CanSpend = CanSpend;
            this.RemoveQuest = RemoveQuest;            
            // A null argument keeps the empty default, so ApplyBonusesToObjectiveReward never
            // loops over null.
            if (modifiers != null)
            {
                this.rewardModifiers = modifiers;   
            }
        }

        public JuiceQuestLogic(JuiceQuestData juiceQuestData, JuiceQuestObjectiveData[] objectivesData, Func<Cost, bool, bool> CanSpend, Action<JuiceQuestLogic> RemoveQuest, IQuestRewardModifier<JuiceQuestLogic>[] modifiers)
            : this(juiceQuestData, CanSpend, RemoveQuest, modifiers)
        {
            // Null data adds no objectives and skips the count check.
            if (objectivesData == null)
            {
                return;
            }

            if (this.objectives != null)
            {
                // Caps construction at four objectives. For example, with 6 entries the first 4
                // are added and an error is logged.
                var count = Mathf.Min(objectivesData.Length, 4);

                for (int i = 0; i < count; i++)
                {
                    var objective = new JuiceQuestObjectiveLogic(objectivesData[i]);
                    AddObjective(objective);
                }

                if (objectivesData.Length > 4)
                {
                    Debug.LogErrorFormat("JuiceQuestLogic : trying to construct with {0} objectives", objectivesData.Length);
                }
            }
        }

        #region Logic
        /// <summary>
        /// Trying to add more than 4 objectives logs warning and do nothing.
        /// </summary>
        public virtual void AddObjective(JuiceQuestObjectiveData data)
        {
            // Uses the same limit of four as the constructor, checked against the objectives
            // already held.
            if (this.Objectives.Count < 4)
            {
                var obj = new JuiceQuestObjectiveLogic(data);
                AddObjective(obj);
            }
            else
            {
                Debug.LogWarningFormat("JuiceQuestLogic : trying to add more than 4 objectives");
            }
        }

        public void Remove()
        {
            this.RemoveQuest(this);
        }
        #endregion

        /// <summary>
        /// Each modifier receives the previous modifier's result, so the array order affects the
        /// final reward.
        /// </summary>
        private QuestRewards ApplyBonusesToObjectiveReward(QuestRewards accumulatedResult)
        {
            foreach (var rewardModifier in rewardModifiers)
            {
                accumulatedResult = rewardModifier.ApplyChangeIfNecessaryTo(this, accumulatedResult);
            }
            return accumulatedResult;
        }

        /// <summary>
        /// Adds up IterationsGoal rather than Amount for every objective with this juice. For
        /// example, two matching objectives with goals 2 and 3 give 5.
        /// </summary>
        public int CountJuiceInObjectives(StorableType juiceId)
        {
            var juiceCount = 0;
            foreach (var objective in this.Objectives)
            {
                if (objective.Juice == juiceId)
                {
                    juiceCount += objective.IterationsGoal;
                }
            }
            return juiceCount;
        }

        #region Tool
        Cost GetOrder()
        {
            var order = new Cost { type = Cost.CostType.ResourcesOnly };
            foreach (var objective in Objectives)
            {
                order.AddResource(objective.Juice, objective.Amount);
            }

            return order;
        }

        private float GetDrinkSeconds()
        {
            // Returns 0 when there are no objectives.
            return Objectives.Sum(x => x.DrinkSeconds);
        }

        private int GetExerciseId()
        {
            // Only the first objective is read. With no objectives a warning is logged and -1 is
            // returned.
            if (Objectives.Count > 0)
            {
                return Objectives.First().ExerciseId;
            }

            Debug.LogWarningFormat("JuiceQuestLogic : no objectives, cannot get exercise id.");
            return -1;
        }

        private int GetExerciseCompleteId()
        {
            if (Objectives.Count > 0)
            {
                return Objectives.First().ExerciseCompleteId;
            }

            Debug.LogWarningFormat("JuiceQuestLogic : no objectives, cannot get exercise complete id.");
            return -1;
        }

        private bool IsReadyToComplete()
        {
            // Builds Order again on every call, so the answer follows the current objectives.
            return CanSpend(Order, false);
        }
        #endregion
    }
}
