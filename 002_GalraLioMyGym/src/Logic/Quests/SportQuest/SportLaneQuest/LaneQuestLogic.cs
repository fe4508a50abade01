/*
 * Holds the runtime state of one sport lane quest scope: the current lane state, a timer for that
 * state and a flag for a failed progress accumulation, on top of the quest collection it inherits
 * from QuestScope.
 */
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Timer;
using static GalraLio.MyGym.Data.DataTables;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Quests.Base;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest
{
    public class LaneQuestLogic : QuestScope<SingleSportLaneQuest, SportLaneQuestData>
    {
        public LaneQuestState State { get; set; }
        public TimerFloat CurrentStateTimer { get; set; }
        
        public bool IsLastProgressAccumulationFailed { get; set; }
        
        /// <summary>
        /// Reports the inherited quests list's count, widened to float.
        /// </summary>
        public float QuestsCount
        {
            get { return quests.Count; }
        }
    }
}
