/*
 * Exercise tutorial needed only at player level exactly 3. Init keeps it only when an equipment
 * room name is found.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class ThirdLevelExercisesTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public LogicTutorial Tutorial { get; set; }

        public override bool IsNeeded => PlayerProfile.level == 3;

        public override string Id => "ThirdLevelExercisesTutorial";

        public override bool Init()
        {
            // A null room name makes Init fail, which removes the sequence from this session's
            // candidates.
            return RoomManager.GetRoomNameOfType(RoomType.EquipmentRoom) != null;
        }
    }
}
