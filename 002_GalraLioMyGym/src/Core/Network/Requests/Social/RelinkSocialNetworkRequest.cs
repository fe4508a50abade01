/*
 * Sends a POST whose path carries the current client id, the social network and the network id for
 * a relink.
 */
using System;
using BestHTTP;
using GalraLio.MyGym.Core.Social;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class RelinkSocialNetworkRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly SocialNetworkType network;
        private readonly string networkId;

        /// <summary>
        /// The path is built on each read, so CurrentClientId is taken at that moment, and the enum
        /// prints by its name, for example Facebook.
        /// </summary>
        public override string Uri => "/api/social/relink/" + CurrentClientId + "/" + network + "/" + networkId;
        public override HTTPMethods Method => HTTPMethods.Post;

        public RelinkSocialNetworkRequest(SocialNetworkType network, string networkId)
        {
            this.network = network;
            this.networkId = networkId;
        }
    }
}
