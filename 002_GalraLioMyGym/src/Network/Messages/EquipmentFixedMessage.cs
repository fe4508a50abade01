/*
 * Network message saying that another player fixed a piece of equipment, carrying the helper's
 * name, social id, network and profile id. On arrival it hands itself to the equipment manager. It
 * then stays subscribed to state changes until that equipment goes from BrokenHelpReceived to
 * Idle, and at that point removes itself.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.Network.Messages
{
    public class EquipmentFixedMessage : Message
    {
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public EquipmentStateChanged EquipmentStateChanged { get; set; }

        [JsonProperty("equipment_id")]
        public int EquipmentId { get; set; }

        [JsonProperty("helper_name")]
        public string Name { get; set; }

        [JsonProperty("helper_social_id")]
        public string SocialId { get; set; }

        [JsonProperty("helper_network"), JsonConverter(typeof(StringEnumConverter))]
        public SocialNetworkType SocialNetworkType { get; set; }

        [JsonProperty("profile_id")]
        public string ProfileId { get; set; }

        /// <summary>
        /// Valid only while the equipment exists and is in BrokenHelpRequested or
        /// BrokenHelpReceived. A missing item gives a null state and so counts as outdated.
        /// </summary>
        public override bool IsOutdated
        {
            get
            {
                Logic.Estate.Equipment equipment = EquipmentManager.FindEquipmentById(EquipmentId);
                if (equipment?.state != EquipmentState.BrokenHelpReceived
                    && equipment?.state != EquipmentState.BrokenHelpRequested)
                    {
                        return true;
                    }

                return false;
            }
        }

        public override void OnMessageArrived()
        {
            // Subscribes before notifying the manager, so a state change raised during that call
            // is not missed.
            EquipmentStateChanged.AddListener(OnEquipmentStateChanged);

            EquipmentManager.OnEquipmentFixedByFriend(this);
        }

        private void OnEquipmentStateChanged(Data.Estate.Info.IEquipmentInfo equipmentInfo,
            EquipmentState oldState)
        {
            // Other equipment and other transitions are ignored, and the listener stays attached.
            if (equipmentInfo.id == EquipmentId && equipmentInfo.state == EquipmentState.Idle
                && oldState == EquipmentState.BrokenHelpReceived)
            {
                EquipmentStateChanged.RemoveListener(OnEquipmentStateChanged);

                Remove();
            }
        }

        public override string ToString()
        {
            // ProfileId is left out of the text.
            return string.Format("{0}: {1}, {2}: {3}, {4}: {5}, {6}: {7}", "EquipmentId", EquipmentId, "Name", Name,
                "SocialId", SocialId, "SocialNetworkType", SocialNetworkType);
        }
    }
}
