/*
 * Turns a RestRequestInfo description into a BestHTTP request, and later maps the finished request
 * back to a status and a decoded payload. CreateRequest builds the URL from the server, the API
 * path and optional path segments, then encodes the body. After completion, a
 * ProcessRequestResponse overload checks the transport state, the HTTP code and the per-code
 * ResponseHandling table, and ParseResponseData decodes Base64, primitive or JSON content. Status
 * values pass through object casts as integers, so TStatus is used interchangeably with
 * GenericNetworkStatus codes.
 */
using System.Text;
using BestHTTP;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace GalraLio.MyGym.Core.Network.Core
{
    public static class RestAPIHelper
    {
        public static HTTPRequest CreateRequest(
            string server, RestRequestInfo requestInfo, object requestData, 
            JsonSerializerSettings jsonSerializerSettings, params object[] apiParameters)
        {
            // Parameters become extra path segments. Without them, server and apiURL are simply
            // joined, so the separator has to come from one of them: "srv" + "/api/x" gives
            // "srv/api/x".
            string fullUrl = (apiParameters != null) && (apiParameters.Length > 0)
                ? BuildURLString (
                    server, requestInfo.apiURL, apiParameters)
                : string.Format ("{0}{1}", server, requestInfo.apiURL);
            
            // A null result means no body, so neither the Content-Type header nor RawData is set
            // below.
            byte[] contentData = EncodeContentData (ref requestData, requestInfo, jsonSerializerSettings);
            
            Debug.Log ("Created url " + fullUrl);
            
            var request = SetMandatoryRequestHeaders (new HTTPRequest (new Uri (fullUrl), requestInfo.method));

            if (contentData != null) 
            {
                request.SetHeader("Content-Type", requestInfo.requestContentType);
                request.RawData = contentData;
            }

            // A POST with no body, or with a zero-length one, gets an explicit Content-Length of
            // 0.
            if (requestInfo.method == HTTPMethods.Post) 
            {
                if (contentData == null || !contentData.Any())
                {
                    request.SetHeader ("Content-Length", "0");
                }
            }
            
            return request;
        }

        /// <summary>
        /// Returns the status, and fills responseData only when a matching ResponseHandling names a
        /// data type and decoding succeeds. Every failure path leaves responseData null.
        /// </summary>
        public static TStatus ProcessRequestResponse<TStatus>(
            HTTPRequest request, RestRequestInfo requestInfo, JsonSerializerSettings jsonSerializerSettings, 
            out object responseData) where TStatus:struct
        {
            responseData = null;
            var desiredStatus = 0;
        
            // These are states before completion, where there is no response to read yet, so the
            // method returns 0 at once.
            if ((request.State == HTTPRequestStates.Initial) || (request.State == HTTPRequestStates.Queued)
                                                             || (request.State == HTTPRequestStates.Processing))
            {
                Debug.LogErrorFormat("REST request: {0}. Trying to process request that is not complete yet! "+
                                     "Current state: {1}.", requestInfo, request.State);
                return (TStatus)(object)desiredStatus; // anything becides "OK"
            }

            Debug.Log($"Processing response for REST request {requestInfo}. State: '{request.State}', " +
                                $"Response code: {request.Response?.StatusCode??-1}.");

            Debug.Log($"Request State: {request.State}");
            // Transport-level failures, where no usable server response is assumed, all collapse
            // to LocalConnectionError.
            if ((request.State == HTTPRequestStates.Error) || (request.State == HTTPRequestStates.Aborted) ||
                (request.State == HTTPRequestStates.TimedOut) || (request.State == HTTPRequestStates.ConnectionTimedOut))
            {
                // The try guards only the log call, so an exception while building the message
                // cannot stop the status from being returned.
                try
                {
                    Debug.LogWarning($"Failed to perform REST request {requestInfo}. State: '{request.State}', " +
                                     $"Response code: {request.Response?.StatusCode ?? -1}," +
                                     $"Error message: '{request.Response?.Message ?? "<none>"}', " +
                                     $"Exception:\n {request.Exception?.ToString() ?? "<null>"}.");
                }
                catch (Exception)
                {
                    // ignored
                }

                desiredStatus = (int)GenericNetworkStatus.LocalConnectionError;
                return (TStatus)(object)desiredStatus;
            }

            // HTTP 400 is checked before the responseHandling table, so a table entry for 400 is
            // never reached.
            if (request.Response.StatusCode == 400) // Bad request, we sent wrong date 
            {
                desiredStatus = (int)GenericNetworkStatus.BadRequest;
                Debug.LogErrorFormat("REST request {0}. Server refused our request. Response code: {1}, "
                                     + "Error message: '{2}'.",
                    requestInfo, request.Response.StatusCode, request.Response.Message);
                return (TStatus)(object)desiredStatus;
            }

            // Without a handling table, only 200 counts as success and no body is decoded; a 204,
            // for example, becomes InvalidResponse.
            if ((requestInfo.responseHandling == null) || (requestInfo.responseHandling.Length == 0))
            {
                if (request.Response.StatusCode == 200)
                {
                    return (TStatus)(object)GenericNetworkStatus.OK;
                }
                
                Debug.LogErrorFormat("REST request {0}. Unexpected response from server. " +
                                     "Response code: {1}, Error message: '{2}'.",
                    requestInfo, request.Response.StatusCode, request.Response.Message);
                return (TStatus)(object)GenericNetworkStatus.InvalidResponse;
            }

            // find specific handling for return status of the response code
            int rhIndex = Array.FindIndex(requestInfo.responseHandling, x => x.responseCode == request.Response.StatusCode);
            // FindIndex picks the first entry whose responseCode equals the HTTP code, and a code
            // missing from the table becomes InvalidResponse.
            if (rhIndex < 0)
            {
                Debug.LogErrorFormat("REST request {0}. Unexpected response from server. " +
                                     "Response code: {1}, Error message: '{2}'.",
                    requestInfo, request.Response.StatusCode, request.Response.Message);
                return (TStatus)(object)GenericNetworkStatus.InvalidResponse;
            }

            RestRequestInfo.ResponseHandling rh = requestInfo.responseHandling[rhIndex];
            // Codes mapped without a data type return their own statusCode and ignore any body.
            if (rh.responseDataType == null) // response content not expected for this response status
            {
                return (TStatus)(object)rh.statusCode;
            }

            // check that we have response
            if ((request.Response.Data == null) || (request.Response.Data.Length == 0))
            {
                // A handling that declares a data type requires a non-empty body.
                Debug.LogErrorFormat("REST request {0}. Invalid response from server: empty content when it expected." +
                                     $"Response code: {request.Response.StatusCode}, Error message: '{request.Response.Message}'.",
                    requestInfo);
                return (TStatus)(object)GenericNetworkStatus.InvalidResponse;
            }

            // check that data format is as expected
            if ((rh.contentType != null) && (request.Response.GetHeaderValues("Content-Type")
                                                   ?.All(s => !s.Contains(rh.contentType)) ?? true))
            {
                // Reached when the handling names a contentType and no Content-Type value contains
                // it as a substring, or when the header is absent (the ?? true). For example,
                // "application/json; charset=utf-8" passes a check for "application/json".
                Debug.LogError($"REST request {requestInfo}. Wrong response Content-Type header. Response code: {request.Response.StatusCode}. " +
                               $"Expected Content-Type: '{rh.contentType}', server returned: '{request.Response.GetFirstHeaderValue("Content-Type")}'.");
                return (TStatus)(object)GenericNetworkStatus.InvalidResponse;
            }

            var responseDataType = rh.responseDataType;
            var rhStatusCode = rh.statusCode;

            // Only byte[] and primitive bodies can be decoded without serializer settings. The
            // two-argument overload passes null settings, so it cannot decode JSON types.
            if ((responseDataType != typeof(byte[])) &&
                (responseDataType.IsPrimitive == false) &&
                (jsonSerializerSettings == null))
            {
                Debug.LogErrorFormat("REST request {0}. Unsupported response data type {1}. Response code: {2}.",
                    requestInfo, responseDataType, request.Response.StatusCode);
                return (TStatus)(object)GenericNetworkStatus.InvalidResponse;
            }

            return ParseResponseData<TStatus>(request, requestInfo, jsonSerializerSettings, 
                out responseData, responseDataType, rhStatusCode);
        }

        /// <summary>
        /// Decodes the body text into responseDataType, returning the handling's statusCode on
        /// success or InvalidResponse when the conversion throws.
        /// </summary>
        private static TStatus ParseResponseData<TStatus>(HTTPRequest request, RestRequestInfo requestInfo, 
            JsonSerializerSettings jsonSerializerSettings, out object responseData, Type responseDataType, 
            int rhStatusCode) where TStatus : struct
        {
            TStatus desiredStatus;
            responseData = null;
            
            // finally try to decode the data and return the result
            if (responseDataType == typeof(byte[]))
            {
                try
                {
                    // byte[] payloads are expected as Base64 text in the body, not as raw bytes.
                    responseData = Convert.FromBase64String(request.Response.DataAsText);
                    desiredStatus = (TStatus)(object)rhStatusCode;
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("REST request {0}. Failed to decode Base64 server's response data. " +
                                         "Response code: {1}, Error message: '{2}', Exception:\n{3}.",
                        requestInfo,
                        request.Response.StatusCode, request.Response.Message, e.Message);
                    desiredStatus = (TStatus)(object)GenericNetworkStatus.InvalidResponse;
                }
            }
            else if (responseDataType.IsPrimitive)
            {
                // Example: body "3.5" with responseDataType float gives 3.5f, whatever the device
                // culture.
                try
                {
                    // Primitives are parsed from the body text with the invariant culture.
                    responseData = Convert.ChangeType(request.Response.DataAsText, responseDataType,
                        System.Globalization.CultureInfo.InvariantCulture);
                    desiredStatus = (TStatus)(object)rhStatusCode;
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("REST request {0}. Failed to convert response data to type {1}. "
                                         + "Response code: {2}, Error message: '{3}', Exception:\n{4}.",
                        requestInfo, responseDataType,
                        request.Response.StatusCode, request.Response.Message, e.Message);
                    desiredStatus = (TStatus)(object)GenericNetworkStatus.InvalidResponse;
                }
            }
            else if (jsonSerializerSettings != null)
            {
                // json
                try
                {
                    // Uses the caller's settings, so any converters and naming rules configured
                    // there apply.
                    responseData = JsonConvert.DeserializeObject(request.Response.DataAsText, responseDataType,
                        jsonSerializerSettings);
                    desiredStatus = (TStatus)(object)rhStatusCode;
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("REST request {0}. Failed to parse JSON response data to type {1}. "
                                         + "Response code: {2}, Error message: '{3}', Exception:\n{4}.",
                        requestInfo, responseDataType,
                        request.Response.StatusCode, request.Response.Message, e.Message);

                    // it is error since we cannot parse the content
                    desiredStatus = (TStatus)(object)GenericNetworkStatus.InvalidResponse;
                }
            }
            else
            {
                // this should never happen
                return (TStatus)(object)GenericNetworkStatus.InvalidResponse;
            }

            return desiredStatus;
        }

        public static TStatus ProcessRequestResponse<TStatus>(HTTPRequest request, RestRequestInfo requestInfo) where TStatus : struct
        {
            // Status-only variant: it passes no JSON settings and discards responseData.
            return ProcessRequestResponse<TStatus>(request, requestInfo, null, out var _);
        }

        /// <summary>
        /// Pairs the status with typed data. A non-OK status returns null data, and a body that
        /// decoded to something other than TData, or to nothing, turns into InvalidResponse.
        /// </summary>
        public static (TStatus status, TData data) ProcessRequestResponse<TStatus, TData>(
            HTTPRequest request,
            RestRequestInfo requestInfo,
            JsonSerializerSettings jsonSerializerSettings)
            where TStatus : struct
            where TData : class
        {
            var status = ProcessRequestResponse<TStatus>(request, requestInfo, jsonSerializerSettings, 
                out var result);
            // So a handling that maps a code to any status other than OK never hands data to the
            // caller, even when the body was decoded.
            if ((GenericNetworkStatus)(object)status != GenericNetworkStatus.OK) // error during request processing
            {
                return (status, null);
            }
            if (!(result is TData data))
            {
                return ((TStatus)(object)GenericNetworkStatus.InvalidResponse, null);
            }
            return (status, data);
        }
        
        /// <summary>
        /// StringBuilder.Append(object) uses each parameter's ToString, so server "srv", api
        /// "/api/x" and parameters (5, "a") give "srv/api/x/5/a". Values are not URL-escaped here.
        /// </summary>
        private static string BuildURLString(string server, string api, params object[] parameters)
        {
            var urlStr = new StringBuilder (server, 128).Append (api);
            foreach (object p in parameters) {
                urlStr.Append ('/');
                urlStr.Append (p);
            }

            return urlStr.ToString ();
        }

        private static HTTPRequest SetMandatoryRequestHeaders(HTTPRequest request)
        {
            return request;
        }

        private static byte[] EncodeContentData(
            ref object requestData, 
            RestRequestInfo requestInfo,
            JsonSerializerSettings jsonSerializerSettings)
        {
            // Both a body object and a request content type are needed; if either is missing, the
            // request goes out without a body.
            if (requestData == null || requestInfo.requestContentType == null)
                return null;

            var requestDataType = requestData.GetType();
            // Strings and primitives are sent as the UTF-8 bytes of their ToString text, and byte
            // arrays are sent as they are.
            if (requestDataType == typeof(string))
            {
                return Encoding.UTF8.GetBytes(requestData.ToString());
            }

            if (requestDataType == typeof(byte[]))
            {
                return (byte[]) requestData;
            }

            if (requestDataType.IsPrimitive)
            {
                return Encoding.UTF8.GetBytes(requestData.ToString());
            }

            // Any other object needs JSON settings; without them null is returned and the object
            // is not sent.
            if (jsonSerializerSettings != null)
            {
                var json = JsonConvert.SerializeObject(requestData, jsonSerializerSettings);
                return Encoding.UTF8.GetBytes(json);
            }

            return null;
        }
    }
}
