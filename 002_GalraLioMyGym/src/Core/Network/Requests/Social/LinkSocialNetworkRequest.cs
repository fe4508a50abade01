/*
 * Links a social network account to the current client with a POST. The network and networkId go
 * into the path, and the display name goes into a LinkAccountRequest body.
 */
using HttpMethods = BestHTTP.HTTPMethods;
using SocialNetworkType = GalraLio.MyGym.Core.Social.SocialNetworkType;

namespace GalraLio.MyGym.Core.Network.Requests.Social {
	public class LinkSocialNetworkRequest : ApiRequest<GenericResponseStatus> {
		private readonly SocialNetworkType network;
		private readonly string networkId;
		private readonly string name;
		#region Properties
		/// <summary>
		/// string.Format writes a defined enum value as its member name, not its number.
		/// </summary>
		public override string Uri => string.Format("/api/social/link/{0}/{1}/{2}", CurrentClientId, network, networkId);
		public override HttpMethods Method => HttpMethods.Post;
		#endregion

		public LinkSocialNetworkRequest(SocialNetworkType network, string networkId, string name) {
			this.network = network;
			this.networkId = networkId;
			this.name = name;
		}

		protected override object GetRequestData() {
			return new LinkAccountRequest {
				Name = name
			};

		}
	}

	public class LinkAccountRequest {
		public string Name { get; set; }
	}


}
