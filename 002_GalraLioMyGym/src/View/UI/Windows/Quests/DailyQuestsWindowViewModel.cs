/*
 * Drives the daily quests window. It splits the logic's quest list into one backpack quest, shown
 * in a dedicated panel, and regular quest cards padded with locked slot placeholders. Start builds
 * the cards and subscribes to the new day, claim and replace signals, and OnDestroy unsubscribes
 * from them. Backpack progress, grade and storage state are cached as bound strings and flags,
 * refreshed through RefreshBackpackView. Update rewrites the countdown to the next day every
 * frame.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.Events;
using UnityWeld.Binding;
using Object = System.Object;

namespace GalraLio.MyGym.View.UI.Windows.Quests
{
    [Binding]
    public class DailyQuestsWindowViewModel : WindowViewModel
    {
        /// <summary>
        /// Fired by TryClaimBackpack. What handles the claim is wired up in the editor.
        /// </summary>
        [SerializeField, EditorAssigned] private UnityEvent 
            _lootboxClaim;
        
        [Inject] public LogicQuests LogicQuests { get; set; }
        [Inject] public DailyQuestReplaced DailyQuestReplaced { get; set; }
        [Inject] public IStorage Storage { get; set; }
        [Inject] public IDailyQuestGenerator Generator { get; set; }
        [Inject] public NextDayDetector NextDayDetector { get; set; }
        [Inject] public NewDayStarted NewDayStarted { get; set; }
        [Inject] public QuestClaimed<DailyQuest, DailyQuestData> QuestClaimed { get; set; }
        [Inject] public WindowRequestSignal WindowRequestSignal { get; set; }
        /// <summary>
        /// Both events pass progress as done divided by goal. For example, 3 of 4 iterations gives
        /// 0.75.
        /// </summary>
        [Binding] public event Action<DailyQuest, float> BackpackInitialized = (quest, progress) => { };
        [Binding] public event Action<float> BackpackRefreshed = progress => { };

        private ObservableList<IDailyQuestPanelViewModel> _dailyQuests = new ObservableList<IDailyQuestPanelViewModel>();
        [Binding] 
        public ObservableList<IDailyQuestPanelViewModel> DailyQuests
        {
            get => _dailyQuests;
            set
            {
                if (Equals(_dailyQuests, value))
                    return;
                _dailyQuests = value;
                OnPropertyChanged(nameof(DailyQuests));
            }
        }
        private float _positionY;

        private string _backpackProgress = string.Empty;
        [Binding]
        public string BackpackProgress
        {
            get => _backpackProgress;
            private set
            {
                if (string.Equals(_backpackProgress, value, StringComparison.Ordinal))
                    return;
                _backpackProgress = value;
                OnPropertyChanged(nameof(BackpackProgress));
            }
        }
        
        /// <summary>
        /// When there is no backpack quest, the grade is null and the comparison yields false.
        /// </summary>
        [Binding]
        public bool BackPackQuestIsCompleted
        {
            get
            {
                var grade = BackpackQuest?.Grade;
                // Grade is zero-based, so a quest reaches completion once its grade reaches the
                // configured max.
                int maxGrade = DataTables.instance.DailyQuestSettings.GetConfig(DailyQuestType.BackPack).maxGrade;
                return grade >= maxGrade;
            }
        }

        [Binding] public bool BackPackQuestInProgress => !BackPackQuestIsCompleted;

        /// <summary>
        /// True only when the unfinished backpack quest is completed and its total reward resources
        /// exceed the storage capacity still available. For example, rewards of 30 against 20 free
        /// slots makes it true.
        /// </summary>
        [Binding]
        public bool StorageIsFull =>
            BackPackQuestInProgress && (BackpackQuest?.Completed ?? false) &&
            BackpackQuest?.RewardResource.Sum(entry => entry.Value) > Storage.CapacityAvailable;


        private string _backpackGrade = string.Empty;

        [Binding]
        public string BackpackGrade
        {
            get => _backpackGrade;
            private set
            {
                if (string.Equals(_backpackGrade, value, StringComparison.Ordinal))
                    return;
                _backpackGrade = value;
                OnPropertyChanged(nameof(BackpackGrade));
            }
        }

        private string _backpackTime = string.Empty;
        [Binding]
        public string BackpackTime
        {
            get => _backpackTime;
            private set
            {
                if (string.Equals(_backpackTime, value, StringComparison.Ordinal))
                    return;
                _backpackTime = value;
                OnPropertyChanged(nameof(BackpackTime));
            }
        }
        
        [Binding]
        public void OnClickStorageFull()
        {
            WindowRequestSignal.Dispatch(new WindowTypes.Storage());
        }

        /// <summary>
        /// Claiming requires a backpack quest, all iterations done and room in storage. Otherwise
        /// the call silently does nothing.
        /// </summary>
        [Binding]
        public void TryClaimBackpack()
        {
            if(BackpackQuest == null) return;
            if(BackpackQuest.IterationsGoal > BackpackQuest.IterationsDone) return;
            if(StorageIsFull) return;
            _lootboxClaim.Invoke();
        }

        
        private DailyQuest _backpackQuest;
        private DailyQuest BackpackQuest
        {
            get => _backpackQuest;
            set
            {
                if (Equals(_backpackQuest, value))
                    return;
                _backpackQuest = value;
                OnPropertyChanged(nameof(BackPackQuestIsCompleted));
                OnPropertyChanged(nameof(BackPackQuestInProgress));
                OnPropertyChanged(nameof(StorageIsFull));
                OnPropertyChanged(nameof(BackpackQuest));
            }
        }

        /// <summary>
        /// The backpack view is reset before the signals are subscribed and the cards built,
        /// because BackpackInitialized at the end reads BackpackQuest.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            ResetBackPackView();
            NewDayStarted.AddListener(NewDayHandler);
            QuestClaimed.AddListener(OnDailyQuestClaimed);
            DailyQuestReplaced.AddListener(OnDailyQuestReplaced);
            
            // The backpack quest is excluded here because it has its own panel instead of a card.
            var actualDailyQuests = LogicQuests.DailyQuests.Quests
                .Where(quest => quest.DailyQuestType != DailyQuestType.BackPack)
                .ToList();
            
            foreach (var quest in actualDailyQuests)
            {
                DailyQuests.Add(new DailyQuestViewModel(quest));
            }

            // Pads the list with locked slots up to MaxDailyQuests minus one. For example, with a
            // max of 5 and 2 active quests, i runs 2 and 3, giving 4 cards in total.
            for (int i = actualDailyQuests.Count; i < Generator.MaxDailyQuests - 1; i++)
            {
                DailyQuests.Add(new LockedDailyQuestViewModel(Generator.SlotUnlockLevel(i)));
            }
            
            BackpackInitialized.Invoke(BackpackQuest, (BackpackQuest.IterationsDone / (float)BackpackQuest.IterationsGoal));
        }
        /// <summary>
        /// The day number passed by the signal is not used. The backpack panel is simply
        /// reinitialized with the current quest.
        /// </summary>
        private void NewDayHandler(int obj)
        {
            BackpackInitialized.Invoke(BackpackQuest, (BackpackQuest.IterationsDone / (float)BackpackQuest.IterationsGoal));
        }
        
        private void ResetBackPackView()
        {
            // First throws if no backpack quest exists, so the logic's list is expected to always
            // contain one.
            BackpackQuest = LogicQuests.DailyQuests.Quests.First(quest => quest.DailyQuestType.Equals(DailyQuestType.BackPack));
            RefreshBackpackView();
        }

        /// <summary>
        /// Forwards the replacement to every card, which each ignore it unless they show the old
        /// quest. The backpack panel is reset when the new quest is the backpack.
        /// </summary>
        private void OnDailyQuestReplaced(DailyQuest oldOne, DailyQuest newOne)
        {
            foreach (var dailyQuestViewModel in DailyQuests)
                dailyQuestViewModel.OnDailyQuestReplaced(oldOne, newOne);
            
            if (newOne.DailyQuestType.Equals(DailyQuestType.BackPack))
                ResetBackPackView();
        }

        private void RefreshBackpackView()
        {
            BackpackProgress =
                $"{BackpackQuest.IterationsDone}/{BackpackQuest.IterationsGoal}";
            // Grade is shown one-based. For example, grade 0 with a max of 3 prints "1/3".
            BackpackGrade =
                $"{BackpackQuest.Grade + 1}/{DataTables.instance.DailyQuestSettings.GetConfig(DailyQuestType.BackPack).maxGrade}";
            // These flags have no backing fields, so they are re-raised explicitly after the text
            // values change.
            OnPropertyChanged(nameof(BackPackQuestIsCompleted));
            OnPropertyChanged(nameof(BackPackQuestInProgress));
            OnPropertyChanged(nameof(StorageIsFull));
        }
        
        /// <summary>
        /// Any claimed daily quest refreshes the backpack, since its progress may have advanced.
        /// The backpack is skipped if it was never set.
        /// </summary>
        private void OnDailyQuestClaimed(DailyQuest dailyQuest)
        {
            if (BackpackQuest == null) return;
            ResetBackPackView();
            BackpackRefreshed.Invoke(BackpackQuest.IterationsDone / (float)BackpackQuest.IterationsGoal);
        }

        /// <summary>
        /// The null-conditional calls tolerate signals that were never injected.
        /// </summary>
        protected override void OnDestroy()
        {
            QuestClaimed?.RemoveListener(OnDailyQuestClaimed);
            DailyQuestReplaced?.RemoveListener(OnDailyQuestReplaced);
            NewDayStarted?.RemoveListener(NewDayHandler);
            base.OnDestroy();
        }

        /// <summary>
        /// Runs every frame. The setter only raises a change when the formatted text differs, and
        /// the text is empty when no detector is injected.
        /// </summary>
        void Update()
        {
            BackpackTime = (NextDayDetector != null ? PrintHelper.GetTimeString(NextDayDetector.TimeToNextDay()) : null) ?? String.Empty;
        }
    }
}
