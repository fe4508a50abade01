/*
 * Defines the LaneQuestPersistentData save component: the first-enter flag, quest and objective
 * data, the lane quest state with its timer, and a flag for a failed progress accumulation.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest;
using SportLaneQuest = GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using GalraLio.MyGym.Core.Timer;


namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("LaneQuestPersistentData")]
    public class LaneQuestSaveModel : IComponentSave
    {
        /// <summary>
        /// The stored key is spelled fisrtEnter. Changing it would stop existing saves from loading
        /// this value.
        /// </summary>
        [JsonProperty(PropertyName = "fisrtEnter")]
        public bool firstEnter = true;

        /// <summary>
        /// The version-23 converter edits the rewards inside these entries.
        /// </summary>
        public SportLaneQuestData[] questDatas;

        public SportObjectiveData[][] objectiveDatas;

        public SportLaneQuest.LaneQuestState questState;

        public TimerFloat questStateTimer;
        public bool isLastProgressAccumulationFailed;
    }
}
