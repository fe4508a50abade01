using System;
using System.Threading.Tasks;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using UnityEngine;
using Debug = GalraLio.Debug;
using IPlayerProfileManager = GalraLio.MyGym.Logic.PlayerProfile.IPlayerProfileManager;
using ISaveRequested = GalraLio.MyGym.Core.Strange.Signals.SaveRequested;
using ITimedProcess = GalraLio.MyGym.Logic.Common.SkipLogic.ITimedProcess;

namespace GalraLio.MyGym.Logic.JuiceBar
{
    public class FruitTreeLogic : ISkippable,
        ITimedProcess
    {
        private readonly FruitTree data;
        private ISkipSettings customSkipSettings;

        [Inject]
        public LogicJuiceBar LogicJuiceBar { get; set; }

        [Inject]
        public IStorage Storage { get; set; }

        [Inject]
        public ISkipStrategy SkipStrategy { get; set; }

        [Inject]
        public ISaveRequested SaveRequested { get; set; }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        
        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        [Inject]
        public IRewarder Rewarder { get; set; }

        [Inject]
        public IAnalytics Analytics { get; set; }

        [Inject]
        public GalraLio.MyGym.IDateTime DateTime { get; set; }

        public FruitTreeDefinition Definition { get; }

        public float RegenNextTimeLeft
        {
            get
            {
                if (data.maxFruitsRegenTimer != null && Definition.regenTime > TimeSpan.Zero && data.numFruits < Definition.maxFruits)
                {
                    return Math.Max(0.0f, data.maxFruitsRegenTimer.SecondsToFinish -
                                          Math.Max(0, Definition.maxFruits - data.numFruits - 1) *
                                          (float) Definition.regenTime.TotalSeconds);
                }

                return 0.0f;
            }
        }

        public bool IsAtCap => data.numFruits >= Definition.maxFruits;
        public bool Unlocked => data.unlocked;
        public int NumFruits => data.numFruits;

        public event Action<FruitTreeLogic> OnFruitTreeUpdated;

        public FruitTreeLogic(FruitTree data, FruitTreeDefinition definition)
        {
            this.data = data;
            Definition = definition;
        }

        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            if (!LogicJuiceBar.CanUseMyFeature.CanUse)
            {
                return SkipResult.Failed;
            }

            ISkipSettings currentSkipSettings = customSettings ?? SkipSettings;
            float currentSkipTimeLeft = TimeLeft;
            SkipResult result = await SkipStrategy.TrySkipAsync(currentSkipSettings, currentSkipTimeLeft, SkipContextTag);

            switch (result)
            {
                case SkipResult.Failed:
                    Debug.LogWarning(SkipContextTag + " skipping not allowed!");
                    return SkipResult.Failed;

                case SkipResult.Skipped:
                    data.numFruits++;

                    if (data.numFruits < Definition.maxFruits && Definition.regenTime > TimeSpan.Zero)
                    {
                        float seconds = (Definition.maxFruits - data.numFruits) * (float) Definition.regenTime.TotalSeconds;
                        data.maxFruitsRegenTimer = seconds > 0.0f ? new TimerFloat(seconds) : null;
                    }
                    else
                    {
                        data.maxFruitsRegenTimer = null;
                    }

                    break;

                case SkipResult.TimeReduced:
                    data.maxFruitsRegenTimer.FastForward(currentSkipSettings.SkipRatio * currentSkipTimeLeft);
                    if (data.maxFruitsRegenTimer.SecondsToFinish <= 0.0f)
                    {
                        data.numFruits++;
                        data.maxFruitsRegenTimer = null;
                    }

                    break;
            }

            SaveRequested.Dispatch(SaveType.OnThisFrame);
            OnFruitTreeUpdated?.Invoke(this);
            return result;
        }

        public bool TryToUnlock(bool spendBucksIfNecessary)
        {
            if (!data.unlocked)
            {
                if (Definition.unlockLevel <= PlayerProfile.level)
                {
                    Cost price = Definition.Cost;

                    if (price.isFree || PlayerProfile.SpendMoney(price.ToItemPrice(), new SpendingInfo("BuyFruitTree", Definition.name), out int _, spendBucksIfNecessary, false))
                    {
                        PerformTreeUnlock();
                        return true;
                    }
                }
                else
                {
                    Debug.LogWarningFormat("Logic error: Cannot unlock Fruit tree '{0}', required level is: {1}, current: {2}!", Definition.name, Definition.unlockLevel, PlayerProfile.level);
                }
            }
            else
            {
                Debug.LogWarningFormat("Logic error: Cannot unlock Fruit tree '{0}', it's already unlocked!", Definition.name);
            }

            return false;
        }

        public int CollectFruits()
        {
            if (!data.unlocked || data.numFruits <= 0)
            {
                return -1;
            }

            if (!Storage.CanCollect)
            {
                return -1;
            }
            
            int totalToCollect = data.numFruits;
            Rewarder.GiveReward(new ResourcesReward(Definition.type, totalToCollect, new SpendingInfo("FruitTree", Definition.name), true));
            data.numFruits = 0;
            StaticEvent<HarvestFruits.Delegate, StorableType, int>.Send(Definition.type, totalToCollect);
            UpdateTimerAfterCollection(totalToCollect);
            OnFruitTreeUpdated?.Invoke(this);
            Analytics.GameEvent("Collect Fruit", new GameEventParam("Level", PlayerProfile.level), new GameEventParam("Fruit Name", Definition.type.ToString()), new GameEventParam("Amount", totalToCollect));
            return totalToCollect;
        }

        public void AutoUnlockOrUpdate()
        {
            if (!data.unlocked && Definition.unlockLevel <= PlayerProfile.level && Definition.Cost.isFree)
            {
                PerformTreeUnlock();
            }
            else
            {
                OnFruitTreeUpdated?.Invoke(this);
            }
        }

        private void PerformTreeUnlock()
        {
            data.unlocked = true;
            data.numFruits = Definition.maxFruits;

            Analytics.GameEvent("Buy Fruit Tree",
                new GameEventParam("Level", PlayerProfile.level),
                new GameEventParam("Tree id", Definition.name),
                new GameEventParam("Fruit Price", Definition.costAmount),
                new GameEventParam("Fruit Price Type", Definition.costType)
            );

            OnFruitTreeUpdated?.Invoke(this);
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        private void UpdateTimerAfterCollection(int collected)
        {
            if (Definition.regenTime > TimeSpan.Zero && data.numFruits < Definition.maxFruits)
            {
                if (data.maxFruitsRegenTimer != null)
                    data.maxFruitsRegenTimer = new TimerFloat(data.maxFruitsRegenTimer.SecondsToFinish + collected * (float) Definition.regenTime.TotalSeconds);
                else
                    data.maxFruitsRegenTimer = new TimerFloat((Definition.maxFruits - data.numFruits) * (float) Definition.regenTime.TotalSeconds);
            }
            else
            {
                data.maxFruitsRegenTimer = null;
            }
        }

        public void UpdateTimerAfterLoad(TimeSpan timePassedSinceSave)
        {
            float timeInSeconds = (float) timePassedSinceSave.TotalSeconds;

            if (data.maxFruitsRegenTimer != null)
            {
                data.maxFruitsRegenTimer.FastForward(timeInSeconds);
                DoUpdateTimerAndFruits();
            }
        }

        public bool UpdateTimerAndFruits()
        {
            if (DoUpdateTimerAndFruits())
            {
                OnFruitTreeUpdated?.Invoke(this);
                return true;
            }

            return false;
        }

        private bool DoUpdateTimerAndFruits()
        {
            if (!data.unlocked || data.maxFruitsRegenTimer == null)
                return false;

            if (data.maxFruitsRegenTimer.SecondsToFinish <= 0.0f)
            {
                data.maxFruitsRegenTimer = null;
                data.numFruits = Definition.maxFruits;
                return true;
            }

            if (Definition.regenTime > TimeSpan.Zero)
            {
                float regened = Math.Min(Definition.maxFruits - data.numFruits, ((Definition.maxFruits - data.numFruits) * (float) Definition.regenTime.TotalSeconds - data.maxFruitsRegenTimer.SecondsToFinish) / (float) Definition.regenTime.TotalSeconds);
                int regenedRoundedDown = Math.Min(Definition.maxFruits - data.numFruits, Mathf.FloorToInt(regened));
                if (regenedRoundedDown > 0)
                {
                    data.numFruits += regenedRoundedDown;

                    if (data.numFruits == Definition.maxFruits)
                    {
                        data.maxFruitsRegenTimer = null;
                        return true;
                    }

                    float seconds = (Definition.maxFruits - data.numFruits) * (float) Definition.regenTime.TotalSeconds - (regened - regenedRoundedDown) * (float) Definition.regenTime.TotalSeconds;
                    data.maxFruitsRegenTimer = seconds > 0.0f ? new TimerFloat(seconds) : null;
                    return true;
                }
            }
            else
            {
                data.maxFruitsRegenTimer = null;
                return true;
            }

            return false;
        }

        #region ISkippable

        public string SkipContextTag => "FruitTree";

        public SkipMode SkipMode
        {
            get
            {
                if (LogicTutorial.IsTutorialRunning<Tutorial.Sequences.TutorSequenceJuiceBar>())
                {
                    // Always to free skipping during the tutorial.
                    return SkipMode.CostOrFree;
                }

                return SkipStrategy.GetSkipMode(SkipSettings, TimeLeft);
            }
        }

        public ISkipSettings SkipSettings
        {
            get => customSkipSettings ?? LogicJuiceBar.FruitTreeSkipSettings;
            set => customSkipSettings = value;
        }

        #endregion

        #region ITimedProcess

        public System.DateTime EndTime => DateTime.UtcNow + TimeSpan.FromSeconds(TimeLeft);
        public float TotalTime => (float) Definition.regenTime.TotalSeconds / (float) Definition.maxFruits;
        public float TimeLeft => RegenNextTimeLeft;

        #endregion

        #region ISkippableSlot

        public ItemPrice SkipCost =>
            LogicTutorial.IsTutorialRunning<Tutorial.Sequences.TutorSequenceJuiceBar>()
                ? null
                : SkipStrategy.GetSkipCost(SkipSettings, TimeLeft);

        #endregion
    }
}
