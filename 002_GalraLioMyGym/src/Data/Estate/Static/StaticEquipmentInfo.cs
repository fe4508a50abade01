/*
 * Layout data for one fixed equipment slot. The static EquipmentData constructor reads its
 * placement, isEditable and initiallyLocked.
 */
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Data.Estate.Static
{
    public struct StaticEquipmentInfo
    {
        /// <summary>
        /// An estate type id, not an EstateType object.
        /// </summary>
        public int estateType;
        public EquipmentPlacement placement;
        public int showAtLevel;
        public bool initiallyLocked;
        public bool isEditable;

        public StaticEquipmentInfo(int estateType, EquipmentPlacement placement, int showAtLevel, bool initiallyLocked, bool isEditable)
        {
            this.estateType = estateType;
            this.placement = placement;
            this.showAtLevel = showAtLevel;
            this.initiallyLocked = initiallyLocked;
            this.isEditable = isEditable;
        }
    }
}
