namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest
{
    public enum LaneQuestState
    {
        Tutorial,
        ProgressAccumulation,
        WaitForNewQuests,
    }
}
