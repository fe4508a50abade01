/*
 * Queries a social network account for the current client with a GET. The network enum name and
 * networkId go into the path, and a detailed flag goes into the request parameters.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.Social;
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests.Social {
	public class GetSocialStatusRequest : ApiRequest<GenericResponseStatus, GetSocialStatusResponseData> {
		private readonly SocialNetworkType network;
		private readonly string networkId;
		private readonly bool detailedResponse;

		#region Properties
		public override string Uri => $"/api/social/{CurrentClientId}/{network}/{networkId}";
		public override HttpMethods Method => HttpMethods.Get;
		#endregion

		public GetSocialStatusRequest(SocialNetworkType network, string networkId, bool detailedResponse) {
			this.network = network;
			this.networkId = networkId;
			this.detailedResponse = detailedResponse;
		}
		/// <summary>
		/// bool.ToString gives "True" or "False", so the value is sent with a capital letter.
		/// </summary>
		protected override IDictionary<string, string> GetParameters()
			=> new Dictionary<string, string> {
				["detailed"] = detailedResponse.ToString()
			};
	}

	public class GetSocialStatusResponseData {
		public bool IsLinked { get; set; }
		public string Id { get; set; }
		public string RawSave { get; set; }
	}
}
