// Stand-in for the Facebook SDK (Facebook.Unity): initialises at once, but nobody is signed in unless a
// test calls FB.SetTestUser. Login without such a user answers as cancelled; Graph requests answer only
// for the signed-in test user (/me, /me/permissions, an empty friend list) and report an error otherwise.
// App events and purchases are accepted and dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface ILoginResult : IResult { }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions.ToArray();
        }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; }
        public string UserId { get; }
        public IEnumerable<string> Permissions { get; }
    }

    public static class FB
    {
        private static AccessToken testToken;
        private static string testName;

        private sealed class Result : IGraphResult, ILoginResult
        {
            public string Error { get; set; }
            public bool Cancelled { get; set; }
            public IDictionary<string, object> ResultDictionary { get; set; }
            public Texture2D Texture => null;
        }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>Test hook: signs in a user holding the given granted permissions.</summary>
        public static void SetTestUser(string userId, string name, params string[] permissions)
        {
            testToken = new AccessToken("stand-in-token-" + userId, userId, permissions);
            testName = name;
            AccessToken.CurrentAccessToken = testToken;
        }

        /// <summary>Test hook: no user, not initialised.</summary>
        public static void ResetTest()
        {
            testToken = null;
            testName = null;
            AccessToken.CurrentAccessToken = null;
            IsInitialized = false;
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>Signs the test user in again if there is one (granting only what that user holds); otherwise cancelled.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            AccessToken.CurrentAccessToken = testToken;
            callback?.Invoke(testToken == null
                ? new Result { Cancelled = true }
                : new Result { ResultDictionary = new Dictionary<string, object> { { "user_id", testToken.UserId } } });
        }

        public static void LogOut() => AccessToken.CurrentAccessToken = null;

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            var token = AccessToken.CurrentAccessToken;
            var path = query.TrimStart('/').Split('?')[0];
            Result result;
            if (token == null) result = new Result { Error = "Not logged in." };
            else if (path == "me")
                result = new Result { ResultDictionary = new Dictionary<string, object> { { "id", token.UserId }, { "name", testName } } };
            else if (path == "me/permissions")
                result = new Result { ResultDictionary = new Dictionary<string, object> { { "data", token.Permissions.Select(p =>
                    (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList() } } };
            else if (path == "me/friends")
                result = new Result { ResultDictionary = new Dictionary<string, object> { { "data", new List<object>() } } };
            else result = new Result { Error = "No answer for '" + query + "'." };
            callback?.Invoke(result);
        }

        public static void ActivateApp() { }
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) { }
        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null) { }
    }
}
