/*
 * Tutorial sequence for buying equipment, needed from player level 3 upward. Init returns false
 * when the room manager reports no room name for the exercise room type, so the sequence can't
 * start without one.
 */
using strange.extensions.injector.api;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class EquipTutorialSequence : TutorialSequence
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public IRoomManager RoomManager { get; set; }

        public override bool IsNeeded => PlayerProfile.level >= 3;

        public override string Id => "TutorBuyEquipQuest";

        public override bool Init()
        {
            return RoomManager.GetRoomNameOfType(RoomType.Exercise) != null;
        }
    }
}
