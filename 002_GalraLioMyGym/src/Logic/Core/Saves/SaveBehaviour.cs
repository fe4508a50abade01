namespace GalraLio.MyGym.Logic.Core.Saves
{
    public enum SaveBehaviour
    {
        SaveEnabled,
        SaveDisabled,
    }

    /// <summary>
    /// Who blocks saving; each context that disabled saving must enable it again.
    /// </summary>
    public enum SaveBlockingContext
    {
        Initial,
        Tutorial,
        TrainerSequence,
        Reloading,
    }
}
