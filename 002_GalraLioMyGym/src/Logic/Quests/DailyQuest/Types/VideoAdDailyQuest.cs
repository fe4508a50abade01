/*
 * Advances one step for each rewarded video watched. Subscribe attaches the handler to the shared
 * advertisements event and Unsubscribe detaches it, so calls must be paired. A second Subscribe
 * without Unsubscribe would count each video twice. The hint selects advertising TV equipment if
 * there is one.
 */
namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    using GalraLio.MyGym.Core.Advertisements;
    using GalraLio.MyGym.Core.Strange.Signals;
    using Data;
    using Data.Estate;
    using Data.Estate.Static;
    using Data.Quests.DailyQuest;
    using Estate;
    using Estate.Facade;
    using UnityEngine;
    using View.UI;
    using View.UI.Windows;
    using View.UI.Windows.General;
    using View.UI.WindowTypes;
    using Visitor;
    public class VideoAdDailyQuest : DailyQuest
    {
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }
        
        public override DailyQuestType DailyQuestType
        {
            get { return DailyQuestType.VideoAd; }
        }

        public override string Title
        {
            get { return Loc.Get("dailyQuestTypeVideoAdQuestSubTitle"); }
        }

        public override Sprite Icon
        {
            get { return Icons.General.AdIcon; }
        }

        public VideoAdDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data, modifiers)
        {
        }

        public override void Subscribe()
        {
            // Until Subscribe is called, the quest never progresses.
            Advertisements.instance.onRewardedVideoWatched += OnRewardedVideoWatched;
        }

        private void OnRewardedVideoWatched()
        {
            CompleteStep();
        }

        public override void Unsubscribe()
        {
            Advertisements.instance.onRewardedVideoWatched -= OnRewardedVideoWatched;
        }

        public override QuestHintResult PerformHint()
        {
            // The lookup is by the AdvertisingTV subtype. Unlike the other hints, no window is
            // hidden here, and finding no equipment gives Error.
            var equipment = EquipmentManager.FindEquipment(-1, EstateType.Subtype.AdvertisingTV);
            if (equipment != null)
            {
                EquipmentManager.SelectEquipmentRequest(equipment.id);
                return QuestHintResult.Ok;
            }
            return QuestHintResult.Error;
        }
    }
}
