/*
 * Fetches boot configuration from the boot host and decides whether the app may proceed.
 * HandleResponse reduces the parsed BootData to one status. A failed call keeps the generic status
 * and a missing body becomes InvalidResponse. Otherwise the app version is compared with the
 * minimal and required versions before the maintenance flag is checked. BootData also picks the
 * game server address for this app version, and VersionConfig converts version strings into
 * comparable versions.
 */
using System;
using System.Collections.Generic;
using System.Net;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.Utils;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests {
	public class BootRequest : ApiRequest<GenericNetworkStatus, BootData> {

		#region Properties
		public override bool NeedBootRequest => false;


		public override bool NeedLogin => false;
		public override bool IsAllowedInReadOnly => true;


		public override HttpMethods Method => HttpMethods.Get;
		public override ContentType ContentType => ContentType.TextPlain;


		public override string Uri => Settings.BootRequestUri;


		/// <summary>
		/// Set only by the constructors, either copied from another request or passed in directly.
		/// </summary>
		public override float ConnectionTimeout { get; }
		public override float Timeout { get; }


		protected override string ServerAddress => Settings.bootHost;
		#endregion

		public BootRequest(ApiRequest request) {
			ConnectionTimeout = request.ConnectionTimeout;
			Timeout = request.Timeout;
		}

		public BootRequest(float connectionTimeout, float timeout) {
			ConnectionTimeout = connectionTimeout;
			Timeout = timeout;
		}

		/// <summary>
		/// Caching is allowed only when the generic status is OK or OutdatedVersion; Response is
		/// built fresh on each read.
		/// </summary>
		public override CachingOptions Caching => new CachingOptions {
			Enabled = true,
			ExpirationSeconds = (int)Settings.networkStatusCacheTimeout,
			CanBeCached = () => Response != null && (Response.GenericStatus == GenericNetworkStatus.OK
			                                    || Response.GenericStatus == GenericNetworkStatus.OutdatedVersion)
		};


		protected override void AddStatusHandlings(IDictionary<HttpStatusCode, GenericNetworkStatus> statusHandlings) {
			base.AddStatusHandlings(statusHandlings);
			// A 404 from the boot host is reported as OutdatedVersion.
			statusHandlings[HttpStatusCode.NotFound] = GenericNetworkStatus.OutdatedVersion;
		}


		protected override void HandleResponse() {
			if (Status != GenericNetworkStatus.OK) {
				Status = GenericStatus;
				return;
			}

			if (Result == null) {
				Status = GenericNetworkStatus.InvalidResponse;
				return;
			}

			var currentVersion = new ExtendedVersion(Application.version).ToVersion();
			var supportedVersion = Result.GetSupportedVersion();

			if (supportedVersion.Minimal > currentVersion) {
				Status = GenericNetworkStatus.OutdatedVersion;
				return;
			}

			// Example: converted versions of current 1.2, Minimal 1.1 and Required 1.3 land here.
			// The return skips the maintenance check below.
			if (supportedVersion.Required > currentVersion) {
				NewestApi = true;
				Status = GenericNetworkStatus.OK;
				return;
			}
			if (Result.maintenance) {
				Status = GenericNetworkStatus.ServerMaintenance;
				return;
			}
			Status = GenericNetworkStatus.OK;
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class BootData {
		[JsonProperty("message")]
		public string maintenanceMessage = string.Empty;
		/// <summary>
		/// Stays true if the JSON omits the field, which can then lead HandleResponse to
		/// ServerMaintenance.
		/// </summary>
		[JsonProperty("maintenance")]
		public bool maintenance = true;


		private string chosenServer;


		[JsonProperty("force_update_to")]
		public string ForcedVersion { get; private set; }


		[JsonProperty("versions")]
		private Dictionary<string, VersionConfig> Versions { get; set; }

		[JsonProperty("servers")]
		public IDictionary<string, string> Servers { get; private set; }

		/// <summary>
		/// Computed once and then cached. It uses the entry keyed by the exact Application.version,
		/// or else the "default" entry, which must then exist.
		/// </summary>
		public string ServerAddress {
			get {
				if (chosenServer != null) {
					return chosenServer;
				}
				chosenServer = Servers.ContainsKey(Application.version) ? Servers[Application.version] : Servers["default"];
				return chosenServer;
			}
		}


		public SupportedVersion GetSupportedVersion() {
			VersionConfig config;

			// Any failure looking up "android", including a missing key or a null Versions, falls
			// back to ForcedVersion for both minimal and required.
			try {
				config = Versions["android"];
			} catch {
				config = new VersionConfig { minimal = ForcedVersion, required = ForcedVersion };
			}

			return config.ToSupportedVersion();
		}
	}

	[Serializable]
	class VersionConfig {
		public string minimal;
		public string required;

		public SupportedVersion ToSupportedVersion() {
			return new SupportedVersion {
				Minimal = new ExtendedVersion(minimal).ToVersion(),
				Required = new ExtendedVersion(required).ToVersion()
			};
		}
	}
}
