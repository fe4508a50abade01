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

// Imported by the destination converters although nothing they use lives there.
namespace GalraLio.MyGym.Views.Navigation { }
