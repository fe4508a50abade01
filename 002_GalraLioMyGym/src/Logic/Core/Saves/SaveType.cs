namespace GalraLio.MyGym.Logic.Core.Saves
{
    /// <summary>
    /// How soon a requested save is written (see SaveScheduler): Soon and Big at the end of the
    /// current frame, Immediate at once. OnThisFrame and Regular are the frame-end save under the
    /// names their callers use, Config a big one.
    /// </summary>
    public enum SaveType
    {
        Soon,
        Big,
        Immediate,
        OnThisFrame = Soon,
        Regular = Soon,
        Config = Big,
    }
}
