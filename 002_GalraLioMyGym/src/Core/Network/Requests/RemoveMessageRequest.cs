/*
 * Removes one mailbox message, identified by mailId, for the current client with a POST to its
 * "remove" path; no request data is defined.
 */
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests {
	public class RemoveMessageRequest : ApiRequest<GenericResponseStatus> {

		#region Fields

		private readonly string mailId;

		#endregion

		#region Properties

		public override string Uri => "api/mailbox/" + CurrentClientId + "/" + mailId + "/remove";


		public override HttpMethods Method => HttpMethods.Post;

		#endregion

		public RemoveMessageRequest(string mailId) {
			this.mailId = mailId;
		}
	}
}
