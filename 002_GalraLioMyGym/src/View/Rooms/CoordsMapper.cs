/*
 * Converts positions between logic or room-cell space and Unity world space using one scale
 * factor, cellSize, on the X and Z axes, with Y left at 1. Update computes the forward and inverse
 * scale vectors that every conversion reads, so it must run before any conversion; until then the
 * cached scales are all zero. Conversions to room coordinates either floor or round the scaled
 * position. The Align variants also offset by half an object's oriented footprint, plus an
 * optional shift, so a world position stands for the object's centre while the cell coordinates
 * stand for its corner.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms
{
    [Serializable]
    public struct CoordsMapper
    {
        /// <summary>
        /// This is the fallback Update uses when cellSize is zero or negative, for example in an
        /// unset serialized struct.
        /// </summary>
        public static readonly float defaultCellSize = 0.1f;

        [Range(0.01f, 10.0f)]
        public float cellSize;
        public bool flipX;
        public bool flipY;

        /// <summary>
        /// The forward scale maps logic units to world units: X and Z are multiplied by cellSize
        /// and Y passes through. The 2D copy keeps the same X,Z pair for vectors whose y component
        /// stands for world Z.
        /// </summary>
        private Vector3 roomCoordsScale;
        private Vector2 roomCoordsScale2;
        /// <summary>
        /// These are the inverse scales; a zero component maps to zero instead of causing a
        /// division by zero.
        /// </summary>
        private Vector3 invRoomCoordsScale;
        private Vector2 invRoomCoordsScale2;

        /// <summary>
        /// The scales are recomputed only when forced or while they are still all zero, so a later
        /// change to cellSize needs forceUpdate=true. For example, cellSize 0.1 gives a scale of
        /// (0.1, 1, 0.1) and an inverse of (10, 1, 10).
        /// </summary>
        public void Update(bool forceUpdate = false)
        {
            // The Range attribute only limits the inspector, so this check stops a zero or
            // negative value from reaching the inverse computation.
            if (cellSize <= 0f)
            {
                cellSize = defaultCellSize;
            }

            if (forceUpdate || roomCoordsScale == Vector3.zero)
            {
                roomCoordsScale = new Vector3(cellSize * 1.0f, 1.0f, cellSize * 1.0f);
                roomCoordsScale2 = new Vector2(roomCoordsScale.x, roomCoordsScale.z);
                invRoomCoordsScale = new Vector3(
                    roomCoordsScale.x != 0 ? (1 / roomCoordsScale.x) : 0,
                    roomCoordsScale.y != 0 ? (1 / roomCoordsScale.y) : 0,
                    roomCoordsScale.z != 0 ? (1 / roomCoordsScale.z) : 0);
                invRoomCoordsScale2 = new Vector2(invRoomCoordsScale.x, invRoomCoordsScale.z);
            }
        }

        /// <summary>
        /// With cellSize 0.1, logic position (10, 2, 20) becomes world position (1, 2, 2).
        /// </summary>
        public Vector3 ConvertPositionFromLogic(Vector3 posInLogicScale)
        {
            return Vector3.Scale(posInLogicScale, roomCoordsScale);
        }

        public Vector2 ConvertPositionFromLogic(Vector2 posInLogicScale)
        {
            return Vector2.Scale(posInLogicScale, roomCoordsScale2);
        }

        public Vector3 ConvertPositionToLogic(Vector3 posInWorldScale)
        {
            return Vector3.Scale(posInWorldScale, invRoomCoordsScale);
        }

        public Vector2 ConvertPositionToLogic(Vector2 posInWorldScale)
        {
            return Vector2.Scale(posInWorldScale, invRoomCoordsScale2);
        }

        /// <summary>
        /// Flooring maps any point inside a cell to that cell's index. With cellSize 0.1, world
        /// (0.25, -0.05) scales to (2.5, -0.5) and floors to (2, -1), because floor rounds toward
        /// negative infinity.
        /// </summary>
        public RoomCoordinates ConvertPositionToRoomCoordinates(Vector2 localPosInWorldScale)
        {
            var localPosInRoomCellScale = Vector2.Scale(invRoomCoordsScale2, localPosInWorldScale);
            return new RoomCoordinates
            {
                x = Mathf.FloorToInt(localPosInRoomCellScale.x),
                y = Mathf.FloorToInt(localPosInRoomCellScale.y)
            };
        }

        /// <summary>
        /// Rounds to the nearest cell corner instead of the containing cell. Mathf.RoundToInt sends
        /// halves to the even integer, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public RoomCoordinates ConvertPositionToRoomCoordinatesRounded(Vector2 localPosInWorldScale)
        {
            var localPosInRoomCellScale = Vector2.Scale(invRoomCoordsScale2, localPosInWorldScale);
            return new RoomCoordinates
            {
                x = Mathf.RoundToInt(localPosInRoomCellScale.x),
                y = Mathf.RoundToInt(localPosInRoomCellScale.y)
            };
        }

        /// <summary>
        /// This 3D variant reads world X and Z into room x and y and ignores world Y.
        /// </summary>
        public RoomCoordinates ConvertPositionToRoomCoordinates(Vector3 localPosInWorldScale)
        {
            var localPosInRoomCellScale = Vector3.Scale(invRoomCoordsScale, localPosInWorldScale);
            return new RoomCoordinates
            {
                x = Mathf.FloorToInt(localPosInRoomCellScale.x),
                y = Mathf.FloorToInt(localPosInRoomCellScale.z)
            };
        }

        public RoomCoordinates ConvertPositionToRoomCoordinatesRounded(Vector3 localPosInWorldScale)
        {
            var localPosInRoomCellScale = Vector3.Scale(invRoomCoordsScale, localPosInWorldScale);
            return new RoomCoordinates
            {
                x = Mathf.RoundToInt(localPosInRoomCellScale.x),
                y = Mathf.RoundToInt(localPosInRoomCellScale.z)
            };
        }

        /// <summary>
        /// Half the footprint is subtracted, so the input is treated as the object's centre and the
        /// result is its corner cell. Example: with cellSize 0.1, world (0.5, 0.5) and size (2, 3),
        /// the scaled point is (5, 5); subtracting (1, 1.5) gives (4, 3.5), which floors to (4, 3).
        /// </summary>
        public RoomCoordinates AlignPositionToRoomCoordinates(Vector2 localPosInWorldScale, RoomCoordinates orientedSize)
        {
            var localPosInRoomCoordsScale = Vector2.Scale(invRoomCoordsScale2, localPosInWorldScale);
            return new RoomCoordinates
            {
                x = Mathf.FloorToInt(localPosInRoomCoordsScale.x - (orientedSize.x * 0.5f)),
                y = Mathf.FloorToInt(localPosInRoomCoordsScale.y - (orientedSize.y * 0.5f))
            };
        }

        /// <summary>
        /// The shift is in cell units because it is subtracted after scaling. Its z component
        /// offsets room y, matching how world Z maps to room y.
        /// </summary>
        public RoomCoordinates AlignPositionToRoomCoordinates(Vector2 localPosInWorldScale, RoomCoordinates orientedSize, Vector3 shift)
        {
            var localPosInRoomCoordsScale = Vector2.Scale(invRoomCoordsScale2, localPosInWorldScale);
            return new RoomCoordinates
            {
                x = Mathf.FloorToInt(localPosInRoomCoordsScale.x - (orientedSize.x * 0.5f) - shift.x),
                y = Mathf.FloorToInt(localPosInRoomCoordsScale.y - (orientedSize.y * 0.5f) - shift.z)
            };
        }

        public RoomCoordinates AlignPositionToRoomCoordinatesRounded(Vector2 localPosInWorldScale, RoomCoordinates orientedSize)
        {
            var localPosInRoomCoordsScale = Vector2.Scale(invRoomCoordsScale2, localPosInWorldScale);
            return new RoomCoordinates
            {
                x = Mathf.RoundToInt(localPosInRoomCoordsScale.x - (orientedSize.x * 0.5f)),
                y = Mathf.RoundToInt(localPosInRoomCoordsScale.y - (orientedSize.y * 0.5f))
            };
        }

        public RoomCoordinates AlignPositionToRoomCoordinatesRounded(Vector2 localPosInWorldScale, RoomCoordinates orientedSize, Vector3 shift)
        {
            var localPosInRoomCoordsScale = Vector2.Scale(invRoomCoordsScale2, localPosInWorldScale);
            return new RoomCoordinates
            {
                x = Mathf.RoundToInt(localPosInRoomCoordsScale.x - (orientedSize.x * 0.5f) - shift.x),
                y = Mathf.RoundToInt(localPosInRoomCoordsScale.y - (orientedSize.y * 0.5f) - shift.z)
            };
        }

        /// <summary>
        /// Works like the shifted, rounded 2D variant, but reads world Z as room y.
        /// </summary>
        public RoomCoordinates AlignPositionToRoomCoordinatesRounded(Vector3 localPosInWorldScale, RoomCoordinates orientedSize, Vector3 shift)
        {
            var localPosInRoomCoordsScale = Vector3.Scale(invRoomCoordsScale, localPosInWorldScale);
            return new RoomCoordinates
            {
                x = Mathf.RoundToInt(localPosInRoomCoordsScale.x - (orientedSize.x * 0.5f) - shift.x),
                y = Mathf.RoundToInt(localPosInRoomCoordsScale.z - (orientedSize.y * 0.5f) - shift.z)
            };
        }

        /// <summary>
        /// Maps room x and y to world X and Z at height 0, which gives the cell's corner, not its
        /// centre.
        /// </summary>
        public Vector3 ConvertPositionFromRoomCooordinates(RoomCoordinates cellCoords)
        {
            return Vector3.Scale(roomCoordsScale, new Vector3(cellCoords.x, 0, cellCoords.y));
        }

        public Vector2 ConvertPosition2DFromRoomCooordinates(RoomCoordinates cellCoords)
        {
            return Vector2.Scale(roomCoordsScale2, new Vector2(cellCoords.x, cellCoords.y));
        }

        /// <summary>
        /// Half the footprint is added before scaling, giving the world centre of an object whose
        /// corner sits at cellCoords; this undoes the Align conversions. Example: cell (4, 3), size
        /// (2, 3) and cellSize 0.1 give (0.5, 0, 0.45).
        /// </summary>
        public Vector3 AlignPositionFromCellCooordinates(RoomCoordinates cellCoords, RoomCoordinates orientedSize)
        {
            return Vector3.Scale(roomCoordsScale, new Vector3(
                cellCoords.x + (orientedSize.x * 0.5f),
                0,
                cellCoords.y + (orientedSize.y * 0.5f)
            ));
        }

        /// <summary>
        /// shift.y becomes the world height unchanged because the Y scale is 1, while shift.x and
        /// shift.z are in cell units.
        /// </summary>
        public Vector3 AlignPositionFromRoomCooordinates(RoomCoordinates cellCoords, RoomCoordinates orientedSize, Vector3 shift)
        {
            return Vector3.Scale(roomCoordsScale, new Vector3(
                cellCoords.x + (orientedSize.x * 0.5f) + shift.x,
                shift.y,
                cellCoords.y + (orientedSize.y * 0.5f) + shift.z
            ));
        }
    }
}
