/*
 * Sport agency tutorial, needed once the player level reaches the agency start level from balance
 * data and the club room has been expanded at least once. Init drops it when no club room name is
 * found.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class SportAgencyTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public DataTables DataTables { get; set; }

        public override string Id => "TutorSportAgencyQuest";

        /// <summary>
        /// Read through the static DataTables.instance on each access, not through the injected
        /// DataTables property.
        /// </summary>
        private int SportAgencyStartLevel => DataTables.instance.balanceData.Agency.startLevel;

        public override bool IsNeeded => PlayerProfile.level >= SportAgencyStartLevel
                                         && RoomManager.Get<SportClubRoom>().ExpandLevel > 0;

        public override bool Init()
        {
            return RoomManager.GetRoomNameOfType(RoomType.Club) != null;
        }
    }
}
