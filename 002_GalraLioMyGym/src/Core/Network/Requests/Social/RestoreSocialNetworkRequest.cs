/*
 * Sends a POST whose path names the current client id, the social network and the network id to
 * restore.
 */
using System;
using BestHTTP;
using GalraLio.MyGym.Core.Social;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class RestoreSocialNetworkRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly SocialNetworkType network;
        private readonly string networkId;

        /// <summary>
        /// CurrentClientId is read each time Uri is evaluated, not captured in the constructor like
        /// the other two values.
        /// </summary>
        public override string Uri => "/api/social/restore/" + CurrentClientId + "/" + network + "/" + networkId;
        public override HTTPMethods Method => HTTPMethods.Post;

        public RestoreSocialNetworkRequest(SocialNetworkType network, string networkId)
        {
            this.network = network;
            this.networkId = networkId;
        }
    }
}
