/*
 * Checks that a store whose first start finds no product table reports its start as done without
 * being initialized, then initializes when SetFakeStoreUiMode is called after the table holds one
 * active consumable. It also checks that InitializeComplete is raised once. The shared table is
 * swapped by reflection and restored afterwards.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.IAP;
using UnityEngine.Purchasing;
using Xunit;

namespace MyGym.Tests.Bank
{
    public class StoreRestartTests
    {
        // The store starts before the tables with its products are filled, so its first start finds none; the
        // purchase processor's first call (SetFakeStoreUiMode) starts it again, and InitializeComplete stays single.
        [Fact]
        public void StoreFailedAtStartupStartsAgainWhenTheProcessorPreparesIt()
        {
            var property = typeof(DataTables).GetProperty(nameof(DataTables.iapEntries));
            // Kept so the finally block can give the shared instance its table back even if an
            // assertion fails.
            var before = DataTables.instance.iapEntries;
            try
            {
                property.SetValue(DataTables.instance, null);
                var store = new EditorInAppStore();
                var raised = 0;
                store.InitializeComplete += _ => raised++;
                store.Init();
                // The start ran to its end but failed, so CompletedInit is true while
                // IsInitialized stays false.
                Assert.True(store.CompletedInit);
                Assert.False(store.IsInitialized);

                property.SetValue(DataTables.instance, new Dictionary<string, IAPEntryData>
                {
                    ["bucks_small"] = new IAPEntryData { active = true, productType = ProductType.Consumable }
                });
                store.SetFakeStoreUiMode(FakeStoreUIMode.DeveloperUser);
                Assert.True(store.IsInitialized);
                Assert.True(store.GetProductInfo("bucks_small", out _));
                // A count of 1 means only one of the two starts raised the event.
                Assert.Equal(1, raised);
            }
            finally
            {
                property.SetValue(DataTables.instance, before);
            }
        }
    }
}
