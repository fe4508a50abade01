/*
 * Gathers the objects that config values are applied to: the injected DataTables plus any object
 * added at runtime, exposed lazily as one sequence.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.RemoteConfiguration;

namespace GalraLio.MyGym.Core.Custom.impl
{
    /// <summary>
    /// The data tables come first, then the objects the addons registered, in order.
    /// </summary>
    public class ConfigurableProvider : IConfigurableProvider
    {
        [Inject] public DataTables DataTables { get; set; }

        private readonly List<object> configurables = new List<object>();

        public IEnumerable<object> Configurables
        {
            get
            {
                // When DataTables was not injected, the sequence holds only the added objects.
                if (DataTables != null)
                {
                    yield return DataTables;
                }

                // ToArray snapshots the list, so adding during enumeration does not throw; such
                // additions appear only on the next enumeration.
                foreach (var configurable in configurables.ToArray())
                {
                    yield return configurable;
                }
            }
        }

        public void AddObjectToConfigure(object configurable)
        {
            // No duplicate check: an object added twice is yielded twice.
            configurables.Add(configurable);
        }
    }
}
