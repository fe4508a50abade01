/*
 * Posts a link action for a social network, turning both constructor arguments into path segments.
 */
using HttpMethods = BestHTTP.HTTPMethods;
using SocialNetworkType = GalraLio.MyGym.Core.Social.SocialNetworkType;

namespace GalraLio.MyGym.Core.Network.Requests.Social {
	public class PostLinkRequest : ApiRequest<GenericResponseStatus> {

		#region Fields

		private readonly string action;
		private readonly string network;

		#endregion

		#region Properties
		public override string Uri => "api/link/" + CurrentClientId + "/" + action + "/" + network;
		public override HttpMethods Method => HttpMethods.Post;
		#endregion

		public PostLinkRequest(LinkSocialNetworkAction action, SocialNetworkType socialNetwork) {
			// Restore becomes "restore" and every other action value becomes "save_current"; the
			// network is written by its enum name.
			this.action = action == LinkSocialNetworkAction.Restore ? "restore" : "save_current";
			this.network = socialNetwork.ToString();
		}
	}
}
