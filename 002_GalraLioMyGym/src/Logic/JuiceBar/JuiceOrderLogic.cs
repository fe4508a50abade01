using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using Debug = GalraLio.Debug;
using IPlayerProfileManager = GalraLio.MyGym.Logic.PlayerProfile.IPlayerProfileManager;
using ISaveRequested = GalraLio.MyGym.Core.Strange.Signals.SaveRequested;
using ITimedProcess = GalraLio.MyGym.Logic.Common.SkipLogic.ITimedProcess;

namespace GalraLio.MyGym.Logic.JuiceBar
{
    public class JuiceOrderLogic : IComparable<JuiceOrderLogic>,
        IComparable,
        IComparer<JuiceOrderLogic>,
        ISkippable,
        ITimedProcess
    {
        private readonly JuiceOrder data;
        private ISkipSettings customSkipSettings;

        [Inject]
        public LogicJuiceBar LogicJuiceBar { get; set; }

        [Inject]
        public ISkipStrategy SkipStrategy { get; set; }

        [Inject]
        public ISaveRequested SaveRequested { get; set; }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public IStorage Storage { get; set; }

        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        public StorableType Type => data.id;

        public TimerFloat Time => data.time;

        public int SortValue => Time.SecondsToFinish <= 0.0f ? int.MaxValue : (int) Time.SecondsToFinish;

        public JuiceOrderLogic(JuiceOrder data)
        {
            this.data = data;
        }

        public int Compare(JuiceOrderLogic o1, JuiceOrderLogic o2)
        {
            if (o1 == null && o2 == null)
            {
                return 0;
            }

            if (o2 == null || (o1 != null && o1.SortValue > o2.SortValue))
            {
                return 1;
            }

            if (o1 == null || o1.SortValue < o2.SortValue)
            {
                return -1;
            }

            return 0;
        }

        public void Cleanup(ICollection<JuiceOrder> dataCollection)
        {
            dataCollection.Remove(data);
        }

        #region ISkippable

        public string SkipContextTag => "JuiceOrder";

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
            get => customSkipSettings ?? LogicJuiceBar.JuicerOrderSkipSettings;
            set => customSkipSettings = value;
        }

        #endregion

        #region ITimedProcess

        public DateTime EndTime => DateTime.UtcNow + TimeSpan.FromSeconds(Time.SecondsToFinish);
        public float TotalTime => Time.SecondsTotal;
        public float TimeLeft => Time.SecondsToFinish;

        #endregion

        #region ISkippable

        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            if (Time == null)
            {
                // If time is null, we can only instantly buy this order, no need for async code at all.
                return ClaimOrder();
            }

            // We can't skip if storage is full at the moment.
            if (Storage.IsFull && !LogicTutorial.IsAnyTutorialRunning)
            {
                StaticEvent<StorageIsFull.Delegate, bool>.Send(true);
                return SkipResult.Failed;
            }

            ISkipSettings currentSkipSettings = customSettings ?? SkipSettings;
            float currentSkipTimeLeft = TimeLeft;
            SkipResult result = await SkipStrategy.TrySkipAsync(currentSkipSettings, currentSkipTimeLeft, SkipContextTag);
            if (result == SkipResult.Failed)
            {
                Debug.LogWarning(SkipContextTag + " skipping not allowed!");
                return SkipResult.Failed;
            }

            switch (result)
            {
                case SkipResult.Skipped:
                    return ClaimOrder();

                case SkipResult.TimeReduced:
                    Time.FastForward(currentSkipSettings.SkipRatio * currentSkipTimeLeft);
                    break;
            }

            SaveRequested.Dispatch(SaveType.OnThisFrame);
            return result;
        }

        private SkipResult ClaimOrder()
        {
            if (!LogicJuiceBar.ClaimOrder(this))
            {
                return SkipResult.Failed;
            }

            return SkipResult.Skipped;
        }

        #endregion

        #region ISkippableSlot

        public ItemPrice SkipCost =>
            LogicTutorial.IsTutorialRunning<Tutorial.Sequences.TutorSequenceJuiceBar>()
                ? null
                : SkipStrategy.GetSkipCost(SkipSettings, TimeLeft);

        #endregion

        #region CompareTo

        public int CompareTo(JuiceOrderLogic other)
        {
            return Compare(this, other);
        }

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            if (ReferenceEquals(this, obj))
            {
                return 0;
            }

            return obj is JuiceOrderLogic other ? CompareTo(other) : throw new ArgumentException("Object must be of type JuiceOrderLogic");
        }

        public static bool operator <(JuiceOrderLogic left, JuiceOrderLogic right)
        {
            return Comparer<JuiceOrderLogic>.Default.Compare(left, right) < 0;
        }

        public static bool operator >(JuiceOrderLogic left, JuiceOrderLogic right)
        {
            return Comparer<JuiceOrderLogic>.Default.Compare(left, right) > 0;
        }

        public static bool operator <=(JuiceOrderLogic left, JuiceOrderLogic right)
        {
            return Comparer<JuiceOrderLogic>.Default.Compare(left, right) <= 0;
        }

        public static bool operator >=(JuiceOrderLogic left, JuiceOrderLogic right)
        {
            return Comparer<JuiceOrderLogic>.Default.Compare(left, right) >= 0;
        }

        #endregion
    }
}
