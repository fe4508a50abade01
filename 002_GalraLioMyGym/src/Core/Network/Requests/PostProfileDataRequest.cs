/*
 * Uploads a packed save for the current client with a POST; NeedLogin is false. The body pairs the
 * save with the client's UTC time. A 404 maps to NotFound and a 409 to Conflict, and a successful
 * reply is parsed into ProfileApiPostResponseData.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net;
using System;
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests {
	/// <summary>
	/// Отсылает на сервер сохранение плеера.
	/// </summary>
	public class PostProfileRequest : ApiRequest<SendProfileDataStatus, ProfileApiPostResponseData> {


		private readonly string packedSave;


		#region Properties
		public override bool NeedLogin => false;


		public override string Uri => "/api/profile/" + CurrentClientId;


		public override HttpMethods Method => HttpMethods.Post;
		#endregion

		protected override void AddStatusHandlings(IDictionary<HttpStatusCode, SendProfileDataStatus> statusHandlings) {
			base.AddStatusHandlings(statusHandlings);
			statusHandlings[HttpStatusCode.NotFound] = SendProfileDataStatus.NotFound;
			statusHandlings[HttpStatusCode.Conflict] = SendProfileDataStatus.Conflict;
		}
		public PostProfileRequest(string packedSave) {
			this.packedSave = packedSave;
		}

		/// <summary>
		/// A new body is built on each call, so client_time is the moment of this call, not the
		/// moment the request was constructed.
		/// </summary>
		protected override object GetRequestData() => new ProfileApiPostRequestData(this.packedSave);
	}

	#region Nested
	public class ProfileApiPostResponseData {
		public DateTime profile_saved;

		public ProfileApiPostResponseData(DateTime profile_saved) {
			this.profile_saved = profile_saved;
		}

		/// <summary>
		/// Gives profile_saved the MinValue default, which stays if the reply omits that field.
		/// </summary>
		public ProfileApiPostResponseData() {
			profile_saved = DateTime.MinValue;
		}
	}

	public class ProfileApiPostRequestData {
		public string save;
		public DateTime client_time;

		public ProfileApiPostRequestData(string save) {
			this.save = save;
			client_time = DateTime.UtcNow;
		}
	}
	#endregion
}
