/*
 * Fetches friend suggestions for the current client with a GET. The suggestion list, its expiry
 * time and the seconds until expiry arrive in PossibleFriendsResponseData.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net;
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests.Social {
	public class GetPossibleFriendsRequest : ApiRequest<GenericResponseStatus, PossibleFriendsResponseData> {
		#region Properties
		public override bool IsAllowedInReadOnly => true;
		public override string Uri => "/api/followers/find/" + CurrentClientId;
		public override HttpMethods Method => HttpMethods.Get;
		#endregion
		protected override void AddStatusHandlings(IDictionary<HttpStatusCode, GenericResponseStatus> statusHandlings) {
			base.AddStatusHandlings(statusHandlings);
			// A 404 is reported as Ok. Because 404 is not an acceptable code here, no body is
			// parsed for it.
			statusHandlings[HttpStatusCode.NotFound] = GenericResponseStatus.Ok;
		}
	}

	#region Nested  
	[JsonObject]
	public class PossibleFriendsResponseData {
		[JsonProperty("suggestions", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		public FriendInfo[] records;

		/// <summary>
		/// The field named myRecord holds the "expires_in" time.
		/// </summary>
		[JsonProperty("expires_in", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		public System.DateTime myRecord;

		[JsonProperty("seconds_till_expire", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		public float secondsTillExpire;
	}
	#endregion
}
