/*
 * Network message naming a piece of equipment that broke; it counts as outdated unless that
 * equipment still awaits help.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.Network.Messages
{
    public class EquipmentBrokenMessage : Message
    {
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [JsonProperty("equipment_id")]
        public int EquipmentId { get; set; }

        /// <summary>
        /// Outdated when the equipment is not found, because a null state differs from
        /// BrokenHelpRequested, or when it is in any other state.
        /// </summary>
        public override bool IsOutdated
        {
            get
            {
                Logic.Estate.Equipment equipment = EquipmentManager.FindEquipment(EquipmentId);
                if (equipment?.state != EquipmentState.BrokenHelpRequested)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
