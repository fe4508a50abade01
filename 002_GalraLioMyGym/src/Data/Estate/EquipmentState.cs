namespace GalraLio.MyGym.Data.Estate
{
    /// <summary>
    /// Life cycle of a piece of equipment. Saved as its number (Idle is left out of the save), so
    /// new values go at the end.
    /// </summary>
    public enum EquipmentState
    {
        Idle,
        WorkPending,
        Working,
        Waiting,
        Assembling,
        AssemblyComplete,
        Broken,
        BrokenHelpRequested,
        BrokenHelpReceived,
        Repairing,
        Locked,
        ShopMode,

        /// <summary>
        /// Free for use: the callers pair it with isUsable and "unoccupied", which hold only in
        /// Idle, so it names the same value.
        /// </summary>
        Available = Idle,
        Operational = Idle,
    }
}
