using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Presentation.Providers
{
    /// <summary>
    /// Events of the equipment presentation, told with the equipment's id.
    /// </summary>
    public delegate void OnEquipmentSelected(int id, IEquipmentInfo equipmentInfo);

    public delegate void OnEquipmentDeselected(int id);

    public delegate void OnEquipmentDestroyed(int id);

    public delegate void EquipmentPlacementUpdated(int id, EquipmentPlacement placement);
}
