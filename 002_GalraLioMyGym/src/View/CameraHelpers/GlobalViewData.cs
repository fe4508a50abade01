/*
 * Holds the shared flag recording whether the global view is currently on.
 */
namespace GalraLio.MyGym.View.CameraHelpers
{
    public class GlobalViewData
    {
        public bool IsGlobalViewEnabled { get; set; }
    }
}
