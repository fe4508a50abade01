/*
 * Completes a step whenever the daily bonus is claimed, by listening to the static
 * DailyBonusClaimed event between Subscribe and Unsubscribe. Its hint opens the daily bonus
 * window, but only while the bonus is available.
 */
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Core.Content;
using UnityEngine;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using static GalraLio.MyGym.View.UI.Icons;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class DailyBonusDailyQuest : DailyQuest
    {
        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }

        
        public DailyBonusDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data, modifiers) { }

        public override DailyQuestType DailyQuestType => DailyQuestType.ClaimDailyReward;
        public override string Title => Data.Loc.Get("dailyQuestTypeClaimDailyRewardQuestSubTitle");

        public override Sprite Icon => General.DailyBonus;

        public override void Subscribe()
        {
            // The static event holds a reference to this quest until Unsubscribe removes the
            // handler, so the two calls must be paired.
            DailyBonusClaimed.Event += OnDailyBonusClaimedEvent;
        }

        private void OnDailyBonusClaimedEvent()
        {
            // Every claim counts; no other condition is checked.
            CompleteStep();
        }

        public override void Unsubscribe()
        {
            DailyBonusClaimed.Event -= OnDailyBonusClaimedEvent;
        }

        public override QuestHintResult PerformHint()
        {
            // When the bonus is unavailable, no window is requested and an error result is
            // returned.
            if (!LogicQuests.DailyBonus.IsAvailable())
            {
                return QuestHintResult.Error;
            }

            WindowRequestSignal.Dispatch(new View.UI.WindowTypes.DailyBonus());
            return QuestHintResult.Ok;
        }
    }
}
