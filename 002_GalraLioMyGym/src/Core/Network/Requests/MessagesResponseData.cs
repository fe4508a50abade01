/*
 * Mailbox reply data; an absent "messages" field leaves the array null rather than empty.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Network.Messages;

namespace GalraLio.MyGym.Core.Network.Requests {
	[JsonObject]
	public class MessagesResponseData {
		[JsonProperty("messages", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		public Message[] messages;
	}
}
