/*
 * A wall sector whose Id comes from fields set in the editor rather than from a border, so the Id
 * does not depend on InitWith. OuterWallsBuilder paints the presets whose Id.RoomBlock equals a
 * block's coordinates.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Rooms;
using GalraLio.Shared.Utils;
using UnityEngine;
using Rotation = GalraLio.Shared.Utils.Rotation;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls
{
    public class PresetWallSector : WallSector
    {
        [SerializeField, EditorAssigned]
        private Rotation rotation;
        [SerializeField, EditorAssigned]
        private BorderType borderType;
        [SerializeField, EditorAssigned]
        private int roomBlockX;
        [SerializeField, EditorAssigned]
        private int roomBlockY;

        /// <summary>
        /// Rebuilt on each read from the inherited number and the serialized type, rotation and
        /// block.
        /// </summary>
        public override WallSectorId Id
        {
            get
            {
                return new WallSectorId
                       {
                           Number = number,
                           Type = borderType,
                           Rotation = rotation,
                           RoomBlock = new RoomCoordinates(roomBlockX, roomBlockY)
                       };
            }
        }
    }
}
