/*
 * Drives the in-app store the Android platform creates and the Google Play social network through
 * their test hooks. NewStore fills the shared IAP table with one active consumable, routes the
 * failure signal into a list, sets a recording processor, and only then calls Init. One test makes
 * a paid purchase whose receipt is refused and checks the failure reason and that nothing was
 * given; the other answers the consent window with a refusal and checks that no login happens.
 * Test state in UnityPurchasing and PlayGamesPlatform is reset before and after use.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AppodealAds.Unity.Api;
using GalraLio.MyGym.Core.Advertisements.Networks;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Core.Legal.Views;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Social.Networks;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.IAP;
using GalraLio.MyGym.Logic.Player.Estate.Facade;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GooglePlayGames;
using UnityEngine.Purchasing;
using Xunit;

namespace MyGym.Tests.Monet
{
    /// <summary>
    /// The rules purchases and social login rest on, through the store the platform makes and the
    /// game's own legal and network classes.
    /// </summary>
    [Collection("DataTables")]
    public class MonetRulesTests
    {
        /// <summary>
        /// Records each product id it is handed and always reports success, so any product that
        /// reaches it counts as given.
        /// </summary>
        internal class RecordingProcessor : IPurchaseProcessor
        {
            public readonly List<string> Given = new List<string>();

            public Task<bool> ProcessInAppPurchase(Product product, string storeId)
            {
                Given.Add(product.definition.id);
                return Task.FromResult(true);
            }
        }

        private static IAPManager NewStore(PurchaseFailed purchaseFailed, List<PurchaseFailureReason> failures, IPurchaseProcessor processor)
        {
            // Sets iapEntries by reflection to a table with only "coins_pack", an active
            // consumable; this shared table is why the class runs in the "DataTables" collection.
            typeof(DataTables).GetProperty(nameof(DataTables.iapEntries)).SetValue(DataTables.instance,
                new Dictionary<string, IAPEntryData> { ["coins_pack"] = new IAPEntryData { active = true, productType = ProductType.Consumable } });
            purchaseFailed.AddListener((product, reason) => failures.Add(reason));
            // The failure signal and the processor are set before Init, so the store is wired up
            // before it starts.
            var store = new AndroidPlatform().CreateInAppManager();
            store.PurchaseFailed = purchaseFailed;
            store.PurchaseProcessor = processor;
            store.Init();
            return store;
        }

        [Fact]
        public void PaidPurchaseWithRefusedReceiptFailsAndGivesNothing()
        {
            UnityPurchasing.ResetTest();
            UnityPurchasing.SetTestPayment(true);
            var failures = new List<PurchaseFailureReason>();
            var processor = new RecordingProcessor();
            var store = NewStore(new PurchaseFailed(), failures, processor);

            // True only means the request was accepted; the failure arrives later through the
            // PurchaseFailed signal.
            Assert.True(store.InitiatePurchaseRequest("coins_pack"));
            // Resetting here keeps test-payment mode from carrying over into other tests.
            UnityPurchasing.ResetTest();

            Assert.Equal(new[] { PurchaseFailureReason.SignatureInvalid }, failures);
            Assert.Empty(processor.Given);
        }

        [Fact]
        public async Task RefusedConsentBlocksSocialLogin()
        {
            PlayGamesPlatform.ResetTest();
            PlayGamesPlatform.SetTestUser("g-1", "Ann");
            var windows = new WindowWithOptionsRequest();
            // Every window request is answered by calling the consent callback with false, false,
            // which refuses the consent.
            windows.AddListener((type, options) => ((ConsentWindowOptions) options).ResultCallback(false, false));
            var legal = new UserLegal { WindowWithOptionsRequest = windows, SaveRequested = new SaveRequested() };
            // InitDefaultData fills the legal data before the network reads it.
            legal.InitDefaultData();
            var network = new GooglePlayNetwork();
            await network.InitializeAsync();

            await network.LoginAndSync(legal);
            // The sign-in flag is read before the reset, because ResetTest clears the test user.
            var signedIn = PlayGamesPlatform.Instance.localUser.authenticated;
            PlayGamesPlatform.ResetTest();

            Assert.False(legal.HasGivenConsentToProcessPersonalData);
            Assert.Equal(SocialNetworkState.LoggedOut, network.State);
            Assert.False(signedIn);
        }
    }
}
