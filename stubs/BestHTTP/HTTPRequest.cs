// Stand-in for the BestHTTP client library (namespace BestHTTP): a request is carried out by .NET's HttpClient;
// its outcome (State, Response, Exception) is set and its callback run on the game's loop: posted to the
// synchronization context current when Send was called, or, with none, run at the start of the next frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// Only Get and Post exist in this stub, while BestHTTP's HTTPMethods also has Head, Put,
    /// Delete, Patch and others.
    /// </summary>
    public enum HTTPMethods { Get, Post }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        private static readonly ConcurrentDictionary<TimeSpan, HttpClient> clients = new ConcurrentDictionary<TimeSpan, HttpClient>();
        private static readonly ConcurrentQueue<Action> frameQueue = new ConcurrentQueue<Action>();

        private readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private List<KeyValuePair<string, string>> fields;
        private CancellationTokenSource cancel;
        private volatile bool aborted;

        static HTTPRequest()
        {
            PlayerLoop.BeforeFrame += () => { while (frameQueue.TryDequeue(out var action)) Run(action); };
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
        }

        public Uri Uri { get; }
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        /// <summary>The body sent as it is; when null, fields added by AddField are sent form-url-encoded.</summary>
        public byte[] RawData { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        public HTTPRequestStates State { get; private set; }
        /// <summary>Set once the server answered (any status code); null on error, abort or timeout.</summary>
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public void SetHeader(string name, string value) => headers[name] = new List<string> { value };

        public void AddField(string name, string value) => (fields ??= new List<KeyValuePair<string, string>>()).Add(new KeyValuePair<string, string>(name, value));

        public HTTPRequest Send()
        {
            var context = SynchronizationContext.Current;
            State = HTTPRequestStates.Queued;
            Response = null;
            Exception = null;
            aborted = false;
            var source = cancel = new CancellationTokenSource();
            Task.Run(() => RunAsync(context, source));
            return this;
        }

        public void Abort()
        {
            if (State != HTTPRequestStates.Queued && State != HTTPRequestStates.Processing) return;
            aborted = true;
            cancel?.Cancel();
        }

        public override string ToString() => $"{MethodType} {Uri}";

        private async Task RunAsync(SynchronizationContext context, CancellationTokenSource source)
        {
            HTTPResponse response = null;
            Exception error = null;
            HTTPRequestStates state;
            try
            {
                State = HTTPRequestStates.Processing;
                source.CancelAfter(Timeout);
                var client = clients.GetOrAdd(ConnectTimeout, t => new HttpClient(new SocketsHttpHandler { ConnectTimeout = t })
                    { Timeout = System.Threading.Timeout.InfiniteTimeSpan });
                using (var message = BuildMessage())
                using (var reply = await client.SendAsync(message, source.Token).ConfigureAwait(false))
                {
                    var data = await reply.Content.ReadAsByteArrayAsync(source.Token).ConfigureAwait(false);
                    var replyHeaders = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in reply.Headers) replyHeaders[h.Key] = new List<string>(h.Value);
                    foreach (var h in reply.Content.Headers) replyHeaders[h.Key] = new List<string>(h.Value);
                    response = new HTTPResponse((int)reply.StatusCode, reply.ReasonPhrase, data, replyHeaders);
                    state = HTTPRequestStates.Finished;
                }
            }
            catch (Exception) when (aborted) { state = HTTPRequestStates.Aborted; }
            catch (OperationCanceledException e) when (source.IsCancellationRequested) { state = HTTPRequestStates.TimedOut; error = e; }
            catch (Exception e) when (e.InnerException is TimeoutException) { state = HTTPRequestStates.ConnectionTimedOut; error = e; }
            catch (Exception e) { state = HTTPRequestStates.Error; error = e; }
            source.Dispose();

            Action finish = () =>
            {
                Response = response;
                Exception = error;
                State = state;
                Callback?.Invoke(this, response);
            };
            if (context != null) context.Post(_ => Run(finish), null);
            else frameQueue.Enqueue(finish);
        }

        private HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
            if (RawData != null) message.Content = new ByteArrayContent(RawData);
            else if (fields != null) message.Content = new FormUrlEncodedContent(fields);
            foreach (var h in headers)
            {
                if (!h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                {
                    message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    continue;
                }
                message.Content ??= new ByteArrayContent(Array.Empty<byte>());
                // Content-Length is always computed from the body.
                if (h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                message.Content.Headers.Remove(h.Key);
                message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            return message;
        }

        private static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
