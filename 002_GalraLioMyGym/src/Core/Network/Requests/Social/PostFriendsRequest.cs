/*
 * Posts a list of friend ids from one social network for the current client, sending the ids and
 * the network name as PostFriendsRequestData.
 */
using System.Collections.Generic;
using HttpMethods = BestHTTP.HTTPMethods;
using SocialNetworkType = GalraLio.MyGym.Core.Social.SocialNetworkType;

namespace GalraLio.MyGym.Core.Network.Requests.Social {
	public class PostFriendsRequest : ApiRequest<GenericResponseStatus> {
		List<string> friends;
		SocialNetworkType network;

		#region Properties
		public override string Uri => "/api/friends/" + this.CurrentClientId;


		public override HttpMethods Method => HttpMethods.Post;
		#endregion

		protected override object GetRequestData() => new PostFriendsRequestData { FriendIds = friends, Network = network.ToString() };


		public PostFriendsRequest(List<string> friends, SocialNetworkType network) {
			// The list is stored by reference, so changes the caller makes before the body is
			// built are sent.
			this.friends = friends;
			this.network = network;
		}
	}

	#region Nested
	public class PostFriendsRequestData {
		public List<string> FriendIds { get; set; }
		public string Network { get; set; }
	}
	#endregion
}
