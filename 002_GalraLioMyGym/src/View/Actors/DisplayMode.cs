namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// How much of an actor a room shows: nothing, the actor alone, or the actor with its overhead
    /// UI (only the active room shows overhead UI).
    /// </summary>
    public enum DisplayMode
    {
        Hidden,
        ShowActorOnly,
        ShowActorAndOverheadUI,
    }
}
