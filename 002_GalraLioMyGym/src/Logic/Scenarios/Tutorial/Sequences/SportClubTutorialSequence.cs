/*
 * Sport club tutorial, needed when the club room sits at expand level 1. Init needs a club room to
 * exist, then listens for room unlocks so that completing the club unlock re-runs LogicTutorial's
 * selection. The listener is removed when the game mode context goes away.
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
    public class SportClubTutorialSequence : TutorialSequence
    {
        private string sportClubRoomName;

        [Inject] public LogicTutorial LogicTutorial { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public GameModeContextRemoved GameModeContextRemoved { get; set; }

        public override string Id => "TutorSequenceSportClubOpen";

        public override bool IsNeeded => RoomManager.Get<SportClubRoom>().ExpandLevel == 1;

        private void OnRoomUnlock(RoomType type)
        {
            if (type == RoomType.Club)
            {
                LogicTutorial.StartNeededSequences();
            }
        }

        public override bool Init()
        {
            // A null name makes Init return false, and LogicTutorial then discards the sequence
            // for this session.
            sportClubRoomName = RoomManager.GetRoomNameOfType(RoomType.Club);

            if (sportClubRoomName == null)
            {
                return false;
            }

            RoomManager.OnRoomUnlockComplete += OnRoomUnlock;
            GameModeContextRemoved.AddListener(CleanUp);

            return true;
        }

        private void CleanUp()
        {
            // It removes itself from the signal first, so this cleanup runs at most once per
            // subscription.
            GameModeContextRemoved.RemoveListener(CleanUp);
            RoomManager.OnRoomUnlockComplete -= OnRoomUnlock;
        }
    }
}
