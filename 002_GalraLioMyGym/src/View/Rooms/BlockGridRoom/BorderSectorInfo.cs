/*
 * Serializable border sector description. EqualsTo matches it against a live BorderSector by type,
 * rotation and position, comparing Position.x with the column and Position.y with the row.
 */
using System;
using GalraLio.Shared.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    [Serializable]
    public struct BorderSectorInfo
    {
        public BorderType Type;
        public Vector2 Position;
        public Rotation Rotation;

        public bool EqualsTo(BorderSector sector)
        {
            return Type == sector.Type && Rotation == sector.Rotation &&
                   Position.x.Equals(sector.Position.Column) &&
                   Position.y.Equals(sector.Position.Row);
        }
    }
}
