using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MyGym.Tests.Estate
{
    /// <summary>
    /// The estate's jobs run from the game's start, as the player taps: the shop, the equipment in the
    /// Club, the storage and the sport club's unlock. A first run starts with 200 coins and 10 bucks; the
    /// scene's static pieces (the Club's plant, the sport club's rowing machine, the juice bar's stool) take
    /// ids 0-2, so bought equipment is numbered from 3.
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
        public void ShopChargesTheEquipmentAndPlacesItInTheClubCoveringMissingCoinsWithBucks()
        {
            // The treadmill (100 coins) is paid in coins; the bench (120) finds 20 coins missing,
            // bought for 1 buck once the player confirms.
            var log = Run("--frames 1750 --click " + BuyTreadmill + ",1300:shop,1400:btnEquipment,1500:item1/btnBuy,1600:placementConfirm,1700:ConfirmWithBucks/btnConfirm");
            Assert.Contains("Equipment buy clicked", log);
            Assert.Contains("equipment 3 equipTreadmill in Club at 1:1: Assembling, tier 0", log);
            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.ConfirmWithBucks", log);
            Assert.Contains("equipment 4 equipBench in Club at 1:2: Assembling, tier 0", log); // the next free cell of the open block 0:0 beside the treadmill
            Assert.Contains("coins 0, bucks 9", log);
        }

        [Fact]
        public void EquipmentSoldAndMovedByLongPressAndDecorAssemblyConfirmedRaisesTheStyleBar()
        {
            // The plant (30 coins) assembles in 5 s of real time: at least 1000 frames later (each frame sleeps
            // 5 ms) its "complete" icon stands over it, and a tap on it confirms the assembly. Meanwhile a
            // treadmill (100) is bought, its assembly skipped, long-pressed into edit mode and sold (50 back);
            // then the idle plant is long-pressed and dragged from 1:1 to the Club's corner, and confirmed.
            var log = Run("--frames 2450 --click \"" + GameRun.AcceptLegal +
                          ",900:shop,1000:btnDecor,1100:item0/btnBuyDecor,1200:placementConfirm,1300:shop,1400:btnEquipment,1500:item0/btnBuy,1600:placementConfirm" +
                          ",1700:E:4 equipTreadmill,1750:skipPanel/SkipBtn,1900:placementSell,1950:ConfirmWnd/btnConfirm,2200:btnAction,2400:placementConfirm\"" +
                          " --press \"1800:E:4 equipTreadmill,2250:E:3 decorPlant\" --release \"1850:E:4 equipTreadmill,2350:_Rooms/Club\"");
            Assert.Contains("Decor buy clicked", log);
            Assert.Contains("Sell Training (Level=1, Training Name=equipTreadmill", log);
            Assert.Contains("coins 120, bucks 10", log); // 200 - 30 - 100 + 50
            Assert.DoesNotContain("equipTreadmill in Club", log);
            Assert.Contains("equipment 3 decorPlant in Club at 0:0: Idle", log);
            Assert.Contains("Club style 20 points", log); // the confirmed plant adds its 5 style points to the Club's 15
            Assert.Contains("HUD style bar: level 2, points 10/15", log); // 20 points: 10 past level 2's start, 15 to the next
        }

        [Fact]
        public void UpgradeFromTheExerciseSelectorPaysAndRaisesTheTier()
        {
            var log = Run($"--frames 1500 --click \"{BuyTreadmill},1300:E:3 equipTreadmill,1350:skipPanel/SkipBtn," +
                          "1400:exerciseSelector/UpgradeButton/Button,1450:UpgradeEquipmentView/btnUpgrade\"");
            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.UpgradeEquipment", log);
            Assert.Contains("coins 0, bucks 10", log);
            Assert.Contains("equipment 3 equipTreadmill in Club at 1:1: Idle, tier 1", log);
        }

        [Fact]
        public void SportClubUnlocksThroughTheUnlockWindowAndItsTimerIsSkipped()
        {
            var log = Run("--frames 1200 --click " + UnlockSportClub);
            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.Unlock", log);
            Assert.Contains("Set unlock timer of 10 for expand level 0 (Room name: SportClub).", log);
            Assert.Contains("coins 100, bucks 10", log);
            Assert.Contains("room SportClub: expand level 1", log);
        }

        [Fact]
        public void SportEquipmentBoughtUnlocksTheSportClubsRowingMachine()
        {
            var log = Run("--frames 1550 --click " + UnlockSportClub + ",1200:shop,1300:btnSportEquipment,1400:item0/btnBuySport,1500:placementConfirm");
            Assert.Contains("coins 50, bucks 10", log);
            Assert.Contains("equipment 1 sportRowingMachine in SportClub at 0:0: Assembling", log);
        }

        [Fact]
        public void SportResourceBoughtAndItsDeliverySkippedLandsInStorage()
        {
            // The 30 s delivery has no free skip: each paid skip (1 buck) halves the time left, so after three
            // about 3.5 s are left, run out well before frame 2600 (each frame sleeps 5 ms) where the next is bought.
            var log = Run("--frames 2650 --click " + UnlockSportClub + ",1200:shop,1300:btnSportResources,1400:item0/btnBuyResource," +
                          "1500:item0/btnSkipResource,1550:item0/btnSkipResource,1600:item0/btnSkipResource,2600:item0/btnBuyResource");
            Assert.Contains("coins 0, bucks 7", log);
            Assert.Contains("storage 2/50: BottleOfWater=2", log);
            Assert.DoesNotContain("Can't add timer second time", log);
        }

        [Fact]
        public void StorageUpgradePaysTheMissingResourcesInBucks()
        {
            var log = Run("--frames 1050 --click " + GameRun.AcceptLegal + ",900:storage,950:btnUpgrade,1000:btnBuy");
            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.BuyWithResources", log);
            Assert.Contains("coins 200, bucks 3", log);
            Assert.Contains("storage 0/70", log);
        }

        [Fact]
        public void AResourceSoldFromTheStorageListPaysItsSellPrice()
        {
            // A returning player holds two bricks; the sell button of the storage list's first item sells one
            // for 7.5% of its worth in coins (15).
            using var game = new GameRun();
            Assert.Contains("[Report] level 1", game.Run("--frames 900 --click " + GameRun.AcceptLegal));
            game.EditSave(save => save["Storage"]["resources"]["Expand_01"] = 2);
            var log = game.Run("--frames 1000 --click 800:storage,900:item0/btnSell");
            Assert.Contains("[Report] level 1, experience 0, coins 215, bucks 10", log);
            Assert.Contains("[Report] storage 1/50: Brick=1", log);
        }

        [Fact]
        public void AFriendOnAVisitRepairsTheTreadmillThatAskedForHelpAndTheOwnerConfirmsTheFix()
        {
            using var game = new GameRun();
            var http = new HttpClient();
            string Post(string path, string json = "{}") => http.PostAsync($"http://127.0.0.1:{game.Port}/api/{path}", new StringContent(json, Encoding.UTF8, "application/json")).Result.StatusCode.ToString();
            var clients = Path.Combine(game.Root, "server", "clients.json");
            Dictionary<string, string> Clients() => JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(clients));
            // A first run in the device's folder makes a player; its save, raised as a long play leaves it, goes to
            // the device and to the server. Returns its client id.
            string LongPlayed(Action<JObject> raise)
            {
                var known = File.Exists(clients) ? File.ReadAllText(clients) : "";
                Assert.Contains("[Report] level 1", game.Run("--frames 900 --click " + GameRun.AcceptLegal));
                var cid = Clients().Keys.Single(c => !known.Contains(c));
                Assert.Equal("OK", Post("profile/" + cid, $"{{\"save\":\"{Convert.ToBase64String(game.EditSave(raise))}\",\"client_time\":\"{DateTime.UtcNow:O}\"}}"));
                return cid;
            }
            // The helper has reached level 5, where the friends open; the owner's treadmill is worn out (hp 0) and
            // its owner asked friends for help (the request on the server too).
            LongPlayed(save => { save["PlayerProfile"]["data"]["level"] = 5; save["TutorialSave"]["finishedTutorials"] = new JArray(GameRun.Tutorials); });
            var helperFolder = Path.Combine(game.Root, "helper");
            Directory.Move(game.Client, helperFolder);
            var id = 0;
            var owner = LongPlayed(save =>
            {
                var equipment = (JArray)save["Equipment"]["equipmentData"];
                id = equipment.Max(e => (int)e["id"]) + 1;
                equipment.Add(JObject.Parse("{\"id\":" + id + ",\"estateType\":1,\"placement\":{\"Position\":{\"x\":1,\"y\":1},\"Heading\":2}," +
                                            "\"state\":\"BrokenHelpRequested\",\"roomName\":\"Gym1\",\"editable\":true,\"occupantCharacterId\":-1,\"health\":0}"));
            });
            Assert.Equal("OK", Post($"help/{owner}/request/equip/{id}"));

            // The helper visits the owner (the one stranger the Find tab offers) and taps the help icon over the
            // treadmill: the friend repair panel shows; each further tap is a repair step of 5-15% from 25-44%.
            var visit = game.Run("--frames 1440 --click \"800:friends,830:tabFind,860:friend0/btnVisit,1200:btnAction" +
                                 string.Concat(Enumerable.Range(1, 18).Select(i => $",{1200 + 10 * i}:btnAction")) + "\"", helperFolder);
            Assert.Contains("Loading step 'DownloadingFriend'", visit);
            Assert.Contains($"[Report] friend repair panel: equipment {id}, 100%, repaired True", visit);
            Assert.Contains("[Report] gym: visiting ", visit);

            // At 100% the helper's help goes to the server (the owner's help-received message). The owner's mailbox
            // brings the EquipmentFixedMessage; a tap on the helper's icon confirms the fix: the treadmill is
            // repaired to 60-100 hp and the message removes itself.
            var log = game.Run("--frames 850 --click 800:btnFixed");
            Assert.Contains($"[Report] server messages: EquipmentFixedMessage (EquipmentId: {id}", log);
            Assert.Matches($@"\[Report\] equipment {id} equipTreadmill in Club at 1:1: Idle, tier 0, hp ([6-9]\d|100)\r?\n", log);
            Assert.Contains("Removing message", log);
        }

        [Fact]
        public void TheOwnerRepairsTheBrokenTreadmillForAWrenchAndItIsRepairedWhenTheRepairTimeHasPassed()
        {
            // A first run's save raised as a long play leaves it: level 3, a wrench in storage, a worn-out
            // treadmill (hp 0) broken. The machine tapped asks to repair it; the repair (30 min) takes the wrench.
            using var game = new GameRun();
            Assert.Contains("[Report] level 1", game.Run("--frames 900 --click " + GameRun.AcceptLegal));
            var id = 0;
            game.EditSave(save =>
            {
                save["PlayerProfile"]["data"]["level"] = 3;
                save["TutorialSave"]["finishedTutorials"] = new JArray(GameRun.Tutorials);
                save["Storage"]["resources"]["Equip_01"] = 1;
                var equipment = (JArray)save["Equipment"]["equipmentData"];
                id = equipment.Max(e => (int)e["id"]) + 1;
                equipment.Add(JObject.Parse("{\"id\":" + id + ",\"estateType\":1,\"placement\":{\"Position\":{\"x\":1,\"y\":1},\"Heading\":2}," +
                                            "\"state\":\"Broken\",\"roomName\":\"Gym1\",\"editable\":true,\"occupantCharacterId\":-1,\"health\":0}"));
            });
            var log = game.Run($"--frames 1000 --click \"700:E:{id} equipTreadmill,800:ConfirmWnd/btnConfirm\"");
            Assert.Contains("event StartRepair (equipmentName=equipTreadmill, Level=3, Repairs in storage=0)", log);
            Assert.Contains("[Report] storage 0/50:", log);
            Assert.Contains($"[Report] equipment {id} equipTreadmill in Club at 1:1: Repairing, tier 0, hp 0", log);

            // The repair's time has passed (its end set to the save's date): the next start finds it repaired to 60-100 hp.
            game.EditSave(save => save["Equipment"]["equipmentData"].Single(e => (int)e["id"] == id)["assemblyEndTime"] = save["header"]["saveDate"]);
            Assert.Matches($@"\[Report\] equipment {id} equipTreadmill in Club at 1:1: Idle, tier 0, hp ([6-9]\d|100)\r?\n", game.Run("--frames 900"));
        }

        [Fact]
        public void TheClubExpandsByTheBlockWhoseExpandSignIsTappedForTheTablesPrice()
        {
            // The Club opens with its 2x2 blocks of the 3x3 grid; its next expand level opens at player level 2
            // for 500 coins and a brick (expand table). A first run's save is raised to level 2 with 600 coins and
            // a brick; the expand sign on the locked block 2:0 beside the open ones shows the buy window.
            using var game = new GameRun();
            Assert.Contains("[Report] level 1", game.Run("--frames 900 --click " + GameRun.AcceptLegal));
            game.EditSave(save =>
            {
                save["PlayerProfile"]["data"]["level"] = 2;
                save["TutorialSave"]["finishedTutorials"] = new JArray(GameRun.Tutorials);
                foreach (var account in save["Wallet"]["accounts"])
                    if ((string)account["currency"] == "Coins") account["amount"] = 600;
                save["Storage"]["resources"]["Expand_01"] = 1;
            });
            var log = game.Run("--frames 1000 --click \"800:_Blocks/2:0/ExpandSign(Clone),900:BuyWithResourcesView/btnBuy\"");
            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.BuyWithResources", log);
            Assert.Contains("[Report] level 2, experience 0, coins 100,", log);
            Assert.Contains("[Report] storage 0/50:", log);
            Assert.Contains("[Report] room Club: expand level 2", log);
            Assert.Contains("[Report] Club blocks 5, 9 cells: 0:0 floor 0 walls []; 0:1 floor 0 walls []; 1:0 floor 0 walls []; 1:1 floor 0 walls []; 2:0 floor 0 walls [];", log);
        }

        [Fact]
        public void AFloorAndAWallDraggedOntoTheSelectedOnesAreBoughtAndThePaintedBlocksSaved()
        {
            // From the shop's interior button the gym's customization opens on the floors, the tile at the view's
            // centre selected (block 0:0, a floor tile a block): floor 1 (50 coins) is dragged there and the player
            // agrees to buy it. On the walls tab the wall nearest the view's centre is selected: wall 1 (50 coins)
            // dragged there paints the walls under the drag (of blocks 0:0 and 0:1), bought the same way.
            using var game = new GameRun();
            var log = game.Run("--frames 1350 --click \"" + GameRun.AcceptLegal + ",900:shop,950:btnCustomize,1100:ModalDialogWindow(Clone)/btnConfirm," +
                               "1150:tabWalls,1300:ModalDialogWindow(Clone)/btnConfirm\" --press 1000:item/draggable,1200:item/draggable --release 1050:_Rooms/Club,1250:_Rooms/Club");
            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.GymCustomize", log);
            Assert.Contains("Starting WallPainting", log);
            Assert.Contains("[Report] level 1, experience 0, coins 100, bucks 10", log);
            Assert.Contains("[Report] Club blocks 4, 0 cells: 0:0 floor 1 walls [0=1,8=1]; 0:1 floor 0 walls [8=1,16=1]; 1:0 floor 0 walls []; 1:1 floor 0 walls [];", log);
            game.EditSave(save =>
            {
                var club = ((JObject)save["Rooms"]["roomsData"]).Properties().Single(room => room.Value["blocks"].HasValues).Value;
                Assert.Equal("[1]", club["blocks"][0]["floorTiles"].ToString(Formatting.None));
                Assert.Equal("{\"0\":1,\"8\":1}", club["blocks"][0]["walls"].ToString(Formatting.None));
            });
        }
    }
}
