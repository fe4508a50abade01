/*
 * Downloads a friend's saved profile by friend id with a GET. Because TResponse is byte[], the
 * body text is Base64-decoded into Result.
 */
using GalraLio.MyGym.Core.Network.Shared;
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests {
	public class GetFriendsProfileRequest : ApiRequest<DownloadFriendSaveStatus, byte[]> {

		#region Fields

		private readonly string friendId;

		#endregion

		#region properties
		public override bool IsAllowedInReadOnly => true;


		public override string Uri => "/api/profile/friend/" + friendId;


		public override HttpMethods Method => HttpMethods.Get;


		public override ContentType ContentType => ContentType.OctetStream;
		#endregion

		public GetFriendsProfileRequest(string friendId) {
			this.friendId = friendId;
		}
	}
}
