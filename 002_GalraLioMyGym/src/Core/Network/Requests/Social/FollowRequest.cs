/*
 * Makes the current client follow followeeId with a POST that defines no request data. Both ids
 * are joined into the path, follower first.
 */
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests.Social {
	public class FollowRequest : ApiRequest<GenericResponseStatus> {

		#region Fields

		private readonly string followeeId;

		#endregion

		#region Properties
		public override string Uri => "api/followers/follow/" + this.CurrentClientId + "/" + this.followeeId;
		public override HttpMethods Method => HttpMethods.Post;
		#endregion

		public FollowRequest(string followeeId) {
			this.followeeId = followeeId;
		}
	}
}
