/*
 * Presents one daily quest as a card that moves through four states: New, InProgress, ReadyToClaim
 * and Cooldown. The private Quest and State setters raise change events for every bound property
 * derived from them. UpdateState decides the state from the quest's flags. OnTap, TrySkip and
 * TryDelete act on the quest and then call UpdateState, often through the Flip event. Flip
 * receives the follow-up work as a callback, so the view can run it during its flip animation. The
 * autoSeen flag carries a successful skip over to OnDailyQuestReplaced, so the replacement quest
 * is marked seen automatically.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.DailyQuest.Types;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;
using UnityWeld.Binding;
using Object = System.Object;

namespace GalraLio.MyGym.View.UI.Windows.Quests
{
    [Binding]
    public class DailyQuestViewModel : IDailyQuestPanelViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Both events start with a no-op handler, so Invoke never needs a null check even when no
        /// view has subscribed.
        /// </summary>
        [Binding] public event Action<Action> Flip = _ => { };
        [Binding] public event Action<string> HintErrorOccured = _ => { };

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [Binding]
        public float ProgressValue => (float)Quest.IterationsDone / Quest.IterationsGoal;
        [Binding]
        public string ProgressString => $"{Quest.IterationsDone}/{Quest.IterationsGoal}";
        [Binding]
        public string Title => Quest.Title;
        [Binding]
        public Sprite Icon => Quest.Icon;
        [Binding]
        public Sprite SecondaryIcon => Quest.SecondaryIcon;
        [Binding]
        public bool HasIcon => Quest.Icon != null;

        [Binding]
        public bool HasSecondaryIcon => Quest.SecondaryIcon != null;

        [Binding]
        public bool HasPreview => Quest.Preview != null;
        [Binding]
        public GameObject Preview => Quest.Preview;
        
        [Binding]
        public bool HasPreiewPrefab => Preview != null;
        /// <summary>
        /// Shows an empty string rather than null when the quest has no timer.
        /// </summary>
        [Binding]
        public string Cooldown => (Quest.Timer != null ? PrintHelper.ToShortTimeString(Quest.Timer.TimeSpan) : null) ?? "";
        /// <summary>
        /// A skip is offered only in CostOrFree mode with a positive FitBucks cost. A free skip,
        /// whose amount is 0, therefore hides the skip button.
        /// </summary>
        [Binding]
        public bool SkipAvailable => Quest.SkipMode == Logic.Common.SkipLogic.SkipMode.CostOrFree && Quest.SkipCost != null && Quest.SkipCost.FitBucks().Amount > 0;     
        [Binding]
        public bool DeleteAvailable => State.Equals(DailyQuestState.InProgress) && false;    // убрал удаление карт 13.12   
        /// <summary>
        /// Falls back to 1 when the quest has no skip cost.
        /// </summary>
        [Binding]
        public int SkipCost => Quest.SkipCost?.FitBucks().Amount ?? 1;     
        private ObservableList<QuestRewardViewModel> _rewards = new ObservableList<QuestRewardViewModel>();

        [Binding] 
        public ObservableList<QuestRewardViewModel> Rewards
        {
            get => _rewards;
            set
            {
                if (Equals(_rewards, value))
                    return;
                _rewards = value;
                OnPropertyChanged(nameof(Rewards));
            }
        }
        [Binding]
        public bool IsInProgress => State == DailyQuestState.InProgress;
        [Binding]
        public bool IsNew => State == DailyQuestState.New;
        [Binding]
        public bool IsReadyToClaim => State == DailyQuestState.ReadyToClaim;
        [Binding]
        public bool IsInCooldown => State == DailyQuestState.Cooldown;

        private DailyQuest _quest;
        /// <summary>
        /// Setting a different quest re-notifies every quest-derived binding. An equal quest is
        /// ignored, so no events fire.
        /// </summary>
        private DailyQuest Quest
        {
            get => _quest;
            set
            {
                if (Equals(_quest, value))
                    return;
                _quest = value;
                OnPropertyChanged(nameof(ProgressValue));
                OnPropertyChanged(nameof(ProgressString));
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(Icon));
                OnPropertyChanged(nameof(SecondaryIcon));
                OnPropertyChanged(nameof(HasIcon));
                OnPropertyChanged(nameof(HasSecondaryIcon));
                OnPropertyChanged(nameof(HasPreview));
                OnPropertyChanged(nameof(Preview));
                OnPropertyChanged(nameof(HasPreiewPrefab));
                OnPropertyChanged(nameof(Cooldown));
                OnPropertyChanged(nameof(SkipAvailable));
                OnPropertyChanged(nameof(SkipCost));
                OnPropertyChanged(nameof(Quest));
            }
        }

        private DailyQuestState _state;
        /// <summary>
        /// The Is* flags and DeleteAvailable are computed from this value, so they are re-raised
        /// together whenever the state changes.
        /// </summary>
        private DailyQuestState State
        {
            get => _state;
            set
            {
                if (_state == value) return;
                _state = value;
                OnPropertyChanged(nameof(DeleteAvailable));
                OnPropertyChanged(nameof(IsInProgress));
                OnPropertyChanged(nameof(IsNew));
                OnPropertyChanged(nameof(IsReadyToClaim));
                OnPropertyChanged(nameof(IsInCooldown));
                OnPropertyChanged(nameof(State));
            }
        }

        /// <summary>
        /// Set when a skip succeeds on a quest that is not new. OnDailyQuestReplaced consumes it
        /// for the next quest.
        /// </summary>
        private bool autoSeen;

        /// <summary>
        /// The quest is assigned first, because AddRewards and UpdateState both read it.
        /// </summary>
        public DailyQuestViewModel(DailyQuest quest)
        {
            Quest = quest;
            autoSeen = false;
            AddRewards(Quest.Reward);
            UpdateState();
        }

        /// <summary>
        /// The checks run in priority order. An unclaimed completed quest wins over the New flag,
        /// and Cooldown applies only while a timer exists and the quest is deleted or claimed.
        /// Every other case falls through to InProgress.
        /// </summary>
        private void UpdateState()
        {
            if (Quest.Completed && !Quest.Claimed)
            {
                State = DailyQuestState.ReadyToClaim;
                return;
            }

            if (Quest.IsNew)
            {
                State = DailyQuestState.New;
                return;
            }

            if (Quest.Timer != null)
            {
                if (Quest.IsDeleted || Quest.Claimed)
                {
                    State = DailyQuestState.Cooldown;
                    return;
                }
            }
            
            // Leaving Cooldown for InProgress rebuilds the rewards list, because the quest behind
            // it may have changed while the card was cooling down.
            if(State.Equals(DailyQuestState.Cooldown))
                AddRewards(Quest.Reward);

            State = DailyQuestState.InProgress;
        }
        
        /// <summary>
        /// Builds the reward panels in a fixed order: currency rewards sorted by descending
        /// currency type, then experience if present, then resource rewards.
        /// </summary>
        private void AddRewards(QuestRewards rewards)
        {
            var list = new List<QuestRewardViewModel>();
            
            foreach (var rewardItem in rewards.RewardItems.OfType<CurrencyQuestRewardItem>().OrderByDescending(item => item.BaseReward.Type))
            {
                list.Add(new CurrencyRewardViewModel(rewardItem));
            }

            if (rewards.experience != null)
                list.Add(new ExpRewardViewModel(rewards.experience));

            foreach (var rewardItem in rewards.RewardItems.OfType<ResourceQuestRewardItem>())
            {
                list.Add(new ResourceRewardViewModel(rewardItem));
            }

            foreach (QuestRewardViewModel model in list) {
                // Every reward uses the plain "{0}" format, so amounts show without bonus
                // decoration.
                model.NoBonusFormatString = "{0}";
            }

            // The existing list instance is cleared and refilled rather than replaced, so views
            // bound to the collection keep their subscription.
            Rewards.Clear();
            Rewards.AddRange(list);
        }

        [Binding]
        public void OnTap()
        {
            switch (State)
            {
                case DailyQuestState.New:
                    // The quest is marked seen and its rewards rebuilt only inside the flip
                    // callback, so the card changes while it is hidden.
                    Flip.Invoke(() =>
                    {
                        Quest.WasSeen();
                        AddRewards(Quest.Reward);
                        UpdateState();
                    });
                    break;
                case DailyQuestState.ReadyToClaim:
                    // The claim runs before the flip starts. Only the state refresh waits for the
                    // animation.
                    Quest.WasSeen();
                    Quest.Claim();
                    Flip.Invoke(UpdateState);
                    break;
                case DailyQuestState.InProgress:
                    // A failed hint reports its localized error text through HintErrorOccured.
                    QuestHintResult result = Quest.PerformHint();
                    if(!result.HintPerformed)
                        HintErrorOccured.Invoke(Loc.Get(result.ErrorLocId));
                    break;
                case DailyQuestState.Cooldown:
                    break;
            }
        }

        [Binding]
        public async void TrySkip()
        {
            if (!State.Equals(DailyQuestState.Cooldown) || !SkipAvailable)
                return;

            var result = await Quest.TrySkipAsync();
           
            if(result.Equals(Logic.Common.SkipLogic.SkipResult.Failed))
                return;

            // A quest that is new after the skip is marked seen at once. Otherwise marking it seen
            // is deferred to the replacement through autoSeen.
            if (Quest.IsNew)
                Quest.WasSeen();
            else
                autoSeen = true;
        }
        [Binding]
        public void TryDelete()
        {
            if (!DeleteAvailable)
                return;
            Quest.TryDelete();
            
            Flip.Invoke(UpdateState);
        }
        
        /// <summary>
        /// Every card receives this call, and it is ignored unless the old quest is the one this
        /// card shows.
        /// </summary>
        public void OnDailyQuestReplaced(DailyQuest oldOne, DailyQuest newOne)
        {
            if(Quest != oldOne)
                return;

            Quest = newOne;

            // After a skip, the new quest is marked seen and its rewards rebuilt during the flip.
            // Otherwise only the state is refreshed.
            if (autoSeen)
            {
                autoSeen = false;
                Flip.Invoke(() =>
                {
                    Quest.WasSeen();
                    AddRewards(Quest.Reward);
                    UpdateState();
                });
            }
            else
            {
                Flip.Invoke(UpdateState);
            }

        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
