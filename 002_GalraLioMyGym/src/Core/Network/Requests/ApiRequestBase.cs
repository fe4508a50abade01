using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Network.Core;
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests {
	/// <summary>
	/// One call to the game server (or the boot host). XNetworkCore fills Settings, JsonSerializer,
	/// CurrentClientId and BootData, then Execute sends it and reads the answer into GenericStatus
	/// and the derived classes' Status and Result.
	/// </summary>
	public abstract class ApiRequest {
		private static readonly Dictionary<Type, SemaphoreSlim> running = new Dictionary<Type, SemaphoreSlim>();

		public virtual bool NeedBootRequest => true;
		public virtual bool NeedLogin => true;
		public virtual bool IsAllowedInReadOnly => false;
		/// <summary>
		/// Requests of a type that sets this wait for the one of that type already running.
		/// </summary>
		public virtual bool OnlyOneAtTime => false;

		public abstract string Uri { get; }
		public abstract HttpMethods Method { get; }
		/// <summary>
		/// The content type of the body GetRequestData gives.
		/// </summary>
		public virtual ContentType ContentType => ContentType.ApplicationJson;

		/// <summary>
		/// Seconds; the connection timeout is BestHTTP's usual 20 unless a request sets its own.
		/// </summary>
		public virtual float ConnectionTimeout => 20f;
		public virtual float Timeout => Settings.timeout;

		public NetworkCoreSettings Settings { get; set; }
		public JsonSerializerSettings JsonSerializer { get; set; }
		public string CurrentClientId { get; set; }
		public BootData BootData { get; set; }

		public GenericNetworkStatus GenericStatus { get; set; }
		/// <summary>
		/// Set when the boot data asks for a newer client than this one (still supported).
		/// </summary>
		public bool NewestApi { get; protected set; }
		public HTTPRequest Request { get; private set; }

		/// <summary>
		/// The game server the boot data chose for this version.
		/// </summary>
		protected virtual string ServerAddress => BootData?.ServerAddress;

		/// <summary>
		/// Server address and Uri joined by one slash (Uris are written with and without a leading
		/// one), then the parameters as a query.
		/// </summary>
		public string FullUri {
			get {
				var uri = ServerAddress.TrimEnd('/') + "/" + Uri.TrimStart('/');
				var parameters = GetParameters();
				if (parameters == null || parameters.Count == 0) {
					return uri;
				}
				return uri + "?" + string.Join("&", parameters.Select(p => System.Uri.EscapeDataString(p.Key) + "=" + System.Uri.EscapeDataString(p.Value ?? "")));
			}
		}

		public virtual CachingOptions Caching => CachingOptions.NoCaching;

		protected virtual object GetRequestData() => null;
		protected virtual IDictionary<string, string> GetParameters() => null;

		/// <summary>
		/// Runs after the answer is read, to check or adjust the outcome.
		/// </summary>
		protected virtual void HandleResponse() {
		}

		/// <summary>
		/// The generic status once HandleResponse has run: the transport's, unless a derived class reads it from its
		/// own status.
		/// </summary>
		protected virtual GenericNetworkStatus HandledGenericStatus => GenericStatus;

		public async Task Execute(CancellationToken token) {
			SemaphoreSlim gate = null;
			if (OnlyOneAtTime) {
				lock (running) {
					if (!running.TryGetValue(GetType(), out gate)) {
						running[GetType()] = gate = new SemaphoreSlim(1, 1);
					}
				}
				await gate.WaitAsync(token);
			}

			try {
				var request = new HTTPRequest(new System.Uri(FullUri), Method) {
					ConnectTimeout = TimeSpan.FromSeconds(ConnectionTimeout),
					Timeout = TimeSpan.FromSeconds(Timeout)
				};
				var body = EncodeRequestData();
				if (body != null) {
					request.SetHeader("Content-Type", ContentType.Value);
					request.RawData = body;
				} else if (Method == HttpMethods.Post) {
					request.SetHeader("Content-Length", "0");
				}

				// The answer arrives through BestHTTP's callback, on the game's loop.
				var finished = new TaskCompletionSource<bool>();
				request.Callback = (r, response) => finished.TrySetResult(true);
				using (token.Register(request.Abort)) {
					request.Send();
					await finished.Task;
				}
				token.ThrowIfCancellationRequested();

				Request = request;
				GenericStatus = ProcessResponse(request);
				HandleResponse();
				GenericStatus = HandledGenericStatus;
			} finally {
				gate?.Release();
			}
		}

		/// <summary>
		/// Takes over the whole state, outcome included, of another request of the same class (a
		/// cached answer to the same call).
		/// </summary>
		public void CopyFrom(ApiRequest other) {
			if (other.GetType() != GetType()) {
				throw new ArgumentException($"Cannot copy {other.GetType().Name} into {GetType().Name}");
			}
			for (var type = GetType(); type != typeof(object); type = type.BaseType) {
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					field.SetValue(this, field.GetValue(other));
				}
			}
		}

		/// <summary>
		/// OK when the server answered; ConnectionFailed (the status the callers branch on, e.g.
		/// InitNetworkCommand and LoginStatus) when it could not be reached (error, abort or timeout),
		/// BadRequest for a 400.
		/// </summary>
		public virtual GenericNetworkStatus ProcessResponse(HTTPRequest request) {
			if (request.State != HTTPRequestStates.Finished || request.Response == null) {
				GalraLio.Debug.LogWarning($"REST request {request} failed: {request.State}, {request.Exception?.Message}");
				return GenericNetworkStatus.ConnectionFailed;
			}
			if (request.Response.StatusCode == (int) HttpStatusCode.BadRequest) {
				GalraLio.Debug.LogError($"REST request {request}. Server refused our request: '{request.Response.Message}'.");
				return GenericNetworkStatus.BadRequest;
			}
			return GenericNetworkStatus.OK;
		}

		/// <summary>
		/// Strings and primitives go as UTF-8 text, bytes as they are, anything else as JSON.
		/// </summary>
		private byte[] EncodeRequestData() {
			var data = GetRequestData();
			if (data == null) {
				return null;
			}
			if (data is byte[] bytes) {
				return bytes;
			}
			if (data is string || data.GetType().IsPrimitive) {
				return Encoding.UTF8.GetBytes(Convert.ToString(data, System.Globalization.CultureInfo.InvariantCulture));
			}
			return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data, JsonSerializer));
		}

		public override string ToString() => $"{GetType().Name} {Method} {Uri}";
	}

	/// <summary>
	/// A request with a status of its own: the HTTP code of the answer maps to a TStatus value
	/// (200 is OK unless a request says otherwise in AddStatusHandlings).
	/// </summary>
	public abstract class ApiRequest<TStatus> : ApiRequest where TStatus : struct {
		public virtual TStatus Status { get; protected set; }

		public ApiResponse<TStatus> Response => new ApiResponse<TStatus> {
			Status = Status,
			IsNewestApi = NewestApi,
			GenericStatus = GenericStatus
		};

		protected virtual void AddStatusHandlings(IDictionary<HttpStatusCode, TStatus> statusHandlings) {
			statusHandlings[HttpStatusCode.OK] = (TStatus) Enum.ToObject(typeof(TStatus), (int) GenericNetworkStatus.OK);
		}

		/// <summary>
		/// A code with no handling is an invalid response. A handled code sets Status; the generic
		/// status is that same value when it is a generic one (OK or a failure), otherwise OK: the
		/// server gave one of the request's own answers.
		/// </summary>
		public override GenericNetworkStatus ProcessResponse(HTTPRequest request) {
			var result = base.ProcessResponse(request);
			if (result != GenericNetworkStatus.OK) {
				Status = (TStatus) Enum.ToObject(typeof(TStatus), (int) result);
				return result;
			}

			var handlings = new Dictionary<HttpStatusCode, TStatus>();
			AddStatusHandlings(handlings);
			if (!handlings.TryGetValue((HttpStatusCode) request.Response.StatusCode, out var status)) {
				GalraLio.Debug.LogError($"REST request {request}. Unexpected response code {request.Response.StatusCode}: '{request.Response.Message}'.");
				Status = (TStatus) Enum.ToObject(typeof(TStatus), (int) GenericNetworkStatus.InvalidResponse);
				return GenericNetworkStatus.InvalidResponse;
			}

			Status = status;
			var code = Convert.ToInt32(status);
			return code <= (int) GenericNetworkStatus.OK ? (GenericNetworkStatus) code : GenericNetworkStatus.OK;
		}

		/// <summary>
		/// A generic failure that HandleResponse came to on an answered call (the boot file's maintenance or outdated
		/// version) is the generic status too, as for a handled code, so the callers and the caching see it.
		/// </summary>
		protected override GenericNetworkStatus HandledGenericStatus {
			get {
				var code = Convert.ToInt32(Status);
				return GenericStatus == GenericNetworkStatus.OK && code < (int) GenericNetworkStatus.OK ? (GenericNetworkStatus) code : GenericStatus;
			}
		}
	}
}
