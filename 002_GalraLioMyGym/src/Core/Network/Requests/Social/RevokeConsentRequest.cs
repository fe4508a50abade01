/*
 * Sends a POST with no request data to the profile revoke path for the current client id.
 */
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests.Social {
	public class RevokeConsentRequest : ApiRequest<GenericResponseStatus> {
		public override string Uri => "/api/profile/revoke/" + this.CurrentClientId;
		public override HttpMethods Method => HttpMethods.Post;
	}
}
