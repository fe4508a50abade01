/*
 * Holds the runtime state of one block in a room's block grid and derives its positions from
 * blockCoords and the conductor's blockSize. OriginCoords and CenterWorldPosition work in cell
 * coordinates, and CenterWorldPosition is mapped to world space through coordsMapper and the room
 * transform. LocalPos skips the mapper and scales by its cellSize instead.
 */
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    public class BlockRuntimeData
    {
        public RoomConductor RoomConductor { get; set; }
        public bool unlocked;
        public RoomBlock Block;
        public RoomCoordinates blockCoords;
        public UnblockableCell UnblockableCell;

        public BlockRuntimeData(RoomCoordinates blockCoords, bool unlocked, RoomConductor roomConductor)
        {
            this.blockCoords = blockCoords;
            this.unlocked = unlocked;
            RoomConductor = roomConductor;
            UnblockableCell = null;
        }

        public Vector3 CenterWorldPosition
        {
            get
            {
                // Cell coordinates of the block's centre: with blockSize 4, block (2,1) starts at
                // cell (8,4) and its centre is (10,6).
                var centerPosition =
                    new RoomCoordinates(RoomConductor.RoomSetupDataInfo.blockSize / 2,
                                        RoomConductor.RoomSetupDataInfo.blockSize / 2);

                var blockCenterCoordinates =
                    new RoomCoordinates(blockCoords.x * RoomConductor.RoomSetupDataInfo.blockSize,
                                        blockCoords.y * RoomConductor.RoomSetupDataInfo.blockSize) + centerPosition;

                var pos = RoomConductor.roomObject.transform.TransformPoint(
                    RoomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(blockCenterCoordinates));

                return pos;
            }
        }

        public Vector3 LocalPos
        {
            get
            {
                // Without a conductor there is no block size to scale by, so the origin is
                // returned.
                if (RoomConductor == null)
                {
                    return Vector3.zero;
                }

                // Block edge length in local units: blockSize 4 and cellSize 0.5 give 2, so block
                // (2,1) sits at (5, 0, 3).
                var cellSize = RoomConductor.RoomSetupDataInfo.blockSize * RoomConductor.coordsMapper.cellSize;

                return new Vector3(blockCoords.x * cellSize + cellSize * 0.5f, 0, blockCoords.y * cellSize + cellSize * 0.5f);
            }
        }

        public RoomCoordinates OriginCoords
        {
            get
            {
                return new RoomCoordinates(blockCoords.x * RoomConductor.RoomSetupDataInfo.blockSize,
                                           blockCoords.y * RoomConductor.RoomSetupDataInfo.blockSize);
            }
        }
    }
}
