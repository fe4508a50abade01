/*
 * Gives a gift to one friend with a GET request whose path holds the current client id and then
 * the friend id; only a generic status comes back, with no result body.
 */
using GalraLio.MyGym.Core.Network.Requests;
using JetBrains.Annotations;

namespace GalraLio.MyGym.Modules.Xmas.Network
{
    [UsedImplicitly]
    public class GiveGiftRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly string friendId;

        public override string Uri => "/api/xmas/givegift/" + CurrentClientId + "/" + friendId;

        public override BestHTTP.HTTPMethods Method => BestHTTP.HTTPMethods.Get;

        public GiveGiftRequest(string friendId)
        {
            this.friendId = friendId;
        }
    }
}
