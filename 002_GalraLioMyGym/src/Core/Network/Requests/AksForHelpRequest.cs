/*
 * Posts a help request for one equipment item: eid goes into the path after the current client's
 * id, and the class defines no request data of its own.
 */
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests {
	public class AksForHelpRequest : ApiRequest<GenericResponseStatus> {
		private readonly int eid;

		#region Properties

		public override string Uri => $"api/help/{CurrentClientId}/request/equip/{eid}";


		public override HttpMethods Method => HttpMethods.Post;

		#endregion
		public AksForHelpRequest(int eid) {
			this.eid = eid;
		}
	}
}
