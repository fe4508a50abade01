/*
 * Posts that the current client helps a friend with one equipment item; the friend id and equipId
 * are both placed in the path, and the class defines no request data.
 */
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests {
	public class HelpFixEquipmentRequest : ApiRequest<GenericResponseStatus> {

		#region Fields

		private readonly string friendId;
		private readonly int equipId;

		#endregion

		#region Properties

		public override string Uri => $"api/help/{CurrentClientId}/{friendId}/provide/equip/{equipId}";


		public override HttpMethods Method => HttpMethods.Post;

		#endregion
		public HelpFixEquipmentRequest(string friendId, int equipId) {
			this.friendId = friendId;
			this.equipId = equipId;
		}
	}
}
