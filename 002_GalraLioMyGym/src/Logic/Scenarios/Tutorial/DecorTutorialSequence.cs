/*
 * Tutorial sequence for buying decor that never reports itself as needed. Init succeeds only when
 * the room manager returns a room name for the exercise room type.
 */
using strange.extensions.injector.api;
using System;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class DecorTutorialSequence : TutorialSequence
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public IRoomManager RoomManager { get; set; }

        public override bool IsNeeded => false;

        public override string Id => "TutorBuyDecorQuest";

        /// <summary>
        /// Lowest level requirement among decor estate types, raised to at least 8; non-decor
        /// entries count as int.MaxValue, so a table with no decor entries yields int.MaxValue.
        /// </summary>
        private int DecorStartLevel => Math.Max(8, DataTables.instance.estateTypes.Min(d =>
            d.Value.itemType == EstateType.Subtype.Decor ? d.Value.levelRequirement : int.MaxValue));

        public override bool Init()
        {
            return RoomManager.GetRoomNameOfType(RoomType.Exercise) != null;
        }
    }
}
