/*
 * Logs the current client in with a POST whose body carries the switch flag under the key
 * "switch". Both 200 and 201 count as success and have their bodies parsed. A 201 marks a newly
 * created client id, and HandleResponse then writes that id into the returned login data. Startup
 * logins use their own timeouts from Settings.
 */
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests {
	public class LoginRequest : ApiRequest<LoginStatus, LoginData> {
		#region Properties
		public override bool NeedLogin => false;
		public override bool IsAllowedInReadOnly => true;


		public override HttpMethods Method => HttpMethods.Post;


		public override string Uri => "/api/login/" + CurrentClientId;


		/// <summary>
		/// Starts as ConnectionFailed and keeps that value until a status is assigned.
		/// </summary>
		public override LoginStatus Status { get; protected set; } = LoginStatus.ConnectionFailed;
		public bool IsStartupLogin { get; }
		public bool SwitchToSelf { get; }

		public bool IsNewClientId { get; private set; }
		public override bool OnlyOneAtTime => true;

		public override float ConnectionTimeout => IsStartupLogin ? Settings.startupLoginConnectionTimeout : base.ConnectionTimeout;
		public override float Timeout => IsStartupLogin ? Settings.startupLoginTimeout : base.Timeout;

		#endregion

		protected override object GetRequestData() => new LoginApiPostRequestData(SwitchToSelf);
		private struct LoginApiPostRequestData {
			[JsonProperty("switch")]
			public bool switchToSelf;
			public LoginApiPostRequestData(bool switchToSelf) {
				this.switchToSelf = switchToSelf;
			}
		}
		public LoginRequest(bool isStartupLogin = false, bool switchToSelf = false) {
			this.IsStartupLogin = isStartupLogin;
			this.SwitchToSelf = switchToSelf;
		}


		/// <summary>
		/// Adding 201 lets a created-client reply reach body parsing instead of returning early.
		/// </summary>
		protected override HttpStatusCode[] AcceptableCodes => new[] { HttpStatusCode.OK, HttpStatusCode.Created };


		protected override void AddStatusHandlings(IDictionary<HttpStatusCode, LoginStatus> statusHandlings) {
			base.AddStatusHandlings(statusHandlings);
			statusHandlings[HttpStatusCode.Created] = LoginStatus.OK;
		}


		protected override void HandleResponse() {
			if (Status == LoginStatus.OK) {
				// Only a 201 sets IsNewClientId; a 200 login leaves the ids returned by the server
				// unchanged.
				IsNewClientId = Request.Response.StatusCode == (int) HttpStatusCode.Created;
				if (IsNewClientId) {
					Result.lastClientId = CurrentClientId;
					Result.activeClientId = CurrentClientId;
				}
			}
		}
	}
}
