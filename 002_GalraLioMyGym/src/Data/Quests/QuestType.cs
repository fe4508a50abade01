/*
 * The four quest kinds: visitor, daily, juice and sport.
 */
namespace GalraLio.MyGym.Data.Quests
{
    public enum QuestType
    {
        Visitor,
        Daily,
        Juice,
        Sport,
    }
}
