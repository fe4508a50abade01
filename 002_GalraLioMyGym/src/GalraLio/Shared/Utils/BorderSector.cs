using System;
using GalraLio.MyGym.Rooms;

namespace GalraLio.Shared.Utils
{
    /// <summary>
    /// One wall piece of a block grid: the block it stands on, the side it faces (as a rotation)
    /// and its kind. Equal sectors describe the same wall.
    /// </summary>
    public readonly struct BorderSector : IEquatable<BorderSector>
    {
        public readonly BorderType Type;
        public readonly Rotation Rotation;
        public readonly GridPosition Position;

        public BorderSector(BorderType type, Rotation rotation, GridPosition position)
        {
            Type = type;
            Rotation = rotation;
            Position = position;
        }

        public bool Equals(BorderSector other) => Type == other.Type && Rotation == other.Rotation && Position.Equals(other.Position);

        public override bool Equals(object obj) => obj is BorderSector other && Equals(other);

        public override int GetHashCode() => ((int) Type * 4 + (int) Rotation) ^ Position.GetHashCode();

        public static bool operator ==(BorderSector left, BorderSector right) => left.Equals(right);

        public static bool operator !=(BorderSector left, BorderSector right) => !left.Equals(right);
    }

    /// <summary>A block of the grid: Column is its x, Row its y.</summary>
    public readonly struct GridPosition : IEquatable<GridPosition>
    {
        public readonly int Column;
        public readonly int Row;

        public GridPosition(int column, int row)
        {
            Column = column;
            Row = row;
        }

        public bool EqualTo(RoomCoordinates coordinates) => coordinates.x == Column && coordinates.y == Row;

        public bool Equals(GridPosition other) => Column == other.Column && Row == other.Row;

        public override bool Equals(object obj) => obj is GridPosition other && Equals(other);

        public override int GetHashCode() => Column * 397 ^ Row;
    }
}
