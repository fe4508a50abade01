/*
 * Fetches the current client's friends and linked networks with a GET. A 404 is reported as
 * NotExists.
 */
using System.Collections.Generic;
using System.Net;
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests.Social {
	public class GetFriendsRequest : ApiRequest<GetFriendsStatus, FriendsApiGetResponseData> {
		#region Properties
		public override bool IsAllowedInReadOnly => true;
		public override string Uri => "/api/friends/" + this.CurrentClientId;
		public override HttpMethods Method => HttpMethods.Get;
		#endregion

		protected override void AddStatusHandlings(IDictionary<HttpStatusCode, GetFriendsStatus> statusHandlings) {
			base.AddStatusHandlings(statusHandlings);
			statusHandlings[HttpStatusCode.NotFound] = GetFriendsStatus.NotExists;
		}
	}

	#region Nested
	public class FriendsApiGetResponseData {
		public FriendInfo[] friends;
		public NetworkInfo[] networks;

		public FriendsApiGetResponseData(FriendInfo[] friends, NetworkInfo[] networks) {
			this.friends = friends;
			this.networks = networks;
		}

		/// <summary>
		/// JSON deserialization starts from these empty arrays, so fields the reply omits stay
		/// empty rather than null.
		/// </summary>
		public FriendsApiGetResponseData() {
			this.friends = new FriendInfo[0];
			this.networks = new NetworkInfo[0];
		}
	}
	#endregion
}
