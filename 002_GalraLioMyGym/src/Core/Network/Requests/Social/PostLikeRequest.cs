/*
 * Posts a like from the current client for profileId and parses the reply into the same
 * LikesResponseData that GetLikesRequest uses.
 */
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests.Social {
	public class PostLikeRequest : ApiRequest<GenericResponseStatus, LikesResponseData> {

		#region Fields

		private readonly string profileId;

		#endregion

		#region Properties

		public override string Uri => "api/like/" + CurrentClientId + "/" + profileId;


		public override HttpMethods Method => HttpMethods.Post;

		#endregion

		public PostLikeRequest(string profileId) {
			this.profileId = profileId;
		}
	}
}
