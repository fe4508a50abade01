/*
 * Body for the mailbox requests, carrying one date serialized as "date".
 */
using System;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Network.Requests {
	public class MessagesRequestData {
		[JsonProperty]
		public DateTime date;
	}
}
