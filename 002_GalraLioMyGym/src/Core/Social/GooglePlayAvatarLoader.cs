/*
 * Fetches a player's avatar in two HTTP steps: a profile query whose JSON holds the image URL and
 * an isDefault flag, then a download of that image. A TaskCompletionSource turns the callbacks
 * into a Task, which resolves to null when there is no response, the image is the default one, or
 * the URL is missing.
 */
using System;
using System.Threading.Tasks;
using BestHTTP;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GalraLio.MyGym.Core.Social {
    public class GooglePlayAvatarLoader : SocialNetworkAvatarLoader {
        public override SocialNetworkType Type => SocialNetworkType.GooglePlay;

        private const string apiKey =
            "YOUR_GOOGLE_API_KEY";

        public override Task<Texture2D> GetAvatar(string userId) {
            string avatarRequestUrl =
                $"https://www.googleapis.com/plus/v1/people/{userId}?fields=image&key={apiKey}";

            var tcs = new TaskCompletionSource<Texture2D>();

            var request = new HTTPRequest(new Uri(avatarRequestUrl), HTTPMethods.Get,
                (originalRequest, response) => {
                    // A missing response resolves the task to null rather than faulting it, so
                    // callers only need a null check.
                    if (response == null) {
                        tcs.SetResult(null);
                        return;
                    }
                    var jObject = JObject.Parse(response.DataAsText);
                    var urlPath = jObject["image"]?["url"];
                    var isDefaultImage = jObject["image"]?["isDefault"]?.ToString();

                    if (isDefaultImage == "true" || urlPath == null) {
                        tcs.SetResult(null);
                        return;
                    }

                    // The size parameter in the returned URL is raised from 50 to 100; a URL
                    // without exactly "?sz=50" is requested unchanged.
                    new HTTPRequest(new Uri(urlPath.ToString().Replace("?sz=50", "?sz=100")), HTTPMethods.Get,
                        (o, r) => { tcs.SetResult(r?.DataAsTexture2D); }).Send();
                });
            request.Send();

            return tcs.Task;
        }
    }
}
