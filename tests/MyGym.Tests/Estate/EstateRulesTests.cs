/*
 * Drives Storage, Cashier, Equipment and ClubRoom directly, supplying their dependencies as real
 * signals, a real clock and Fake<T>.With fakes. Each fake's callback gets the called member's name
 * (with get_ for property getters) and its arguments, and returns the result. Each test first
 * writes the DataTables.instance tables it reads through SetTable, since that instance is shared
 * across the collection. Prices passed to SpendMoney are collected in lists, so the assertions
 * check what was charged and in what order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Dialogs;
using GalraLio.MyGym.View.UI.Windows.Locks;
using Xunit;

namespace MyGym.Tests.Estate
{
    /// <summary>
    /// The rules the estate rests on, through the game's own classes. They share the data tables,
    /// so they live in one class and run one after another.
    /// </summary>
    [Collection("DataTables")]
    public class EstateRulesTests
    {
        /// <summary>
        /// Sets a DataTables property on the shared instance by reflection; a wrong name makes
        /// GetProperty return null and the call throw, so callers pass nameof.
        /// </summary>
        private static void SetTable(string name, object value)
        {
            typeof(DataTables).GetProperty(name).SetValue(DataTables.instance, value);
        }

        [Fact]
        public void FullStorageRefusesResourcesUntilSomeAreSpent()
        {
            var brick = new Brick();
            var balance = new BalanceData();
            balance.Storage.Resources[brick] = new BalanceData.StorageBalance.ResourceBalance { category = "Expand" };
            SetTable(nameof(DataTables.balanceData), balance);
            SetTable(nameof(DataTables.storageCapacity), new[] { new StorageCapacity { capacity = 10 } });
            var storage = new Storage
            {
                SaveRequested = new SaveRequested(),
                UserGainedSomething = new UserGainedSomething(),
                UserSpentSomething = new UserSpentSomething(),
                StorageUpdated = new StorageUpdatedSignal(),
            };
            // An empty save model is loaded before any add, so the storage starts with no bricks.
            storage.Deserialize(new StorageSaveModel());

            // The capacity is 10, from the table's only entry. Adding 10 bricks fills it, one more
            // is refused and the count stays 10; spending 4 leaves 6, which then takes one more to
            // 7.
            Assert.True(storage.AddResource(brick, 10, false, SpendingInfo.Empty));
            Assert.True(storage.IsFull);
            Assert.False(storage.AddResource(brick, 1, false, SpendingInfo.Empty));
            Assert.False(storage.CanAcceptResourcesCompletely(new Dictionary<StorableType, int> { [brick] = 1 }));
            Assert.Equal(10, storage.GetResourcesCount(brick));

            Assert.True(storage.SpendResource(brick, SpendingInfo.Empty, 4));
            Assert.Equal(6, storage.CountTotal);
            Assert.True(storage.AddResource(brick, 1, false, SpendingInfo.Empty));
            Assert.Equal(7, storage.GetResourcesCount(brick));
        }

        [Fact]
        public async Task PurchaseShortOfCoinsIsCoveredWithBucksOnceThePlayerAgrees()
        {
            var balance = new BalanceData();
            balance.Costs.coinsToBucksRate = 0.01f;
            SetTable(nameof(DataTables.balanceData), balance);
            var spent = new List<ItemPrice>();
            // The profile says it cannot pay the 300 coins, is 150 short and has 150 on hand;
            // every price passed to SpendMoney is recorded in spent.
            var profile = Fake<IPlayerProfileManager>.With((name, args) =>
            {
                switch (name)
                {
                    case nameof(IPlayerProfileManager.CanSpend): return false;
                    case nameof(IPlayerProfileManager.GetPriceShortage): return new ItemPrice(new Coins(150));
                    case nameof(IPlayerProfileManager.GetAvailableAmounts): return new ItemPrice(new Coins(150));
                    case nameof(IPlayerProfileManager.SpendMoney): spent.Add((ItemPrice) args[0]); return true;
                    default: return null;
                }
            });
            var offeredBucks = -1;
            // The dialog records the bucks amount, its second argument, and answers true as if the
            // player accepted.
            var dialog = Fake<IModalDialog>.With((name, args) =>
            {
                if (name != nameof(IModalDialog.ProposeToBuyWithBucks)) return null;
                offeredBucks = (int) args[1];
                return Task.FromResult(true);
            });
            var cashier = new Cashier { PlayerProfile = profile, ModalDialog = dialog, ItemBought = new ItemBought() };
            var item = new TestItem(new ItemPrice(new Coins(300)));

            Assert.True(await cashier.TryToBuy(item, allowBuyForFitbucks: true));

            // 150 missing coins at 0.01 cost 2 bucks (rounded up); the bucks are spent first,
            // then the coins the player has.
            Assert.Equal(2, offeredBucks);
            Assert.Equal(2, spent.Count);
            Assert.Equal(2, spent[0].FitBucks().Amount);
            Assert.Equal(150, spent[1].Coins().Amount);
            Assert.True(item.Bought);
        }

        [Fact]
        public void BrokenEquipmentRepairSpendsAWrenchOrElseTheWrenchsBucksPrice()
        {
            // Equip_01 is the resourceShop entry whose 2 bucks stand in for a missing wrench, as
            // the later assertion on spent[1] shows.
            SetTable(nameof(DataTables.resourceShop), new Dictionary<string, ResourceShopInfo>
            {
                ["Equip_01"] = new ResourceShopInfo { id = "Equip_01", bucks = 2 },
            });
            var spent = new List<ItemPrice>();
            var profile = Fake<IPlayerProfileManager>.With((name, args) =>
            {
                if (name == nameof(IPlayerProfileManager.SpendMoney)) { spent.Add((ItemPrice) args[0]); return true; }
                return null;
            });
            // Builds a new Equipment in the given state, with every dependency but the shared
            // profile faked to do nothing, so each case starts from its own data.
            Equipment Equipment(EquipmentState state)
            {
                var equipment = new Equipment
                {
                    PlayerProfile = profile,
                    Coroutiner = Fake<ICoroutineProvider>.With((name, args) => null),
                    SaveRequested = new SaveRequested(),
                    DateTime = new RealDateTime(),
                    Analytics = Fake<IAnalytics>.With((name, args) => null),
                    EquipmentManager = Fake<GalraLio.MyGym.Logic.Estate.Facade.IEquipmentManager>.With((name, args) => null),
                    EquipmentStateChanged = new EquipmentStateChanged(),
                };
                equipment.Init(new EquipmentData(1, new EstateType(), RoomType.Club, 0) { state = state });
                return equipment;
            }
            // The repair costs one wrench. RepairEquipmentRequest gets the price, then the
            // wrenches in storage (1 or 0), then 60.
            var repairCost = new ItemPrice { Resources = { new Resource(new Wrench(), 1) } };

            // Only broken equipment is repaired; with a wrench in storage the wrench is spent.
            Assert.False(Equipment(EquipmentState.Idle).RepairEquipmentRequest(repairCost, 1, 60));
            Assert.Empty(spent);
            var withWrench = Equipment(EquipmentState.Broken);
            Assert.True(withWrench.RepairEquipmentRequest(repairCost, 1, 60));
            Assert.Equal(EquipmentState.Repairing, withWrench.state);
            Assert.Same(repairCost, spent[0]);

            // With none in storage, the wrench's price in bucks (resourceShop) is spent instead.
            var withoutWrench = Equipment(EquipmentState.Broken);
            Assert.True(withoutWrench.RepairEquipmentRequest(repairCost, 0, 60));
            Assert.Equal(EquipmentState.Repairing, withoutWrench.state);
            // The second spend is the 2-bucks price with no resources, so the wrench is not
            // charged as well.
            Assert.Equal(2, spent[1].FitBucks().Amount);
            Assert.Empty(spent[1].Resources);
        }

        [Fact]
        public void AFriendsFixIsConfirmedOnlyOnceItHasArrivedAndRestoresHealthBetweenTheManagersBounds()
        {
            var equipment = new Equipment
            {
                PlayerProfile = Fake<IPlayerProfileManager>.With((name, args) => null),
                Coroutiner = Fake<ICoroutineProvider>.With((name, args) => null),
                SaveRequested = new SaveRequested(),
                DateTime = new RealDateTime(),
                Analytics = Fake<IAnalytics>.With((name, args) => null),
                EquipmentManager = Fake<GalraLio.MyGym.Logic.Estate.Facade.IEquipmentManager>.With((name, args) =>
                    name == "get_minHP" ? 60 : name == "get_maxHP" ? (object) 100 : null),
                EquipmentStateChanged = new EquipmentStateChanged(),
            };
            equipment.Init(new EquipmentData(1, new EstateType(), RoomType.Club, 0) { state = EquipmentState.BrokenHelpRequested });

            // Before the friend's fix has arrived the owner's confirmation changes nothing.
            equipment.ConfirmFixing();
            Assert.Equal(EquipmentState.BrokenHelpRequested, equipment.state);

            // EquipmentId 1 matches the id given to the equipment's EquipmentData.
            var message = new GalraLio.MyGym.Network.Messages.EquipmentFixedMessage { EquipmentId = 1 };
            equipment.OnFixedByFriend(message);
            Assert.Equal(EquipmentState.BrokenHelpReceived, equipment.state);
            Assert.Same(message, equipment.LatestFixedMessage);
            equipment.ConfirmFixing();
            Assert.Equal(EquipmentState.Idle, equipment.state);
            Assert.InRange(equipment.health, 60, 100);
        }

        [Fact]
        public void AnOpenBlockIsNotBoughtAgainWhileALockedOneOpensForTheTablePrice()
        {
            // The room's next expand is keyed by its current expand level 1 and name Club: 500
            // coins, unlocked at level 2, which the profile fake reports.
            SetTable(nameof(DataTables.expand), new Dictionary<RoomExpandInfo.Key, RoomExpandInfo>
            {
                [RoomExpandInfo.CreateKey(1, "Club")] = new RoomExpandInfo { cost = 500, unlockLevel = 2 },
            });
            var spent = new List<ItemPrice>();
            var profile = Fake<IPlayerProfileManager>.With((name, args) =>
            {
                if (name == "get_level") return 2;
                if (name == nameof(IPlayerProfileManager.SpendMoney)) { spent.Add((ItemPrice) args[0]); return true; }
                return null;
            });
            // Describes a 3-by-3 block grid with block size 3 and one floor tile; any other member
            // answers null.
            var setup = Fake<IRoomSetupDataInfo>.With((name, args) => name switch
            {
                "get_name" => "Club",
                "get_roomType" => RoomType.Club,
                "get_roomExpandMode" => RoomExpandMode.BlockGrid,
                "get_maxSizeInBlocks" => new RoomCoordinates(3, 3),
                "get_blockSize" => 3,
                "get_FloorTilesCount" => 1,
                _ => null,
            });
            var open = new RoomBlockSave { coordinates = new RoomCoordinates(1, 0) };
            // The room starts at expand level 1 with one open block at (1, 0).
            var room = new ClubRoom(setup, new RoomData { expandLevel = 1, currentSize = new RoomCoordinates(8, 8), blocks = new List<RoomBlockSave> { open } })
            {
                PlayerProfile = profile,
                ResourcesProvider = Fake<GalraLio.MyGym.Core.Content.IResourcesProvider>.With((name, args) => Task.FromResult<UnityEngine.Sprite>(null)),
            };

            // A block already in the room is refused before anything is charged (the view shows expand signs
            // only on locked blocks); the locked block beside it opens for the expand table's price.
            Assert.False(room.TryExpandRequest(open.coordinates.ToInt()));
            Assert.Empty(spent);
            Assert.True(room.TryExpandRequest(new RoomCoordinates(2, 0).ToInt()));
            Assert.Equal(500, Assert.Single(spent).Coins().Amount);
            // The paid expand raises ExpandLevel from 1 to 2 and adds the new block beside the
            // open one.
            Assert.Equal(2, room.ExpandLevel);
            Assert.Equal(2, room.Blocks.Count);
            Assert.Equal(9, room.SizeInCells);
        }

        /// <summary>
        /// A minimal ShopItem: its constructor sets the price, and OnItemBought only sets Bought,
        /// so the test can see that the cashier finished the purchase.
        /// </summary>
        private class TestItem : ShopItem
        {
            public bool Bought { get; private set; }

            public TestItem(ItemPrice price)
            {
                Price = price;
            }

            public override ShopItemType Type => ShopItemType.Equipment;
            public override string Category => "Test";
            public override bool AvailableToBuy => true;
            public override Lock GetLock() => null;
            public override void OnItemBought() => Bought = true;
        }
    }
}
