using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.Events
{
    /// <summary>
    /// Marker shown under the equipment being moved: it covers the equipment's footprint and shows
    /// an arrow on each side the equipment can still move to inside the room.
    /// </summary>
    public class EquipmentMovementMarker : MonoBehaviour
    {
        public Transform footprint;

        /// <summary>
        /// Arrows towards growing x, shrinking x, growing y and shrinking y room coordinates.
        /// </summary>
        public GameObject arrowXPlus;
        public GameObject arrowXMinus;
        public GameObject arrowYPlus;
        public GameObject arrowYMinus;

        /// <summary>
        /// Scales the footprint to the equipment's size (in cells) and turns it with the
        /// equipment's heading, less the model's own extra rotation.
        /// </summary>
        public void UpdateSize(Vector2 size, int heading, float additionalRotation)
        {
            var target = footprint != null ? footprint : transform;
            target.localScale = new Vector3(size.x, 1f, size.y);
            target.localRotation = Quaternion.Euler(0f,
                EquipmentPlacement.GetHeadingDegrees(heading) - additionalRotation, 0f);
        }

        /// <summary>
        /// Shows the arrows of the sides where one more step keeps the equipment inside the room;
        /// wall-mounted equipment moves only along its wall.
        /// </summary>
        public void UpdateState(EquipmentPlacement placement, RoomCoordinates size, RoomCoordinates roomSize, bool wallMounted)
        {
            var oriented = size.GetOrientedSize(placement.Heading);
            var position = placement.Position;
            bool alongX = !wallMounted || placement.Heading % 2 == 0;
            bool alongY = !wallMounted || placement.Heading % 2 == 1;
            SetArrow(arrowXPlus, alongX && position.x + oriented.x < roomSize.x);
            SetArrow(arrowXMinus, alongX && position.x > 0);
            SetArrow(arrowYPlus, alongY && position.y + oriented.y < roomSize.y);
            SetArrow(arrowYMinus, alongY && position.y > 0);
        }

        private static void SetArrow(GameObject arrow, bool visible)
        {
            if (arrow != null)
            {
                arrow.SetActive(visible);
            }
        }
    }
}
