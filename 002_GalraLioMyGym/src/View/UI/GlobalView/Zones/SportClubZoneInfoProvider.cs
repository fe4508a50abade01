/*
 * Sport club zone sign: availability comes from the sportsmen logic and the timer from the sport
 * club room's skippable process. Status icons are the lane-quest icon unless the current lane
 * quest is waiting for new quests, plus one icon per sportsman whose exercise is complete, chosen
 * by sportsman type. When the room's expansion timer has finished, the boxing or tennis room icon
 * is added for expand level 1 or 2. A click either shows a locked message or moves to the room,
 * depending on the feature result.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView.Zones
{
    public class SportClubZoneInfoProvider : UnblockableZoneInfoProvider
    {
        [Inject] public LogicSportsmen Sportsmen { get; set; }

        [Inject] public SportLaneQuestLogic Quests { get; set; }

        [Inject] public IRoomManager RoomManager { get; set; }

        protected override string ZoneNameKey => "unlockSportClubHeader";

        protected override CanUseFeatureResult FeatureAvailable => Sportsmen.CanUseMyFeature;

        protected override ITimedProcess TimedProcess => RoomManager.Get<SportClubRoom>().Skippable;

        protected override IEnumerable<Sprite> GetStatusIcons()
        {
            if (this.Quests.CurrentLaneQuest.State != LaneQuestState.WaitForNewQuests)
            {
                yield return Icons.GlobalView.LaneQuestsAvailable;
            }
            
            foreach (var sportsman in Sportsmen.members
                .Where(sportsman => sportsman.state == PersonState.ExerciseComplete))
            {
                yield return SingletonResource<GUICollections>.instance.sportsmenIcons.GetSportsmanIcon(sportsman
                    .sportsmanType);
            }

            var skippable = RoomManager.Get<SportClubRoom>().Skippable;
            // A skippable with SkipMode None counts as having no running process, and TimeLeft at
            // or below zero means the expansion is finished. Levels other than 1 and 2 add no
            // icon.
            if (skippable != null && skippable.SkipMode != SkipMode.None && skippable.TimeLeft <= 0f)
            {
                var level = RoomManager.Get<SportClubRoom>().ExpandLevel;
                switch (level)
                {
                    case 1:
                        yield return Icons.GlobalView.BoxingRoomIcon;
                        break;
                    case 2:
                        yield return Icons.GlobalView.TennisRoomIcon;
                        break;
                }
            }
        }

        public override void OnSignClicked()
        {
            var type =  RoomManager.GetRoomNameOfType(RoomType.SportClub);
            
            // Available and LockedNeededLevel both show the locked view. Its message key is
            // "unlock" plus the room name plus "Message", formatted with the required level.
            // AvailableForUnlock and Pending move to the room; other result types do nothing.
            switch (FeatureAvailable.Type)
            {
                case CanUseFeatureResult.ResultType.Available:
                case CanUseFeatureResult.ResultType.LockedNeededLevel:
                    GameObject.FindObjectOfType<RoomsPresenterBase>()
                        .GetRoomOfType(RoomType.SportClub)
                        .ShowLockedView(Loc.Get($"unlock{type}Message", FeatureAvailable.Level));
                    break;
                case CanUseFeatureResult.ResultType.AvailableForUnlock:
                case CanUseFeatureResult.ResultType.Pending:
                    RoomManager.TryTransitTo(RoomType.SportClub);
                    break;
            }
        }
    }
}
