/*
 * Fetches another player's public mailbox with a GET, sending the same date body as the private
 * mailbox request.
 */
using System;
using GalraLio.MyGym.Network.Messages;
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests {
	public class PublicMessagesRequest : ApiRequest<GenericResponseStatus, MessagesResponseData> {
		private readonly DateTime fromTime;

		#region Properties
		/// <summary>
		/// Built from PlayerId on each read, so setting PlayerId after construction changes the
		/// target path.
		/// </summary>
		public override string Uri => "api/mailbox/public/" + PlayerId;

		public override bool IsAllowedInReadOnly => true;

		public string PlayerId { get; set; }


		public override HttpMethods Method => HttpMethods.Get;
		#endregion

		public PublicMessagesRequest(DateTime fromTime, string playerId) {
			this.fromTime = fromTime;
			PlayerId = playerId;
		}

		protected override object GetRequestData() {
			return new MessagesRequestData { date = fromTime };
		}
	}
}
