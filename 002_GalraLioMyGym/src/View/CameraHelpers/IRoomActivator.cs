namespace GalraLio.MyGym.View.CameraHelpers
{
    /// <summary>
    /// Turns a room view on or off, keeping the request while the global view hides all rooms.
    /// </summary>
    public interface IRoomActivator
    {
        void SetActiveState(bool active);
    }
}
