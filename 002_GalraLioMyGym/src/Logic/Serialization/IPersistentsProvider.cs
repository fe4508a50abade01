using System.Collections.Generic;

namespace GalraLio.MyGym.Logic.Serialization
{
    /// <summary>
    /// The game's persistent parts, in load order (highest LoadPriority first); the saver builds
    /// and loads the save through them.
    /// </summary>
    public interface IPersistentsProvider
    {
        List<IPersistent> Persistents { get; }
    }
}
