/*
 * Shows a hint for the backpack daily quest once that quest is completed but not yet claimed.
 * Subscribe listens for quest completions and also checks the current backpack quest at once, so a
 * quest finished before subscription is still caught. CheckQuest filters to the backpack type and
 * schedules TryShow after delay seconds with a DOTween delayed call. The isOpening flag blocks a
 * second schedule, and disposed, set in Unsubscribe, stops a pending call from showing after
 * teardown. A click forwards to the assigned lootbox view's TryCollect.
 */
using DG.Tweening;
using JetBrains.Annotations;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Rewards.Lootboxes;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class BackPackSmartHint : SmartHintButton
    {
        /// <summary>
        /// Seconds to wait before showing the hint, limited to 1 to 5 in the Inspector.
        /// </summary>
        [Range(1, 5), EditorAssigned, SerializeField]
        protected float delay = 3;

        [EditorAssigned]
        [SerializeField]
        private LootboxView viewModel;
        private bool disposed;
        private bool isOpening;

        [Inject]
        public LogicQuests Quests { get; set; }
        [Inject]
        public QuestCompleted<DailyQuest, DailyQuestData> QuestCompleted { get; set; }

        public override void OnClick()
        {
            viewModel.TryCollect();
        }

        private void OnQuestCompleted(DailyQuest dailyQuest)
        {
            CheckQuest(dailyQuest);
        }

        protected override void Subscribe()
        {
            QuestCompleted.AddListener(OnQuestCompleted);

            // First throws if no daily quest has the BackPack type, so Subscribe requires such a
            // quest to exist.
            var dailyQuest = Quests.DailyQuests.Quests
                .First(q => q.DailyQuestType == DailyQuestType.BackPack);

            CheckQuest(dailyQuest);
        }

        private void CheckQuest(DailyQuest dailyQuest)
        {
            if (dailyQuest.DailyQuestType == DailyQuestType.BackPack
                && dailyQuest.Completed && !dailyQuest.Claimed)
            {
                if (isOpening)
                {
                    return;
                }

                isOpening = true;

                //need to wait for recieve all rewards before
                DOVirtual.DelayedCall(delay, () =>
                {
                    if (!disposed)
                    {
                        TryShow();
                    }
                });
            }
        }

        protected override void Init()
        {
        }

        protected override void Unsubscribe()
        {
            QuestCompleted.RemoveListener(OnQuestCompleted);
            disposed = true;
        }
    }
}
