/*
 * Defines a closed set of body content types and a request base that turns a successful HTTP reply
 * into a typed Result. ProcessResponse runs the inherited processing first. It continues only for
 * an OK outcome with an acceptable HTTP code and a non-empty body. ParseResponseData then picks a
 * decoder by TResponse: Base64 for byte[], Convert.ChangeType for primitive types, and JSON for
 * everything else. A failure is reported as InvalidResponse. Response wraps the statuses and
 * Result into an ApiResponse.
 */
using System.Net;
using BestHTTP;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Network.Core;
using Debug = GalraLio.Debug;
using HttpMethods = BestHTTP.HTTPMethods;
using System.Linq;

namespace GalraLio.MyGym.Core.Network.Requests {
	/// <summary>
	/// The constructor is private, so these three static instances are the only values that can
	/// exist.
	/// </summary>
	public class ContentType {
		#region Contents
		public static readonly ContentType ApplicationJson = new ContentType("application/json");
		public static readonly ContentType TextPlain = new ContentType("text/plain");
		public static readonly ContentType OctetStream = new ContentType("application/octet-stream");
		#endregion

		public string Value { get; }
		private ContentType(string value) {
			Value = value;
		}
	}
	/// <summary>
	/// Запрос к серверу, ожидающий ответ определенного типа данных.
	/// </summary>
	/// <typeparam name="TStatus"> Enum-тип, представляющий Enum с кодами, специфичными для запроса.</typeparam>
	/// <typeparam name="TResponse"> Тип содержимого ответа, приведенный к спроектированному классу с помощью десериализации.</typeparam>
	public abstract class ApiRequest<TStatus, TResponse> : ApiRequest<TStatus>  where TStatus : struct {
		protected TResponse Result;
		/// <summary>
		/// Subclasses widen this list. Codes outside it skip body parsing entirely: with this
		/// default, a 201 returns the inherited result and leaves Result untouched.
		/// </summary>
		protected virtual HttpStatusCode[] AcceptableCodes => new[] {HttpStatusCode.OK};
		/// <summary>
		/// Each read builds a new object, so it reflects Status, GenericStatus and Result as they
		/// are at that moment.
		/// </summary>
		public ApiResponse<TStatus, TResponse> Response => new ApiResponse<TStatus, TResponse> {
			Status = Status,
			IsNewestApi = NewestApi,
			GenericStatus = GenericStatus,
			Result = Result
		};

		public override GenericNetworkStatus ProcessResponse(HTTPRequest request) {
			var result = base.ProcessResponse(request);
			if (result != GenericNetworkStatus.OK || !AcceptableCodes.Contains((HttpStatusCode) request.Response.StatusCode)) {
				return result;
			}

			// An acceptable code with no body counts as a malformed reply, not as an empty
			// success.
			if (request.Response.Data == null || request.Response.Data.Length == 0) {
				Debug.LogErrorFormat($"REST request {request}. Invalid response from server: empty content when it expected." +
				                     $"Response code: {request.Response.StatusCode}, " +
				                     $"Error message: '{request.Response.Message}'.");
				return GenericNetworkStatus.InvalidResponse;
			}

			// string and decimal are not primitive types, so they need the JSON serializer like
			// any class.
			var responseType = typeof(TResponse);

			// тип byte[] кроме как в Base64 не сериализуется без сторонних библиотек
			if (responseType != typeof(byte[]) && !responseType.IsPrimitive && JsonSerializer == null) {
				Debug.LogErrorFormat("REST request {0}. Unsupported response data type {1}. Response code: {2}.",
					request, responseType, request.Response.StatusCode);
				return GenericNetworkStatus.InvalidResponse;
			}

			return ParseResponseData(request);
		}

		private GenericNetworkStatus ParseResponseData(HTTPRequest request) {
			var responseType = typeof(TResponse);
			GenericNetworkStatus parseResult;
			if (responseType == typeof(byte[])) {
				try {
					// The body is read as text and Base64-decoded; text that is not valid Base64
					// throws, and the catch below handles it.
					Result = (TResponse) (object) System.Convert.FromBase64String(request.Response.DataAsText);
					parseResult = GenericNetworkStatus.OK;
				} catch (System.Exception e) {
					Debug.LogErrorFormat(
						"REST request {0}. Failed to decode Base64 server's response data. Response code: {1}, Error message: '{2}', Exception:\n{3}.",
						request, request.Response.StatusCode, request.Response.Message, e.Message);
					parseResult = GenericNetworkStatus.InvalidResponse;
				}
			} else if (responseType.IsPrimitive) {
				try {
					// For example, a body of "42" with an int TResponse gives 42. Text that cannot
					// be converted goes to the catch.
					Result = (TResponse) System.Convert.ChangeType(request.Response.DataAsText, responseType);
					parseResult = GenericNetworkStatus.OK;
				} catch (System.Exception e) {
					Debug.LogErrorFormat(
						"REST request {0}. Failed to convert response data to type {1}. Response code: {2}, Error message: '{3}', Exception:\n{4}.",
						request, responseType, request.Response.StatusCode, request.Response.Message, e.Message);
					parseResult = GenericNetworkStatus.InvalidResponse;
				}
			} else if (JsonSerializer != null) {
				try {
					Result = (TResponse) JsonConvert.DeserializeObject(request.Response.DataAsText, responseType, JsonSerializer);
					parseResult = GenericNetworkStatus.OK;
				} catch (System.Exception e) {
					Debug.LogError($"REST request {request}. Failed to parse JSON response data to type {responseType}. Response code: {request.Response.StatusCode}," +
										 $" Error message: '{request.Response.Message}', Exception:\n{e.Message}, received data: {request.Response.DataAsText}");
					parseResult = GenericNetworkStatus.InvalidResponse;
				}
			} else {
				// This branch is reached only for a type that the guard in ProcessResponse already
				// rejects, and it returns without logging.
				return GenericNetworkStatus.InvalidResponse;
			}
			return parseResult;
		}
	}
}
