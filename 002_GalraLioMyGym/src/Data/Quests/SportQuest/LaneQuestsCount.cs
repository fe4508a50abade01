/*
 * Pairs a starting level with a count of quests.
 */
namespace GalraLio.MyGym.Data.Quests.SportQuest
{
    public class LaneQuestsCount
    {
        public int startLevel;
        public int questsCount;
    }
}
