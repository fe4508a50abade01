/*
 * Logs in against a loopback server kept in a temporary folder, then makes a paid purchase through
 * the editor store with online validation switched on. It checks that the server's refusal becomes
 * a SignatureInvalid failure, with nothing given and nothing left pending. The network core and
 * session refer to each other. PlayerLoop.Install runs the async work, and Loopback.RunFramesUntil
 * pumps frames until a condition holds. Every global the test changes (the debug flag, test
 * payment, iapEntries, the synchronization context and the temporary folder) is put back in
 * finally, even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.IAP;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Player.Estate.Facade;
using GameServer;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace MyGym.Tests.Monet
{
    /// <summary>A paid purchase's receipt goes to the game server, whose stand-in verifies none.</summary>
    [Collection("PlayerLoop")]
    public class MonetServerTests
    {
        [Fact]
        public void PaidPurchaseTheServerDoesNotVerifyFailsAndGivesNothing()
        {
            var port = Loopback.FreePort();
            // A new GUID for each run gives every test its own server folder.
            var data = Path.Combine(Path.GetTempPath(), "mygym-tests", Guid.NewGuid().ToString("N"));
            // The current context and iapEntries table are saved here so finally can restore them
            // after PlayerLoop.Install and the table swap.
            var previous = SynchronizationContext.Current;
            var entries = typeof(DataTables).GetProperty(nameof(DataTables.iapEntries));
            var before = DataTables.instance.iapEntries;
            try
            {
                using var server = new StandInServer(port, data);
                server.Start();
                PlayerLoop.Install();
                var local = new LocallySavedData();
                local.InitWithClientId("monet-client");
                var core = new XNetworkCore
                {
                    NetworkStatusChanged = new NetworkStatusChanged(), NetworkSettings = new LoopbackNetworkSettings(server.BaseUrl),
                    JsonSerializerSettings = new JsonSerializerSettings(), Game = new Game(), LocallySavedData = local,
                };
                // The session and core refer to each other, and the server controller uses the
                // same core, so login requests go through the loopback settings.
                core.Session = new Session { LocalData = local, NetworkCore = core, Controller = new ServerApi { NetworkCore = core } };
                var login = core.Session.TryStartSession();
                // Frames are pumped until the login task finishes, so reading Result next does not
                // block.
                Loopback.RunFramesUntil(() => login.IsCompleted);
                Assert.Equal(LoginStatus.OK, login.Result);

                entries.SetValue(DataTables.instance, new Dictionary<string, IAPEntryData> { ["bucks_small"] = new IAPEntryData { active = true, productType = ProductType.Consumable } });
                UnityPurchasing.ResetTest();
                UnityPurchasing.SetTestPayment(true);
                // Switching on online validation in the editor sends the receipt to the game
                // server for checking.
                CoreDebugHacks.iapDoOnlineValidationInEditor = true;
                var failures = new List<PurchaseFailureReason>();
                var purchaseFailed = new PurchaseFailed();
                purchaseFailed.AddListener((product, reason) => failures.Add(reason));
                var processor = new MonetRulesTests.RecordingProcessor();
                var store = new EditorInAppStore { NetworkCore = core, PurchaseFailed = purchaseFailed, PurchaseProcessor = processor };
                store.Init();

                Assert.True(store.InitiatePurchaseRequest("bucks_small"));
                // The server's answer comes back over later frames, so frames are pumped until the
                // failure signal fires.
                Loopback.RunFramesUntil(() => failures.Count > 0);

                Assert.Equal(new[] { PurchaseFailureReason.SignatureInvalid }, failures);
                Assert.Empty(processor.Given);
                // The refused product is not kept for a later retry.
                Assert.Empty(store.PendingProducts);
            }
            finally
            {
                CoreDebugHacks.iapDoOnlineValidationInEditor = false;
                UnityPurchasing.ResetTest();
                entries.SetValue(DataTables.instance, before);
                SynchronizationContext.SetSynchronizationContext(previous);
                // The temporary server folder is deleted recursively, if it was created.
                if (Directory.Exists(data)) Directory.Delete(data, true);
            }
        }
    }
}
