/*
 * A stored amount, tagged with the storable type it counts.
 */
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.PlayerProfile
{
    public interface IResource : IHasAmount
    {
        StorableType Type { get; }
    }
}
