/*
 * Sends a POST with no request data to the profile delete path for the current client id.
 */
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests.Social {
	public class DeleteAccountRequest : ApiRequest<GenericResponseStatus> {
		public override string Uri => "/api/profile/delete/" + this.CurrentClientId;
		public override HttpMethods Method => HttpMethods.Post;
	}
}
