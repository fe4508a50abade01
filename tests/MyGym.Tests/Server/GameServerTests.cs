using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using GameServer;
using Xunit;

namespace MyGym.Tests.Server
{
    public class GameServerTests
    {
        private static async Task<HttpStatusCode> Post(HttpClient http, string url, string json)
            => (await http.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"))).StatusCode;

        [Fact]
        public async Task LoginCreatesClientOnceAndUploadedSaveSurvivesRestart()
        {
            var port = Loopback.FreePort();
            var data = Path.Combine(Path.GetTempPath(), "gameserver-test-" + Guid.NewGuid().ToString("N"));
            var url = $"http://127.0.0.1:{port}/api/";
            using var http = new HttpClient();
            http.DefaultRequestHeaders.ConnectionClose = true;
            try
            {
                using (var server = new StandInServer(port, data))
                {
                    server.Start();
                    Assert.Equal(HttpStatusCode.Created, await Post(http, url + "login/cid-1", "{\"switch\":true}"));
                    Assert.Equal(HttpStatusCode.OK, await Post(http, url + "login/cid-1", "{\"switch\":true}"));
                    Assert.Equal(HttpStatusCode.OK, await Post(http, url + "profile/cid-1", "{\"save\":\"AQID\",\"client_time\":\"2026-01-02T03:04:05Z\"}"));
                }

                using (var server = new StandInServer(port, data))
                {
                    server.Start();
                    var answer = await http.GetAsync(url + "profile/cid-1");
                    Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                    Assert.Equal("AQID", (string)JsonNode.Parse(await answer.Content.ReadAsStringAsync())["save"]);
                    Assert.Equal(HttpStatusCode.OK, await Post(http, url + "login/cid-1", "{\"switch\":false}"));
                }
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }
    }
}
