using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GalraLio.MyGym.Core.Network.Core;
using UnityEngine;

namespace MyGym.Tests
{
    /// <summary>What the tests against the game-server stand-in share: a free loopback port, the engine's frames
    /// run until a network task is done, and network settings pointing the game at one host.</summary>
    public static class Loopback
    {
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static void RunFramesUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(10)) { PlayerLoop.RunFrame(0.02f); Thread.Sleep(5); }
        }
    }

    public sealed class LoopbackNetworkSettings : NetworkSettings
    {
        private readonly NetworkCoreSettings data = ScriptableObject.CreateInstance<NetworkCoreSettings>();

        public LoopbackNetworkSettings(string host)
        {
            data.hosts = new List<string> { host };
            data.BootRequestUri = "/data/mygym-boot.json";
        }

        public override NetworkCoreSettings Data => data;
    }
}
