using System.Collections.Generic;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.Presentation.Providers
{
    /// <summary>
    /// The equipment presenter as other presenters and views see it: the equipment actors, the
    /// selection and edit mode.
    /// </summary>
    public interface IEquipmentInteractionProvider
    {
        IDictionary<int, IEquipmentActor> Equipment { get; }
        int selectedEquipmentId { get; }
        bool isInEditMode { get; }

        event OnEquipmentSelected onEquipmentSelected;
        event OnEquipmentDeselected onEquipmentDeselected;
        event OnEquipmentDestroyed onEquipmentDestroyed;

        IEquipmentActor GetEquipmentActor(int equipmentId);
        IEquipmentActor ActorOf(IEquipmentInfo equipment);
        void SelectEquipmentRequest(int equipmentId, bool allowDeselectionIfSelected = false);
        void DeselectEquipmentRequest();
        void DeselectEquipmentIfSelectedRequest(int equipmentId);
    }
}
