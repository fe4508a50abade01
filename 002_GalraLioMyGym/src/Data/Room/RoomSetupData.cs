/*
 * Unity-serialized design settings for one room, read through IRoomSetupDataInfo's explicit
 * members. The max and initial size fields count blocks in BlockGrid mode but cells for Fixed and
 * Linear, so the size getters convert them according to the mode. Queue and spawn settings pass
 * straight through. Any mode without a case in a switch reports RoomCoordinates.Zero.
 */
using System;
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Data.Room
{
    [Serializable]
    public class RoomSetupData : IRoomSetupDataInfo
    {
        string IRoomSetupDataInfo.name => name;
        RoomType IRoomSetupDataInfo.roomType => roomType;
        RoomExpandMode IRoomSetupDataInfo.roomExpandMode => roomExpandMode;
        /// <summary>
        /// Only BlockGrid has a block size; every other mode reports 0.
        /// </summary>
        int IRoomSetupDataInfo.blockSize => roomExpandMode == RoomExpandMode.BlockGrid ? expandStepOrBlockSize : 0;

        /// <summary>
        /// Fixed and Linear rooms start at their maximum size and ignore the initial size fields.
        /// In BlockGrid the size in cells is blocks times block size minus 1, so 16 blocks of 4
        /// cells give 63.
        /// </summary>
        RoomCoordinates IRoomSetupDataInfo.initialSizeInCells
        {
            get
            {
                switch (roomExpandMode)
                {
                    case RoomExpandMode.Fixed: return new RoomCoordinates(maxSizeX, maxSizeY);
                    case RoomExpandMode.Linear: return new RoomCoordinates(maxSizeX, maxSizeY);
                    case RoomExpandMode.BlockGrid: return new RoomCoordinates(initialSizeX * expandStepOrBlockSize - 1, initialSizeY * expandStepOrBlockSize - 1);
                    default: return RoomCoordinates.Zero;
                }
            }
        }

        /// <summary>
        /// A Fixed room counts as a single block. Linear is not handled here, so it reports zero
        /// blocks.
        /// </summary>
        RoomCoordinates IRoomSetupDataInfo.initialSizeInBlocks
        {
            get
            {
                switch (roomExpandMode)
                {
                    case RoomExpandMode.Fixed: return RoomCoordinates.One;
                    case RoomExpandMode.BlockGrid: return new RoomCoordinates(initialSizeX, initialSizeY);
                    default: return RoomCoordinates.Zero;
                }
            }
        }

        /// <summary>
        /// Same conversion as the initial size, but using the max size fields. In BlockGrid, a max
        /// size of 60 with a block size of 10 gives 599 cells.
        /// </summary>
        RoomCoordinates IRoomSetupDataInfo.maxSizeInCells
        {
            get
            {
                switch (roomExpandMode)
                {
                    case RoomExpandMode.Fixed: return new RoomCoordinates(maxSizeX, maxSizeY);
                    case RoomExpandMode.Linear: return new RoomCoordinates(maxSizeX, maxSizeY);
                    case RoomExpandMode.BlockGrid: return new RoomCoordinates(maxSizeX * expandStepOrBlockSize - 1, maxSizeY * expandStepOrBlockSize - 1);
                    default: return RoomCoordinates.Zero;
                }
            }
        }

        /// <summary>
        /// Only Fixed and BlockGrid have a size in blocks; Linear reports zero.
        /// </summary>
        RoomCoordinates IRoomSetupDataInfo.maxSizeInBlocks
        {
            get
            {
                switch (roomExpandMode)
                {
                    case RoomExpandMode.Fixed: return RoomCoordinates.One;
                    case RoomExpandMode.BlockGrid: return new RoomCoordinates(maxSizeX, maxSizeY);
                    default: return RoomCoordinates.Zero;
                }
            }
        }

        int IRoomSetupDataInfo.FloorTilesCount => floorTilesCount;
        int IRoomSetupDataInfo.autoFillUpRoomLimit => autoFillUpRoomLimit;
        int IRoomSetupDataInfo.autoFillUpQueueLimit => autoFillUpQueueLimit;
        int IRoomSetupDataInfo.queueRunThreshold => queueRunThreshold;
        float IRoomSetupDataInfo.queueSpawnChancePerFreeSlotPerMinute => queueSpawnChancePerFreeSlotPerMinute;
        int IRoomSetupDataInfo.adaptiveSpawnRateStartLevel => adaptiveSpawnRateStartLevel;
        float IRoomSetupDataInfo.delayQueueStart => delayQueueStart;
        bool IRoomSetupDataInfo.noSpawnWhenTutorialRunning => noSpawnWhenTutorialRunning;

        [SerializeField]
        protected string name;
        [SerializeField]
        protected RoomType roomType;
        [Header("Expand mode")]
        [Tooltip("Expand mode:\n" +
            ".Fixed: fixed size room in cells;\n" +
            "Linear: room of irregular size that is unlocked part by part;" +
            "BlockGrid: room that is unlocked block by block that form a regular grid;" +
            "SideBySide: room unlocked in small steps defined by expandStepOrCellSize by each side.")]
        [SerializeField]
        public RoomExpandMode roomExpandMode;

        [Tooltip("Expand step in cells in 'SideBySide' mode or block size in cells in 'BlockGrid' mode, not valid in other modes.")]
        [SerializeField, Range(0, 10)]
        protected int expandStepOrBlockSize = 1;

        [Header("Sizes")]

        [Tooltip("Maximum size by X in blocks in 'BlockGrid' mode or in cells in other modes.")]
        [SerializeField, Range(1, 100)]
        protected int maxSizeX = 60;

        [Tooltip("Maximum size by Y in blocks in 'BlockGrid' mode or in cells in other modes.")]
        [SerializeField, Range(1, 100)]
        protected int maxSizeY = 60;

        [Tooltip("Initial size in cells in 'SideBySide' mode. Not used in other modes, it's always at maximum size.")]
        [SerializeField, Range(1, 100)]
        protected int initialSizeX = 16;

        [Tooltip("Initial size in cells in 'SideBySide' mode. Not used in other modes, it's always at maximum size.")]
        [SerializeField, Range(1, 100)]
        protected int initialSizeY = 16;

        [Tooltip("Number of floor tiles in each block")]
        [SerializeField]
        protected int floorTilesCount = 5;

        [Header("Queue settings")]

        [Tooltip("Try to fill up room with auto-generated persons until it reaches limit (but no more than room support by game logic rules).")]
        [SerializeField]
        protected int autoFillUpRoomLimit;

        [Tooltip("Try to fill up room's queue with auto-generated persons until it reaches limit (but no more than room's queue can accept).")]
        [SerializeField]
        protected int autoFillUpQueueLimit;

        [SerializeField]
        [Tooltip("Spawned in-queue persons are run instead of walk if there's less persons than this threshold await in queue.")]
        protected int queueRunThreshold = 1;
        
        [Tooltip("Spawn chance (0..1 based) per free slot in queue per minute passed from previous spawn.")]
        [SerializeField]
        protected float queueSpawnChancePerFreeSlotPerMinute = 1;

        [SerializeField]
        [Tooltip("Adaptive chance-based queue spawn rate algorithm starting level.")]
        protected int adaptiveSpawnRateStartLevel = 1;
        [SerializeField]
        protected float delayQueueStart;
        [SerializeField]
        protected bool noSpawnWhenTutorialRunning;

        /// <summary>
        /// The parameterless constructor keeps every field default. The named constructor sets only
        /// the name.
        /// </summary>
        public RoomSetupData() { }

        public RoomSetupData(string name)
        {
            this.name = name;
        }
    }
}
