using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP;
using UnityEngine;
using Xunit;

namespace MyGym.Tests.Libs2
{
    [Collection("PlayerLoop")]
    public class HttpRequestTests
    {
        [Fact]
        public void ResponseReachesCallbackOnTheFrameLoop()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var server = Task.Run(() => Echo(listener));
            var previous = SynchronizationContext.Current;
            try
            {
                PlayerLoop.Install();
                int loopThread = Environment.CurrentManagedThreadId, callbackThread = -1;
                HTTPResponse received = null;
                var request = new HTTPRequest(new Uri($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/api"), HTTPMethods.Post,
                    (r, response) => { received = response; callbackThread = Environment.CurrentManagedThreadId; });
                request.SetHeader("Content-Type", "text/plain");
                request.RawData = Encoding.UTF8.GetBytes("ping");
                request.Send();

                var clock = Stopwatch.StartNew();
                while (received == null && clock.Elapsed < TimeSpan.FromSeconds(10)) { PlayerLoop.RunFrame(0.02f); Thread.Sleep(5); }

                Assert.Equal(HTTPRequestStates.Finished, request.State);
                Assert.Equal(loopThread, callbackThread);
                Assert.Equal(201, received.StatusCode);
                Assert.True(received.IsSuccess);
                Assert.Equal("POST /api text/plain:ping", received.DataAsText);
                Assert.Equal("text/plain", received.GetFirstHeaderValue("content-type"));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
                listener.Stop();
            }
        }

        // Answers one request with its method, path, content type and body.
        private static void Echo(TcpListener listener)
        {
            using (var client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            {
                var head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n")) head.Append((char)stream.ReadByte());
                var lines = head.ToString().Split("\r\n");
                string Header(string name) => Array.Find(lines, l => l.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase))?.Substring(name.Length + 1).Trim();
                var body = new byte[int.Parse(Header("Content-Length") ?? "0")];
                for (int read = 0; read < body.Length;) read += stream.Read(body, read, body.Length - read);
                var parts = lines[0].Split(' ');
                var reply = Encoding.UTF8.GetBytes($"{parts[0]} {parts[1]} {Header("Content-Type")}:{Encoding.UTF8.GetString(body)}");
                var answer = $"HTTP/1.1 201 Created\r\nContent-Type: text/plain\r\nContent-Length: {reply.Length}\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(answer));
                stream.Write(reply);
            }
        }
    }
}
