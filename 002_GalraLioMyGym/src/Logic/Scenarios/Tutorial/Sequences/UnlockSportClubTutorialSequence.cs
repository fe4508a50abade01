/*
 * Tutorial for unlocking the sport club, kept only if a club room exists and is still at expand
 * level 0. It becomes needed when the player's level reaches the value the club room's
 * GetNextExpandLevel returns.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Tutorial;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences
{
    public class UnlockSportClubTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }

        private string sportClubRoomName;

        public override string Id => "TutorSequenceSportClubUnlock";

        /// <summary>
        /// Example: with GetNextExpandLevel returning 5 and expand level 0, a level 4 player gives
        /// false and a level 5 player gives true. Any expand level above 0 gives false.
        /// </summary>
        public override bool IsNeeded => RoomManager.Get<SportClubRoom>().ExpandLevel == 0
                                         && PlayerProfile.level >= RoomManager
                                                                   .Get(RoomType.Club)
                                                                   .GetNextExpandLevel();

        public override bool Init()
        {
            sportClubRoomName = RoomManager.GetRoomNameOfType(RoomType.Club);

            if (sportClubRoomName == null)
            {
                return false;
            }

            if (RoomManager.Get<SportClubRoom>().ExpandLevel > 0)
            {
                return false;
            }

            return true;
        }
    }
}
