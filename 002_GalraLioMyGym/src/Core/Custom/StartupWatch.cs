using System.Diagnostics;

namespace GalraLio.MyGym.Core.Custom
{
    /// <summary>
    /// Times the game's loading: started when the app context maps its bindings, stopped when the
    /// splash is removed.
    /// </summary>
    public class StartupWatch : Stopwatch
    {
    }
}
