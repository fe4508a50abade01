// Stand-in for the Unity engine's web requests (UnityEngine.Networking) and asset bundles: a
// request is handed on to HttpClient and its operation completes on the loop thread. Asset
// bundles cannot be read here: a downloaded bundle holds no assets.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public static AssetBundle GetContent(UnityWebRequest www) => www.isDone && www.error == null ? new AssetBundle() : null;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }

        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? string.Empty).Replace("%20", "+");

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    using (var response = await client.SendAsync(new HttpRequestMessage(new HttpMethod(method), url)))
                    {
                        responseCode = (long)response.StatusCode;
                        downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e) { error = e.Message; }
                PlayerLoop.Post(() => { isDone = true; op.Complete(); });
            });
            return op;
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
    }
}

namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>A bundle with no assets (bundles cannot be read without the engine).</summary>
    public class AssetBundle : Object
    {
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            var request = new AssetBundleRequest();
            request.Complete();
            return request;
        }
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static bool raiseExceptions;
    }
}


namespace UnityEngine.Profiling
{
    /// <summary>The tree imports this namespace; nothing in it is called.</summary>
    public static class Profiler { }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>The tree imports this namespace; nothing in it is called.</summary>
    public enum UserScope { }
}
