/*
 * Tutorial sequence offered only while the player profile is at exactly level 1. Its Id is the key
 * LogicTutorial records once it is finished.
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
    public class InitialTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }

        public override bool IsNeeded => PlayerProfile.level == 1;

        public override string Id => "TutorSequenceVisitorQuest";
    }
}
