using System.Collections.Generic;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    /// <summary>
    /// The objects whose [ConfigProperty] members are filled once configs are fetched.
    /// </summary>
    public interface IConfigurableProvider
    {
        IEnumerable<object> Configurables { get; }

        void AddObjectToConfigure(object configurable);
    }
}
