/*
 * Runs one daily quest on top of its saved DailyQuestData. The reward is built from the data's
 * coins, exp and resources and then passed through the reward modifiers. Skip cost, skip mode and
 * the timed-process values are all worked out from the current timer and the injected skip
 * strategy. Claiming raises the grade, starts a cooldown timer and subscribes the quest to time
 * updates. Running out of time unsubscribes it. The static Create factory picks the concrete
 * subclass from the data's quest type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;
using strange.extensions.injector.api;
using strange.extensions.signal.api;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Quests.DailyQuest.Types;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine.Assertions;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest
{
    /// <summary>
    /// Opt-in serialization writes only members marked with JsonProperty, and no member declared in
    /// this class has that attribute.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class DailyQuest : BaseQuestLogic<DailyQuest, DailyQuestData>, ISkippable, ITimedProcess
    {
        #region Public

        public abstract DailyQuestType DailyQuestType { get; }

        public abstract string Title { get; }

        public abstract Sprite Icon { get; }

        public abstract QuestHintResult PerformHint();

        [Inject]
        public IDailyQuestsTimeOutProvider TimeOutProvider { get; set; }

        [Inject] public LogicQuests LogicQuests { get; set; }

        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject] public ISkipStrategy SkipStrategy { get; set; }

        [Inject] public SaveRequested SaveRequested { get; set; }

        [Inject] public IDateTime DateTime { get; set; }

        /// <summary>
        /// A new reward is built on every read, so changes to the data or to the modifiers show up
        /// at once.
        /// </summary>
        public override QuestRewards Reward
        {
            get
            {
                QuestRewards accumulatedResult =
                    new QuestRewards(
                        new CurrencyQuestRewardItem<GalraLio.MyGym.Logic.Currencies.Coins>(this.data.rewardCoins),
                        new ExpQuestRewardItem(this.data.rewardExp));

                // Resources with an unknown key are dropped. For example, coins 50, exp 10 and
                // resources {X: 3, unknown: 2} give a reward of 50 coins, 10 exp and 3 of X,
                // before the modifiers run.
                foreach (var kvp in this.RewardResource)
                {
                    if (!kvp.Key.IsUnknown)
                    {
                        accumulatedResult += new QuestRewards(new ResourceQuestRewardItem(kvp.Key, kvp.Value));
                    }
                }

                return ApplyBonusesToObjectiveReward(accumulatedResult);
            }
        }

        #endregion

        #region Visitor

        /// <summary>
        /// OnClaim raises this value by one on each claim.
        /// </summary>
        public int Grade
        {
            get { return this.data.Grade; }
            set { this.data.Grade = value; }
        }

        public virtual Sprite SecondaryIcon
        {
            get { return null; }
        }

        public virtual GameObject Preview
        {
            get { return null; }
        }

        #endregion

        #region Data wrap

        public override Dictionary<StorableType, int> RewardResource
        {
            get { return this.data.rewardResource; }
        }

        public override int IterationsGoal
        {
            get { return this.data.iterationsGoal; }
        }

        public int RelatedId
        {
            get { return this.data.relatedId; }
        }

        public GalraLio.MyGym.Data.Exercise Exercise
        {
            get { return this.data.exercise; }
        }

        public GalraLio.MyGym.Data.Estate.EstateType Equipment
        {
            get { return this.data.equipment; }
        }

        public float Complexity
        {
            get { return this.data.complexity; }
        }

        #endregion

        #region ISkippable

        public string SkipContextTag
        {
            get { return $"DailyQuest"; }
        }

        /// <summary>
        /// Skipping is disabled while there is no timer. Otherwise the strategy chooses the mode
        /// from the active settings and the seconds left.
        /// </summary>
        public SkipMode SkipMode
        {
            get
            {
                if (this.Timer == null)
                {
                    return SkipMode.Disabled;
                }

                return SkipStrategy.GetSkipMode(this.SkipSettings, this.TimeLeft);
            }
        }

        /// <summary>
        /// While this is null, SkipSettings falls back to the settings shared by all daily quests
        /// in LogicQuests.
        /// </summary>
        private ISkipSettings customSkipSettings;

        public ISkipSettings SkipSettings
        {
            get { return customSkipSettings ?? LogicQuests.DailyQuests.QuestSkipSettings; }
            set { customSkipSettings = value; }
        }

        #endregion

        #region ITimedProcess

        /// <summary>
        /// The end time is not stored. It is the current UtcNow plus the seconds the timer still
        /// has to run, so it is recomputed on every read. With no timer it returns MinValue.
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                if (this.Timer == null)
                {
                    return DateTime.MinValue;
                }

                return DateTime.UtcNow + TimeSpan.FromSeconds(this.Timer.SecondsToFinish);
            }
        }

        /// <summary>
        /// Both values are 0 when there is no timer, so callers never have to check for null.
        /// </summary>
        public float TotalTime
        {
            get { return this.Timer?.SecondsTotal ?? 0; }
        }

        public float TimeLeft
        {
            get { return this.Timer?.SecondsToFinish ?? 0f; }
        }

        /// <summary>
        /// Returns null with no timer. Otherwise the strategy prices the skip from the settings and
        /// the seconds left.
        /// </summary>
        public ItemPrice SkipCost
        {
            get
            {
                if (this.Timer == null)
                {
                    return null;
                }

                return SkipStrategy.GetSkipCost(this.SkipSettings, this.TimeLeft);
            }
        }

        #endregion

        /// <summary>
        /// Each DailyQuestType maps to one subclass, and the modifiers are passed through to it
        /// unchanged. ClaimDailyReward maps to DailyBonusDailyQuest. Any type not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static DailyQuest Create(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null)
        {
            switch (data.dailyQuestType)
            {
                case DailyQuestType.Stats:
                    return new StatsDailyQuest(data, modifiers);
                case DailyQuestType.Exercise:
                    return new ExerciseDailyQuest(data, modifiers);
                case DailyQuestType.ExerciseTier:
                    return new ExerciseTierDailyQuest(data, modifiers);
                case DailyQuestType.ExerciseTotal:
                    return new ExerciseTotalDailyQuest(data, modifiers);
                case DailyQuestType.Equipment:
                    return new EquipmentDailyQuest(data, modifiers);
                case DailyQuestType.VisitorQuest:
                    return new VisitorDailyQuest(data, modifiers);
                case DailyQuestType.BackPack:
                    return new BackPackDailyQuest(data, modifiers);
                case DailyQuestType.ClaimDailyReward:
                    return new DailyBonusDailyQuest(data, modifiers);
                case DailyQuestType.VideoAd:
                    return new VideoAdDailyQuest(data, modifiers);
                case DailyQuestType.BuyEquip:
                    return new BuyEquipDailyQuest(data, modifiers);
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Starts as an empty array so the modifier loop never sees null. The constructor replaces
        /// it only when modifiers are given.
        /// </summary>
        private readonly IQuestRewardModifier<DailyQuest>[] rewardModifiers = new IQuestRewardModifier<DailyQuest>[0];

        protected DailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data)
        {
            if (modifiers != null)
            {
                rewardModifiers = modifiers;
            }
        }

        /// <summary>
        /// After the base load, a quest that has a timer subscribes to time updates again. A
        /// claimed quest whose data holds no timer goes through OnTimeRunOut so that it can
        /// recover.
        /// </summary>
        public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            base.OnPostLoad(timePassedSinceSave, loadTimeUTC);
            if (this.Timer != null)
            {
                StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send(this);
            }

            if (this.data.timer == null && this.Claimed)
            {
                Debug.LogWarning("DailyQestLogic - OnPostLoad: no timer in claimed quest. Trying to recreate");
                OnTimeRunOut();
            }
        }

        /// <summary>
        /// With the debug booster on, one step counts as 100 steps for every quest type except
        /// BackPack. CompleteSteps does the same.
        /// </summary>
        public override void CompleteStep()
        {
            if (DebugHacks.questsBooster && DailyQuestType != DailyQuestType.BackPack)
            {
                base.CompleteSteps(100);
                return;
            }

            base.CompleteStep();
        }

        public override void CompleteSteps(int steps)
        {
            if (DebugHacks.questsBooster && DailyQuestType != DailyQuestType.BackPack)
            {
                base.CompleteSteps(100);
                return;
            }

            base.CompleteSteps(steps);
        }

        /// <summary>
        /// The grade is raised before the timer is made, so the timeout provider sees the quest at
        /// its new grade. The completion event and the time-update subscription follow once the
        /// timer exists.
        /// </summary>
        protected override void OnClaim()
        {
            this.data.Grade++;
            this.data.timer = new TimerFloat(this.TimeOutProvider.GetTimeOutAfter(this));
            StaticEvent<CompleteDailyActivity.Delegate>.Send();
            StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send(this);
        }

        /// <summary>
        /// The base handling runs first, and then the quest stops receiving time updates.
        /// </summary>
        protected override void OnTimeRunOut()
        {
            base.OnTimeRunOut();
            StaticEvent<UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send(this);
        }

        /// <summary>
        /// Modifiers run in array order, and each one gets the result of the one before it.
        /// </summary>
        private QuestRewards ApplyBonusesToObjectiveReward(QuestRewards accumulatedResult)
        {
            foreach (var modifier in this.rewardModifiers)
            {
                accumulatedResult = modifier.ApplyChangeIfNecessaryTo(this, accumulatedResult);
            }

            return accumulatedResult;
        }

        #region Skipping

        /// <summary>
        /// Fails at once if there is no timer. The settings and the seconds left are captured
        /// before the strategy is awaited. A partial reduction therefore uses the time left at the
        /// moment of the request, not after the await.
        /// </summary>
        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            if (this.Timer == null)
            {
                return SkipResult.Failed;
            }

            var settings = customSettings ?? this.SkipSettings;
            var timeLeft = this.TimeLeft;

            SkipResult skipResult =
                await this.SkipStrategy.TrySkipAsync(settings, timeLeft, this.SkipContextTag);

            if (skipResult == SkipResult.Failed)
            {
                Debug.LogWarning(this.SkipContextTag + " skipping not allowed!");
                return SkipResult.Failed;
            }

            if (skipResult == SkipResult.Skipped)
            {
                // Reads SecondsToFinish again instead of the captured value, because time may have
                // passed during the await. This fast-forwards exactly to the end.
                this.Timer.FastForward(this.Timer.SecondsToFinish);
                await 0.1f;
            }
            else if (skipResult == SkipResult.TimeReduced || skipResult == SkipResult.GenericBooster)
            {
                // Moves the timer forward by a share of the captured time. For example, 600
                // seconds left with a SkipRatio of 0.5 moves it forward 300 seconds.
                this.Timer.FastForward(settings.SkipRatio * timeLeft);
            }

            // Any result other than Failed saves on this frame, even when the timer was not
            // changed.
            this.SaveRequested.Dispatch(SaveType.OnThisFrame);
            return skipResult;
        }

        #endregion

        /// <summary>
        /// Marks the quest as deleted and gives both the logic and the data the same new timer,
        /// which runs for the delete timeout. It then saves at once.
        /// </summary>
        public void TryDelete()
        {
            this.data.deleted = true;
            this.Timer = data.timer = new TimerFloat(TimeOutProvider.GetTimeOutAfterDelete(this));
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }
    }
}
