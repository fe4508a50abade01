namespace GalraLio.MyGym.View.Rooms
{
    /// <summary>
    /// Why a room cannot be expanded now. The confirm window builds its message key
    /// "Expand.&lt;reason&gt;.Message" from the name.
    /// </summary>
    public enum CannotExpandReason
    {
        ExpandNotAvailable,
        LevelRequired,
        MaxExpandLevelReached,
        AtMaxExpandLevel,
        AvailableAtLevel,
        BlockedByWallEquipment,
    }
}
