namespace GalraLio.MyGym.Logic.Serialization
{
    /// <summary>
    /// When a logic component wants the game saved (LogicComponent.ScheduleSave turns it into a
    /// SaveType request).
    /// </summary>
    public enum ScheduledSaveType
    {
        SaveOnThisFrame,
        SaveSoon,
    }
}
