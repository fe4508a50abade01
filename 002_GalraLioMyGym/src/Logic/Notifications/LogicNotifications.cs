namespace GalraLio.MyGym.Logic.Notifications
{
    /// <summary>
    /// The main mode's local reminders (daily quests, equipment assembled, visitor finished,
    /// resources delivered, lane quests). The game context binds it, but nothing asks it for a
    /// reminder, so it holds no schedule of its own.
    /// </summary>
    public class LogicNotifications
    {
    }
}
