/*
 * Asks the server whether the current client may give a gift to one friend, using a GET request
 * whose path carries the client id and then the friend id, and reads the permission status from a
 * CanGiveGiftResponse.
 */
using System;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Network.Requests;
using BestHTTP;

namespace GalraLio.MyGym.Modules.Xmas.Network
{
    public class CanGiveGiftRequest : ApiRequest<GenericResponseStatus, CanGiveGiftResponse>
    {
        private readonly string friendId;

        public override string Uri => "/api/xmas/cangivegift/" + CurrentClientId + "/" + friendId;

        public override HTTPMethods Method => HTTPMethods.Get;

        public CanGiveGiftRequest(string friendId)
        {
            this.friendId = friendId;
        }
    }

    public class CanGiveGiftResponse
    {
        /// <summary>
        /// The status arrives as a string and is mapped to the CanGiveGiftStatus member with the
        /// same name.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [JsonProperty("status")]
        public CanGiveGiftStatus CanGiveGift { get; set; }
    }
}
