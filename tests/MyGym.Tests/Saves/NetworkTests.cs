using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GameServer;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace MyGym.Tests.Saves
{
    [Collection("PlayerLoop")]
    public class NetworkTests
    {
        [Fact]
        public void BootHostAnsweringNotFoundTellsAnOutdatedClientAndIsNotAskedAgain()
        {
            var port = Loopback.FreePort();
            var data = Path.Combine(Path.GetTempPath(), "mygym-tests", Guid.NewGuid().ToString("N"));
            var asked = 0;
            // Saved so the finally block can restore it after PlayerLoop.Install.
            var previous = SynchronizationContext.Current;
            try
            {
                // Interlocked, since Log may be called from the server's threads rather than the
                // test thread.
                using var server = new StandInServer(port, data) { Log = line => Interlocked.Increment(ref asked) };
                server.Start();
                PlayerLoop.Install();
                var statuses = new List<GenericNetworkStatus>();
                var changed = new NetworkStatusChanged();
                changed.AddListener(statuses.Add);
                // A boot host that has no boot file at the path the client asks (the stand-in answers 404).
                var core = new XNetworkCore
                {
                    NetworkStatusChanged = changed, NetworkSettings = new LoopbackNetworkSettings(server.BaseUrl + "/retired"),
                    JsonSerializerSettings = new JsonSerializerSettings(), Game = new Game(), LocallySavedData = new LocallySavedData()
                };
                var api = new ServerApi { NetworkCore = core };

                // Frames of 0.02 s run every 5 ms until the boot task completes or 10 s pass,
                // because the core's work advances through the player loop.
                ApiResponseOf Boot()
                {
                    var task = api.BootAsync(5f, 5f);
                    var clock = Stopwatch.StartNew();
                    while (!task.IsCompleted && clock.Elapsed < TimeSpan.FromSeconds(10)) { PlayerLoop.RunFrame(0.02f); Thread.Sleep(5); }
                    return new ApiResponseOf(task.Result.GenericStatus, task.Result.Status);
                }

                var first = Boot();
                var second = Boot();

                // 404 from the boot host is an outdated version (hard update), not a missing resource, and that
                // answer is cached: the second boot check is answered without asking the host again.
                Assert.Equal(new ApiResponseOf(GenericNetworkStatus.OutdatedVersion, GenericNetworkStatus.OutdatedVersion), first);
                Assert.Equal(first, second);
                Assert.Equal(1, asked);
                Assert.Equal(new[] { GenericNetworkStatus.OutdatedVersion }, statuses);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
                if (Directory.Exists(data)) Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// Value equality over both statuses lets the two boots be compared directly with
        /// Assert.Equal.
        /// </summary>
        private readonly record struct ApiResponseOf(GenericNetworkStatus GenericStatus, GenericNetworkStatus Status);
    }
}
