/*
 * Server message announcing that a friend sent a Christmas gift. Its JSON fields describe the
 * sender. On arrival it hands a new Gift to the injected Xmas logic and then calls Remove() on
 * itself.
 */
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.Modules.Xmas.Logic;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Modules.Xmas.Network
{
    public class ChristmasGiftMessage : Message
    {
        [Inject]
        public IXmasLogic XmasLogic { get; set; }

        [JsonProperty("sender")]
        public string Sender { get; set; }

        [JsonProperty("sender_has_network")]
        public bool HasSocialNetwork { get; set; }

        [JsonProperty("sender_name")]
        public string SenderName { get; set; }

        [JsonProperty("sender_id")]
        public string SenderId { get; set; }

        [JsonProperty("sender_network")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public SocialNetworkType SocialNetwork { get; set; }

        public override bool IsOutdated => true;
        public override void OnMessageArrived()
        {
            // A fresh Gift with default values is passed on, and none of the sender fields is
            // copied into it.
            XmasLogic.OnFriendsGiftArrived(new Gift());
            Remove();
        }
    }
}
