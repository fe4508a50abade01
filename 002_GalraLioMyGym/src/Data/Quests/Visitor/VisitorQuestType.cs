/*
 * Kind of a visitor quest; None is first, so it is the default value.
 */
namespace GalraLio.MyGym.Data.Quests.Visitor
{
    public enum VisitorQuestType
    {
        None,
        Exercise,
        Stats,
    }
}
