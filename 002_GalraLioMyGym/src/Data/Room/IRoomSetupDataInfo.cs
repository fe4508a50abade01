using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Data.Room
{
    /// <summary>
    /// Read-only setup of a room, as set in the scene: its type, size limits and queue settings.
    /// </summary>
    public interface IRoomSetupDataInfo
    {
        string name { get; }
        RoomType roomType { get; }
        RoomExpandMode roomExpandMode { get; }
        int blockSize { get; }
        RoomCoordinates initialSizeInCells { get; }
        RoomCoordinates initialSizeInBlocks { get; }
        RoomCoordinates maxSizeInCells { get; }
        RoomCoordinates maxSizeInBlocks { get; }
        int FloorTilesCount { get; }
        int autoFillUpRoomLimit { get; }
        int autoFillUpQueueLimit { get; }
        int queueRunThreshold { get; }
        float queueSpawnChancePerFreeSlotPerMinute { get; }
        int adaptiveSpawnRateStartLevel { get; }
        float delayQueueStart { get; }
        bool noSpawnWhenTutorialRunning { get; }
    }
}
