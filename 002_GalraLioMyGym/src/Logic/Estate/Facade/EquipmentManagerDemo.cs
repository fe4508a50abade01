using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Estate.Events;

namespace GalraLio.MyGym.Logic.Estate.Facade
{
    /// <summary>
    /// Equipment of a gym being visited: it is shown and can be selected, nothing else (no use,
    /// edit, purchase or sale). Selecting the selected equipment again sends a reselection, on
    /// which the presenter offers help with a repair the owner asked for; the finished repair is sent
    /// to the owner as the visitor's help.
    /// </summary>
    public class EquipmentManagerDemo : EquipmentManagerBase
    {
        [Inject] public GalraLio.MyGym.Core.Network.IServerApi ServerApi { get; set; }

        private int selectedEquipmentId_ = EquipmentData.InvalidId;

        public override bool hasSelection => selectedEquipmentId_ != EquipmentData.InvalidId;

        public override int selectedEquipmentId => selectedEquipmentId_;

        public override bool IsSelected(int equipmentActorId) => selectedEquipmentId_ == equipmentActorId;

        protected override void PreStart()
        {
            base.PreStart();
            canEditEquip = false;
        }

        public override bool SelectEquipmentRequest(int id)
        {
            Equipment eq = null;
            if (id == selectedEquipmentId_)
            {
                if (id != EquipmentData.InvalidId && equipmentsAutoKey.TryGetValue(id, out eq))
                {
                    StaticEvent<EquipmentReselectionEvent.Delegate, Equipment>.Send(eq);
                }
                return true;
            }

            if (id != EquipmentData.InvalidId && !(equipmentsAutoKey.TryGetValue(id, out eq) && eq.isSelectable))
            {
                return false;
            }

            // The new selection is stored before the events go out, and the old equipment hears
            // of its deselection first.
            equipmentsAutoKey.TryGetValue(selectedEquipmentId_, out var old);
            selectedEquipmentId_ = id;
            if (old != null)
            {
                StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Send(old, false);
            }
            if (eq != null)
            {
                StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Send(eq, true);
            }
            return true;
        }

        public override async System.Threading.Tasks.Task<bool> ProvideHelp(string friendId, int equipmentId)
        {
            return (await ServerApi.HelpFixEquipmentAsync(friendId, equipmentId)).IsOk;
        }
    }
}
