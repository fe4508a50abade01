namespace GalraLio.MyGym.Presentation.Providers
{
    /// <summary>
    /// Something that tells when a room becomes active or inactive (a room view, or the club
    /// presenter for all rooms).
    /// </summary>
    public interface IActivateDeactiavateWatchable
    {
        event RoomActivatedEvent onRoomActivatedEvent;
        event RoomDeactivatedEvent onRoomDeactivatedEvent;
    }
}
