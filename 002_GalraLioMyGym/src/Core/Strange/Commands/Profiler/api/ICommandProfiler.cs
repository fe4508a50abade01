using System.Collections.Generic;
using strange.extensions.command.api;

namespace GalraLio.MyGym.Core.Strange.Commands.Profiler.api
{
    /// <summary>
    /// Times commands between StartWatch and CheckPointWatch and collects one log per checkpoint.
    /// </summary>
    public interface ICommandProfiler
    {
        /// <summary>Hands over the logs collected so far and starts a new list.</summary>
        List<Custom.api.ICommandLog> ToClear { get; }

        void StartWatch(ICommand command);

        void CheckPointWatch(ICommand command);
    }
}
