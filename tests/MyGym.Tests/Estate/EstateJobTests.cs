using Xunit;

namespace MyGym.Tests.Estate
{
    /// <summary>
    /// The estate's jobs run from the game's start, as the player taps: the shop, the equipment in the
    /// Club, the storage and the sport club's unlock. A first run starts with 200 coins and 10 bucks.
    /// </summary>
    public class EstateJobTests
    {
        private const string BuyTreadmill = GameRun.AcceptLegal + ",900:shop,1000:btnEquipment,1100:item0/btnBuy,1200:placementConfirm";
        private const string UnlockSportClub = GameRun.AcceptLegal + ",900:HUD/sportClub,1000:btnUnlock,1100:btnUnlock";

        private static string Run(string args)
        {
            using var game = new GameRun();
            return game.Run(args);
        }

        [Fact]
        public void Job11_37_ShopChargesTheEquipmentAndPlacesItInTheClubCoveringMissingCoinsWithBucks()
        {
            // The treadmill (100 coins) is paid in coins; the bench (120) finds 20 coins missing,
            // bought for 1 buck once the player confirms.
            var log = Run("--frames 1750 --click " + BuyTreadmill + ",1300:shop,1400:btnEquipment,1500:item1/btnBuy,1600:placementConfirm,1700:ConfirmWithBucks/btnConfirm");
            Assert.Contains("Equipment buy clicked", log);
            Assert.Contains("equipment 2 equipTreadmill in Club at 1:1: Assembling, tier 0", log);
            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.ConfirmWithBucks", log);
            Assert.Contains("equipment 3 equipBench in Club at 1:0: Assembling, tier 0", log);
            Assert.Contains("coins 0, bucks 9", log);
        }

        [Fact]
        public void Job14_29_EquipmentSoldAndMovedByLongPressAndDecorAssemblyConfirmedRaisesTheStyleBar()
        {
            // The plant (30 coins) assembles in 5 s of real time: at least 1000 frames later (each frame sleeps
            // 5 ms) its "complete" icon stands over it, and a tap on it confirms the assembly. Meanwhile a
            // treadmill (100) is bought, its assembly skipped, long-pressed into edit mode and sold (50 back);
            // then the idle plant is long-pressed and dragged from 1:1 to the Club's corner, and confirmed.
            var log = Run("--frames 2450 --click \"" + GameRun.AcceptLegal +
                          ",900:shop,1000:btnDecor,1100:item0/btnBuyDecor,1200:placementConfirm,1300:shop,1400:btnEquipment,1500:item0/btnBuy,1600:placementConfirm" +
                          ",1700:E:3 equipTreadmill,1750:skipPanel/SkipBtn,1900:placementSell,1950:ConfirmWnd/btnConfirm,2200:btnAction,2400:placementConfirm\"" +
                          " --press \"1800:E:3 equipTreadmill,2250:E:2 decorPlant\" --release \"1850:E:3 equipTreadmill,2350:_Rooms/Club\"");
            Assert.Contains("Decor buy clicked", log);
            Assert.Contains("Sell Training (Level=1, Training Name=equipTreadmill", log);
            Assert.Contains("coins 120, bucks 10", log); // 200 - 30 - 100 + 50
            Assert.DoesNotContain("equipTreadmill in Club", log);
            Assert.Contains("equipment 2 decorPlant in Club at 0:0: Idle", log);
            Assert.Contains("Club style 20 points", log); // the confirmed plant adds its 5 style points to the Club's 15
            Assert.Contains("HUD style bar: level 2, points 10/15", log); // 20 points: 10 past level 2's start, 15 to the next
        }

        [Fact]
        public void Job15_UpgradeFromTheExerciseSelectorPaysAndRaisesTheTier()
        {
            var log = Run($"--frames 1500 --click \"{BuyTreadmill},1300:E:2 equipTreadmill,1350:skipPanel/SkipBtn," +
                          "1400:exerciseSelector/UpgradeButton/Button,1450:UpgradeEquipmentView/btnUpgrade\"");
            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.UpgradeEquipment", log);
            Assert.Contains("coins 0, bucks 10", log);
            Assert.Contains("equipment 2 equipTreadmill in Club at 1:1: Idle, tier 1", log);
        }

        [Fact]
        public void Job28_SportClubUnlocksThroughTheUnlockWindowAndItsTimerIsSkipped()
        {
            var log = Run("--frames 1200 --click " + UnlockSportClub);
            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.Unlock", log);
            Assert.Contains("Set unlock timer of 10 for expand level 0 (Room name: SportClub).", log);
            Assert.Contains("coins 100, bucks 10", log);
            Assert.Contains("room SportClub: expand level 1", log);
        }

        [Fact]
        public void Job12_SportEquipmentBoughtUnlocksTheSportClubsRowingMachine()
        {
            var log = Run("--frames 1550 --click " + UnlockSportClub + ",1200:shop,1300:btnSportEquipment,1400:item0/btnBuySport,1500:placementConfirm");
            Assert.Contains("coins 50, bucks 10", log);
            Assert.Contains("equipment 1 sportRowingMachine in SportClub at 0:0: Assembling", log);
        }

        [Fact]
        public void Job13_SportResourceBoughtAndItsDeliverySkippedLandsInStorage()
        {
            var log = Run("--frames 1550 --click " + UnlockSportClub + ",1200:shop,1300:btnSportResources,1400:item0/btnBuyResource,1500:item0/btnSkipResource");
            Assert.Contains("coins 50, bucks 9", log);
            Assert.Contains("storage 1/50: BottleOfWater=1", log);
        }

        [Fact]
        public void Job30_StorageUpgradePaysTheMissingResourcesInBucks()
        {
            var log = Run("--frames 1050 --click " + GameRun.AcceptLegal + ",900:storage,950:btnUpgrade,1000:btnBuy");
            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.BuyWithResources", log);
            Assert.Contains("coins 200, bucks 3", log);
            Assert.Contains("storage 0/70", log);
        }
    }
}
