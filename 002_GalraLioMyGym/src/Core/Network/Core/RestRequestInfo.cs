/*
 * Describes one REST endpoint for RestAPIHelper: the HTTP method, the path appended to the server,
 * the content type used when a body is sent, and a table mapping HTTP response codes to status
 * codes and optional payload types. All values are set only through the constructors.
 */
using System;
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Core
{
    public class RestRequestInfo
    {
        public const string contentTypeApplicationJson = "application/json";
        public const string contentTypeApplicationOctetStream = "application/octet-stream";
        public const string contentTypeTextPlain = "text/plain";

        /// <summary>
        /// The properties are read-only from outside, and the four constructors differ only in
        /// which of requestContentType and responseHandling they leave null.
        /// </summary>
        public HTTPMethods method {get; private set;}
        public string apiURL { get; private set; }
        /// <summary>
        /// When this is null, RestAPIHelper encodes no body at all, even if request data is given.
        /// </summary>
        public string requestContentType { get; private set; }
        /// <summary>
        /// When this is null or empty, only HTTP 200 is accepted, it maps to OK, and no payload is
        /// decoded.
        /// </summary>
        public ResponseHandling[] responseHandling { get; private set; }

        public RestRequestInfo(
            HTTPMethods method,
            string apiURL)
        {
            this.method = method;
            this.apiURL = apiURL;
            this.requestContentType = null;
            this.responseHandling = null;
        }

        public RestRequestInfo(
            HTTPMethods method,
            string apiURL,
            string requestContentType)
        {
            this.method = method;
            this.apiURL = apiURL;
            this.requestContentType = requestContentType;
            this.responseHandling = null;
        }

        public RestRequestInfo(
            HTTPMethods method,
            string apiURL,
            params ResponseHandling[] responseHandling)
        {
            this.method = method;
            this.apiURL = apiURL;
            this.requestContentType = null;
            this.responseHandling = responseHandling;
        }

        public RestRequestInfo(
            HTTPMethods method,
            string apiURL,
            string requestContentType,
            params ResponseHandling[] responseHandling)
        {
            this.method = method;
            this.apiURL = apiURL;
            this.requestContentType = requestContentType;
            this.responseHandling = responseHandling;
        }

        public override string ToString()
        {
            // Used in log messages, for example "Post '/api/x'".
            return $"{method} '{apiURL}'";
        }

        /// <summary>
        /// One row of the response table: an HTTP code comes in, a status code goes out, and the
        /// row also says what the body must contain.
        /// </summary>
        public struct ResponseHandling
        {
            public int responseCode { get; private set; } // http status code
            /// <summary>
            /// Returned to the caller as TStatus when the HTTP code matches.
            /// </summary>
            public int statusCode { get; private set; }
            public string contentType { get; private set; } // only used when responseDataType != null, can be null
            public Type responseDataType { get; private set; }

            public ResponseHandling(int responseCode, int statusCode)
            {
                this.responseCode = responseCode;
                this.statusCode = statusCode;
                this.contentType = null;
                this.responseDataType = null;
            }

            /// <summary>
            /// contentType defaults to "application/json"; passing null skips the Content-Type
            /// header check.
            /// </summary>
            public ResponseHandling(int responseCode, int statusCode, Type responseDataType, string contentType = RestRequestInfo.contentTypeApplicationJson)
            {
                this.responseCode = responseCode;
                this.statusCode = statusCode;
                this.contentType = contentType;
                this.responseDataType = responseDataType;
            }
        };
    }
}
