/*
 * Fetches the current client's mailbox with a GET and sends the cut-off time as a
 * MessagesRequestData body. The reply is deserialized into MessagesResponseData.
 */
using System;
using Newtonsoft.Json;
using GalraLio.MyGym.Network.Messages;
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests {
	public class AllMessagesRequest : ApiRequest<GenericResponseStatus, MessagesResponseData> {
		readonly DateTime fromTime;

		#region Properties

		public override bool IsAllowedInReadOnly => true;


		public override string Uri => "api/mailbox/" + CurrentClientId;


		public override HttpMethods Method => HttpMethods.Get;

		#endregion

		public AllMessagesRequest(DateTime fromTime) {
			this.fromTime = fromTime;
		}

		/// <summary>
		/// A new data object is built on each call, and it carries the time given to the
		/// constructor.
		/// </summary>
		protected override object GetRequestData() {
			return new MessagesRequestData {date = fromTime};
		}
	}
}
