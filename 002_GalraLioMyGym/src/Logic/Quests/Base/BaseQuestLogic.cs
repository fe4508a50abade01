/*
 * Base for quests that keep all progress in a serialized data object and report changes through
 * injected signals typed by the concrete logic class. Steps go in through CompleteStep or
 * CompleteSteps, which cap the count at IterationsGoal and dispatch QuestCompleted once Completed
 * holds. Claim needs completion, then sets the flag, runs OnClaim and dispatches QuestClaimed. The
 * objectives subclass computes goal and progress from its objective list, and each objective's
 * completion callback feeds one step into the parent quest. Timer state lives in the data: it is
 * fast-forwarded after load, and UpdateTime fires OnTimeRunOut once it reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Storables;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    // TLogic & TData are required to avoid mess with serialization because
    // logic needs to know the real reward of subquest which is located inside the data.
    // We can set rewards as public object, cast objects to their types,
    // but this casting always looks suspicious from the code team's viewpoint.

    public abstract class BaseQuestLogic<TLogic, TData> :
        IBaseQuestLogicTime
        where TLogic : BaseQuestLogic<TLogic, TData>
        where TData : BaseQuestData
    {
        [Inject]
        public QuestCompleted<TLogic, TData> QuestCompleted { get; set; }

        [Inject]
        public QuestClaimed<TLogic, TData> QuestClaimed { get; set; }

        [Inject]
        public QuestSeen<TLogic, TData> QuestSeen { get; set; }

        [Inject]
        public QuestTimeRunOut<TLogic, TData> QuestTimeRunOut { get; set; }

        /// <summary>
        /// Single state store: Serialize hands back this same instance, so every change made
        /// through the logic is what gets saved.
        /// </summary>
        protected TData data;

        public QuestStage QuestStage { get { return GetQuestStage(); } }
        public TimerFloat Timer { get { return data.timer; } protected set { data.timer = value; } }
        /// <summary>
        /// IterationsDone and IterationsGoal are both virtual, so subclasses that override them
        /// change what completion means without touching this property.
        /// </summary>
        public virtual bool Completed { get { return IterationsDone >= IterationsGoal; } }
        public virtual bool Claimed { get { return data.claimed; } }
        public virtual QuestType Type { get { return data.type; } }
        public virtual QuestRewards Reward { get { return default(QuestRewards); } }
        public virtual Dictionary<StorableType, int> RewardResource { get { return new Dictionary<StorableType, int>(); } }
        public virtual int IterationsGoal { get { return 1; } }
        public virtual int IterationsDone { get { return data.iterationsDone; } }
        public virtual bool IsNew { get { return data.isNew; } }
        public virtual bool IsDeleted { get { return data.deleted; } }

        protected BaseQuestLogic(TData data)
        {
            this.data = data;
        }

        public TData Serialize()
        {
            return data;
        }

        public virtual void CompleteStep()
        {
            // The cap keeps the stored count within the goal: with a goal of 3 and 3 done, another
            // step gives 4, which is set back to 3.
            data.iterationsDone++;
            if (data.iterationsDone > IterationsGoal)
            {
                data.iterationsDone = IterationsGoal;
            }
            if (Completed)
                Complete();
        }

        public virtual void CompleteSteps(int steps)
        {
            // Example: goal 5, done 2, CompleteSteps(10) gives 12, which is capped to 5 and then
            // completes the quest.
            data.iterationsDone += steps;
            if (data.iterationsDone > IterationsGoal)
            {
                data.iterationsDone = IterationsGoal;
            }
            if (Completed)
                Complete();
        }

        public virtual bool Claim()
        {
            // An uncompleted quest leaves the data untouched and returns false.
            if (!Completed)
            {
                Debug.LogError("Trying to Claim uncompleted quest");
                return false;
            }

            data.claimed = true;
            OnClaim();
            // The cast relies on the concrete class being TLogic itself, which is what the
            // self-referencing generic constraint expects.
            QuestClaimed.Dispatch(this as TLogic);

            return true;
        }

        public virtual void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            // The timer is advanced by the seconds elapsed since the save; quests without a timer
            // skip this through the null-conditional.
            data.timer?.FastForward((float)timePassedSinceSave.TotalSeconds);
        }

        public virtual void Subscribe()
        {
        }

        public virtual void Unsubscribe()
        {
        }

        public void WasSeen()
        {
            data.deleted = false;
            data.isNew = false;
            // Unlike the other signals, QuestSeen is dispatched only if it was injected.
            QuestSeen?.Dispatch(this as TLogic);
        }

        public QuestStage GetQuestStage()
        {
            // Completion takes precedence over the new flag, so a quest that is complete but still
            // unseen reports Completed; claiming does not change the stage.
            if (Completed)
                return QuestStage.Completed;
            return IsNew ? QuestStage.New : QuestStage.InProgress;
        }

        private void Complete()
        {
            if (Completed)
            {
                QuestCompleted.Dispatch(this as TLogic);
            }
            else
            {
                Debug.LogError("Trying to complete uncompleted quest");
            }
        }

        public void UpdateTime()
        {
            // A null timer makes the lifted comparison false, so quests without a timer never run
            // out.
            if (data.timer?.SecondsToFinish <= 0f)
                OnTimeRunOut();
        }

        protected virtual void OnClaim()
        {
        }

        protected virtual void OnTimeRunOut()
        {
            QuestTimeRunOut.Dispatch(this as TLogic);
        }
    }

    public abstract class BaseQuestLogicWithObjectives<TLogic, TData, TObjectiveLogic, TObjectiveData> : BaseQuestLogic<TLogic, TData>
        where TLogic : BaseQuestLogic<TLogic, TData>
        where TData : BaseQuestData
        where TObjectiveLogic : BaseQuestObjectiveLogic<TObjectiveData>
        where TObjectiveData : BaseQuestObjectiveData
    {
        /// <summary>
        /// Builds a fresh reward on each read from the coin and experience sums over all
        /// objectives.
        /// </summary>
        public override QuestRewards Reward { get {return new QuestRewards(new IQuestRewardItem[]{GetBaseCoinsReward(), GetBaseExperienceReward()}); } }
        public override int IterationsGoal { get { return ObjectivesCount; } }
        public override int IterationsDone { get { return ObjectivesCompleted; } }

        public int ObjectivesCount { get { return objectives.Count; } }
        /// <summary>
        /// Counts completed objectives with a full scan on every access.
        /// </summary>
        public int ObjectivesCompleted { get { return objectives.Count(o => o.Completed); } }
        public List<TObjectiveLogic> Objectives { get { return objectives; } }
        /// <summary>
        /// First uncompleted objective in list order; null once all are completed or when the list
        /// is empty.
        /// </summary>
        public TObjectiveLogic CurrentObjective { get { return objectives.FirstOrDefault(o => !o.Completed); } }
        public TObjectiveLogic LastCompletedObjective
        {
            get
            {
                var lastCompletedObjective = _lastCompletedObjective;
                // The private field is not part of data, so after a load it is null; a completed
                // quest then reports its first objective instead.
                if (lastCompletedObjective == null && Completed)
                {
                    lastCompletedObjective = Objectives[0];
                }
                return lastCompletedObjective;
            }
        }

        public bool ShouldBecomeSportsman
        {
            get { return data.shouldBecomeSportsman; }
            set { data.shouldBecomeSportsman = value; }
        }

        protected List<TObjectiveLogic> objectives = new List<TObjectiveLogic>();
        private TObjectiveLogic _lastCompletedObjective;

        protected BaseQuestLogicWithObjectives(TData data) : base(data) { }

        public void CompleteAllObjectives()
        {
            // Each objective with steps left gets all of them at once, and its completion callback
            // advances this quest by one step.
            foreach (var objective in Objectives.Where(o => o.IterationsLeft > 0))
                objective.CompleteSteps(objective.IterationsLeft);
        }

        public void OnObjectiveCompleted(BaseQuestObjectiveLogic<TObjectiveData> quest)
        {
            // The step comes before the field is updated, so QuestCompleted listeners running
            // inside CompleteStep still see the previous value of LastCompletedObjective.
            CompleteStep();
            _lastCompletedObjective = quest as TObjectiveLogic;
        }

        protected void AddObjective(TObjectiveLogic objective)
        {
            // Only objectives added here are wired to advance the quest; items added to the list
            // any other way never call back.
            objective.OnObjectiveCompletedCallback = OnObjectiveCompleted;
            objectives.Add(objective);
        }

        protected IQuestRewardItem GetBaseCoinsReward()
        {
            return new CurrencyQuestRewardItem<Coins>(new Coins(objectives.Sum(o => o.CoinsReward)));
        }

        protected IQuestRewardItem GetBaseExperienceReward()
        {
            return new ExpQuestRewardItem(objectives.Sum(o => o.ExperienceReward));
        }
    }
}
