/*
 * Declares three static event channels: two carry a timed quest so it can be added to or dropped
 * from the per-frame time updates that LogicQuests runs, and one carries a claimed lane quest with
 * its index.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;

namespace GalraLio.MyGym.Logic.Quests.Events {
    public class SubscribeTimeUpdate : StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime> {
        public delegate void Delegate(IBaseQuestLogicTime quest);
    }
    
    public class UnSubscribeTimeUpdate : StaticEvent<UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime> {
        public delegate void Delegate(IBaseQuestLogicTime quest);
    }

    public class LaneQuestClaimedEvent : StaticEvent<LaneQuestClaimedEvent.Delegate, LaneQuestLogic, int> {
        public delegate void Delegate(LaneQuestLogic quest, int questIndex);
    }
}
