/*
 * Juice bar tutorial that waits for the juice bar to become usable. Init keeps it only while the
 * feature is not yet usable, and it subscribes to room unlocks. When a juice bar room unlock
 * completes, it asks LogicTutorial to pick a tutorial, by which time IsNeeded may be true. The
 * subscription lasts until the game mode context is removed.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences
{
    public class JuiceBarTutorialSequence : TutorialSequence
    {
        [Inject] public LogicJuiceBar LogicJuiceBar { get; set; }
        [Inject] public LogicTutorial LogicTutorial { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public GameModeContextRemoved GameModeContextRemoved { get; set; }

        public override string Id => "TutorSequenceJuiceBar";

        public override bool IsNeeded => LogicJuiceBar.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.CanUse;

        private void OnRoomUnlock(RoomType type)
        {
            if (type == RoomType.JuiceBar)
            {
                LogicTutorial.StartNeededSequences();
            }
        }

        public override bool Init()
        {
            // Returning false drops this sequence from LogicTutorial's candidates for the session,
            // so nothing is subscribed.
            if (LogicJuiceBar.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.CanUse)
            {
                return false;
            }

            RoomManager.OnRoomUnlockComplete += OnRoomUnlock;
            GameModeContextRemoved.AddListener(CleanUp);

            return true;
        }

        private void CleanUp()
        {
            GameModeContextRemoved.RemoveListener(CleanUp);
            RoomManager.OnRoomUnlockComplete -= OnRoomUnlock;
        }
    }
}
