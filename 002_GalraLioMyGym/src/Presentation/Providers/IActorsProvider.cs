using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.Presentation.Providers
{
    /// <summary>
    /// The live character actors by person id (null for an id without one).
    /// </summary>
    public interface IActorsProvider
    {
        ICharacterActor GetCharacterActorBy(int id);
    }
}
