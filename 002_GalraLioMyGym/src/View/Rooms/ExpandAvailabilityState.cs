namespace GalraLio.MyGym.View.Rooms
{
    /// <summary>
    /// What a room view's expand icon shows. The club presenter sets None, ExpandAvailable,
    /// ExpandPending (timer running) or ExpandComplete; the fixed and linear rooms also react to
    /// Available, Recommended and SpecialOffer.
    /// </summary>
    public enum ExpandAvailabilityState
    {
        None,
        Available,
        Recommended,
        SpecialOffer,
        ExpandAvailable,
        ExpandPending,
        ExpandComplete,
    }
}
