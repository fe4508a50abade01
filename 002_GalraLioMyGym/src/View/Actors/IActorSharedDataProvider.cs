namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// What the presenter of a kind of actor shares with all its actors; each kind extends it.
    /// </summary>
    public interface IActorSharedDataProvider
    {
    }
}
