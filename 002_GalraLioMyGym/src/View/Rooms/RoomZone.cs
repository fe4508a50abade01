/*
 * Describes a named spot in a room as a point, circle or rectangle on the ground plane at a fixed
 * height, and produces random positions and headings inside it.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms
{
  [System.Serializable]
  public class RoomZone
  {
    public enum ZoneType
    {
      Point,
      Circle,
      Rect
    }

    public string name;
    public ZoneType type;
    public Vector2 position;
    public float height;
    [Range( 0, 360 )]
    public float heading;
    [Range( 0, 360 )]
    public float headingRandomizationAngle;
    public Vector2 size;

    public Vector3 GenerateRandomPointInsideZone()
    {
      switch (type)
      {
        case ZoneType.Point:
          return new Vector3(position.x, height, position.y);

        case ZoneType.Circle:
          // The circle's radius is size.x.
          var xz1 = position + Random.insideUnitCircle * size.x;
          return new Vector3(xz1.x, height, xz1.y);

        case ZoneType.Rect:
          // The rectangle is centered on position: a size of (4, 2) gives offsets between -2 and 2
          // on x and between -1 and 1 on z.
          var xz2 = position + new Vector2(size.x * (Random.value - 0.5f), size.y * (Random.value - 0.5f));
          return new Vector3(xz2.x, height, xz2.y);

        default:
          // An unknown type yields the zero vector.
          return default(Vector3);
      }
    }

    public Vector3 GenerateRandomPointInsideZone( out float heading )
    {
      // The heading is spread evenly around the base value and wraps past 360: heading 350 with
      // angle 40 ranges from 330 to 370, so 365 becomes 5.
      heading = headingRandomizationAngle > 0
        ? ( this.heading + headingRandomizationAngle * ( Random.value - 0.5f ) ) % 360
        : this.heading;
      return GenerateRandomPointInsideZone();
    }

    public static string wholeRoom
    {
      get { return "_room"; }
    }
  }
}
