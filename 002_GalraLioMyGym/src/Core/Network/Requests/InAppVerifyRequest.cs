/*
 * Posts a purchase receipt for verification under the current client's id.
 */
using System.Collections.Generic;
using System.Net;
using BestHTTP;
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests {
	public class InAppVerifyRequest : ApiRequest<PurchaseVerificationStatus> {
		private readonly string receipt;
		#region Properties
		public override string Uri => "/api/verify/" + CurrentClientId;


		public override HttpMethods Method => HttpMethods.Post;

		#endregion

		/// <summary>
		/// A 204 becomes VerificationFailed and a 404 becomes CannotPerformVerification.
		/// </summary>
		protected override void AddStatusHandlings(IDictionary<HttpStatusCode, PurchaseVerificationStatus> statusHandlings) {
			base.AddStatusHandlings(statusHandlings);
			statusHandlings[HttpStatusCode.NoContent] = PurchaseVerificationStatus.VerificationFailed;
			statusHandlings[HttpStatusCode.NotFound] = PurchaseVerificationStatus.CannotPerformVerification;
		}


		/// <summary>
		/// The receipt string itself is the body object; it is not wrapped in a data class.
		/// </summary>
		protected override object GetRequestData()
			=> receipt;

		public InAppVerifyRequest(string receipt) {
			this.receipt = receipt;
		}
	}
}
