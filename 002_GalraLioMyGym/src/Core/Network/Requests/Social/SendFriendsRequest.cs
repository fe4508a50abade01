/*
 * Uploads the player's social identity and friend ids for one social network, with the network
 * name placed in the path. The data is copied from UserSocialInfo at construction. The status
 * table maps 201, 403 and 404 to SendFriendsStatus values, and a response body can name a
 * conflicted profile.
 */
using System;
using System.Collections.Generic;
using System.Net;
using BestHTTP;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Social;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class SendFriendsRequest : ApiRequest<SendFriendsStatus, PostFriendsResponseData>
    {
        private readonly string socialNetworkName;
        private readonly string socialNetworkId;
        private readonly string name;
        private readonly string email;
        private readonly string[] friendsIDs;
        
        public override string Uri => $"/api/friends/{CurrentClientId}/{socialNetworkName}";
        protected override HttpStatusCode[] AcceptableCodes => new[] { HttpStatusCode.Created };
        public override HTTPMethods Method => HTTPMethods.Post;

        public SendFriendsRequest(UserSocialInfo info)
        {
            socialNetworkName = info.SocialNetwork.ToString();
            socialNetworkId = info.Id;
            name = info.Name;
            email = info.Email;
            // Copied into a new array here, so later changes to info.Friends do not affect the
            // upload.
            friendsIDs = info.Friends.ToArray();
        }

        protected override object GetRequestData()
        {
            // A null email is sent as an empty string.
            return new FriendsApiPostRequestData(socialNetworkId, name, email ?? string.Empty, friendsIDs ?? new string[0]);
        }

        protected override void AddStatusHandlings(IDictionary<HttpStatusCode, SendFriendsStatus> statusHandlings)
        {
            // The base entries go in first, so these three assignments replace whatever the base
            // set for the same codes.
            base.AddStatusHandlings(statusHandlings);
            statusHandlings[HttpStatusCode.Created] = SendFriendsStatus.Conflict;
            statusHandlings[HttpStatusCode.Forbidden] = SendFriendsStatus.AnotherIDUsed;
            statusHandlings[HttpStatusCode.NotFound] = SendFriendsStatus.AnotherIDUsed;
        }
    }
    
    public class FriendsApiPostRequestData
    {
        public string id;
        public string name;
        public string email;
        public string[] friends;

        public FriendsApiPostRequestData (string id, string name, string email, string[] friends) 
        {
            this.id = id;
            this.name = name;
            this.friends = friends;
            this.email = email;
        }
    }
    
    public class PostFriendsResponseData
    {
        /// <summary>
        /// Read from the JSON field "conflicted_profile".
        /// </summary>
        [JsonProperty("conflicted_profile")] public string ConflictedSave { get; set; }
    }
}
