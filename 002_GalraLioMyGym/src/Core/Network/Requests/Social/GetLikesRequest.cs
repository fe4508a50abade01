/*
 * Reads like data for profileId with a GET, with the current client id and profileId both in the
 * path. The reply fills LikesResponseData.
 */
using Newtonsoft.Json;
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests.Social {

	public class GetLikesRequest : ApiRequest<GenericResponseStatus, LikesResponseData> {

		#region Fields

		private readonly string profileId;

		#endregion

		#region Properties
		public override bool IsAllowedInReadOnly => true;
		public override string Uri => "api/likes/" + CurrentClientId + "/" + profileId;
		public override HttpMethods Method => HttpMethods.Get;
		#endregion

		public GetLikesRequest(string profileId) {
			this.profileId = profileId;
		}
	}

	#region Nested 
	public class LikesResponseData {
		/// <summary>
		/// Absent fields default to 0 and false. PostLikeRequest parses its reply into this same
		/// type.
		/// </summary>
		[JsonProperty("likes", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		public int Likes;

		[JsonProperty("liked", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		public bool Liked;
	}
	#endregion
}
