/*
 * Loads the current client's saved profile with a GET; NeedLogin is false and the request is
 * allowed in read-only mode. A 404 maps to NotFound, and HandleResponse rejects a reply that has
 * no save text.
 */
using System.Collections.Generic;
using System.Net;
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests {
	public class GetProfileRequest : ApiRequest<GetProfileDataStatus, GetProfileResponseData> {
		public override bool NeedLogin => false;
		public override bool IsAllowedInReadOnly => true;


		public override HttpMethods Method => HttpMethods.Get;

		public override string Uri => "/api/profile/" + CurrentClientId;


		protected override void AddStatusHandlings(IDictionary<HttpStatusCode, GetProfileDataStatus> statusHandlings) {
			base.AddStatusHandlings(statusHandlings);
			statusHandlings[HttpStatusCode.NotFound] = GetProfileDataStatus.NotFound;
		}


		/// <summary>
		/// A null Result, a null save or an empty save each set InvalidResponse; otherwise Status
		/// is left as it was.
		/// </summary>
		protected override void HandleResponse() {
			if (string.IsNullOrEmpty(Result?.save)) {
				Status = GetProfileDataStatus.InvalidResponse;
			}
		}
	}

	#region Nested
	public class GetProfileResponseData {
		public string save;
		public System.DateTime client_time;
		public System.DateTime profile_saved;

		public GetProfileResponseData(string save, System.DateTime client_time, System.DateTime profileSaved) {
			this.save = save;
			this.client_time = client_time;
			this.profile_saved = profileSaved;
		}

		/// <summary>
		/// JSON deserialization starts from these defaults, so a reply that omits save keeps the
		/// empty string and fails HandleResponse.
		/// </summary>
		public GetProfileResponseData() {
			this.save = string.Empty;
			this.client_time = System.DateTime.MinValue;
			this.profile_saved = System.DateTime.MinValue;
		}
	}
	#endregion
}
