/*
 * Tutorial sequence needed only at exactly player level 4, so the equality test stops it applying
 * once the player reaches level 5. Init fails when the room manager has no room name for the
 * exercise room type.
 */
using strange.extensions.injector.api;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class FourthLevelExercisesTutorialSequence : TutorialSequence
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public LogicTutorial Tutorial { get; set; }
        
        public override bool IsNeeded => PlayerProfile.level == 4;
        
        public override string Id => "FourthLevelExercisesTutorial";
        
        public override bool Init()
        {
            return RoomManager.GetRoomNameOfType(RoomType.Exercise) != null;
        }
    }
}
