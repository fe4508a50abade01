/*
 * Tutorial sequence with profile, room and data-table dependencies. It is needed only when the
 * player's level exactly equals the daily-quest start level read through DataTables.instance, so a
 * player past that level never gets it.
 */
using strange.extensions.injector.api;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class DailyQuestTutorialSequence : TutorialSequence
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public IRoomManager RoomManager { get; set; }
		
        [Inject]
        public DataTables DataTables { get; set; }

        public override string Id => "TutorDailyQuests";

        public override bool IsNeeded => PlayerProfile.level == DataTables.instance.balanceData.Quests.DailyQuests.startLevel;
    }
}
