using Newtonsoft.Json.Linq;
using Xunit;

namespace MyGym.Tests.Sport
{
    /// <summary>From the program's start: the sport agency, the sport club's training, the lane quests.</summary>
    public class SportJobsTests
    {
        /// <summary>A first run makes the player; its save is then raised as a long-played one: level 5, the
        /// tutorials done, the sport club unlocked, coins earned (the save the game wrote, packed again).</summary>
        private static void NewLongPlayedSave(GameRun game, bool trainingReady = false)
        {
            Assert.Contains("[Report] level 1", game.Run("--frames 900 --click " + GameRun.AcceptLegal));
            game.EditSave(save =>
            {
                save["PlayerProfile"]["data"]["level"] = 5;
                save["TutorialSave"]["finishedTutorials"] = new JArray(GameRun.Tutorials);
                save["Rooms"]["roomsData"]["SportClub"] = JObject.Parse("{\"currentSize\":{\"x\":20,\"y\":20},\"blocks\":[],\"expandLevel\":1,\"expandUnlockTimer\":null}");
                foreach (var account in save["Wallet"]["accounts"])
                    if ((string)account["currency"] == "Coins") account["amount"] = 2000;
                if (trainingReady) // the rowing machine bought, a rowing resource in the storage
                {
                    foreach (var equipment in save["Equipment"]["equipmentData"])
                        if ((int)equipment["estateType"] == 201) equipment["state"] = "Idle";
                    save["Storage"]["resources"]["Sport_04"] = 1;
                }
            });
        }

        [Fact]
        public void AgencyBuysASportsmanAndPutsOneUpForSale()
        {
            using var game = new GameRun();
            NewLongPlayedSave(game);

            var log = game.Run("--frames 1100 --click 800:sportAgency,850:tabBtn_buy,900:item_0/btnBuy,950:tabBtn_sell,1000:items/item_0,1050:item_0/sell/btnSell");

            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.SportsmenAgency", log);
            Assert.Matches(@"\[Report\] sport agency: buy Sportsman_0 (\d+) sold .*; sell Sell Sportsman_0 selling", log);
            var price = int.Parse(System.Text.RegularExpressions.Regex.Match(log, @"sport agency: buy Sportsman_0 (\d+) sold").Groups[1].Value);
            Assert.Contains($"[Report] level 5, experience 0, coins {2000 - price}", log);
        }

        /// <summary>The rowing machine's first exercise (a Primary trainee to a Sportsman_0) with no trainee and
        /// no Sport_01: the dialogs buy the trainee for its price (sportsmen.csv, 1 buck), then the resource (2 bucks).</summary>
        [Fact]
        public void MissingTraineeIsBoughtForItsPrice()
        {
            using var game = new GameRun();
            NewLongPlayedSave(game, trainingReady: true);

            var log = game.Run("--frames 1300 --click 800:RowingMachine_static,850:exercise1/buyButton,900:ConfirmWithBucks/btnConfirm,950:ConfirmWithBucks/btnConfirm");

            Assert.Contains("event Start Exercise (Equipment Name=sportRowingMachine, Exercise Name=exRowSteady)", log);
            Assert.Contains("[Report] level 5, experience 0, coins 2000, bucks 7", log);
        }

        /// <summary>The board's tutorial quest claimed with its Sportsman_1 missing: the claim buys it for its
        /// price (2 bucks) and pays the quest (250 coins, 31 XP, 5 bucks).</summary>
        [Fact]
        public void LaneQuestClaimBuysTheMissingSportsmen()
        {
            using var game = new GameRun();
            NewLongPlayedSave(game);

            var log = game.Run("--frames 950 --click 800:sportLaneQuestBoard,850:claimButton,900:ConfirmWithBucks/btnConfirm");

            Assert.Contains("event SportLaneQuestComplete (Level=5, Reward Platinum amount=0, Reward XP amount=31, Reward Coins amount=250, Reward Resource amount=1, QuestType=LaneQuestTutorialEvent)", log);
            Assert.Contains("[Report] level 5, experience 31, coins 2250, bucks 13", log);
        }

        /// <summary>To the training's end, then the lane quest: a bought Sportsman_0 put on the rowing machine
        /// (exercise 2: Sportsman_0 to Sportsman_1) is selected from the sportsmen list and its training skipped
        /// (paid "Skip 50%" taps until the free rest); the Sportsman_1 fills the lane quest board's tutorial quest,
        /// whose claim hands the sportsman over for the quest's coins, experience, bucks and one resource.</summary>
        [Fact]
        public void SportsmanTrainsOnTheRowingMachineAndFillsTheLaneQuest()
        {
            using var game = new GameRun();
            NewLongPlayedSave(game, trainingReady: true);

            var log = game.Run("--frames 1570 --click 800:sportAgency,850:tabBtn_buy,900:item_0/btnBuy,1000:RowingMachine_static,1050:exercise2/buyButton," +
                               "1200:sportsmen,1250:SportsmenView/scroll/items/item_0,1300:skipPanel/SkipBtn,1350:skipPanel/SkipBtn,1400:skipPanel/SkipBtn," +
                               "1450:skipPanel/SkipBtn,1500:sportLaneQuestBoard,1550:claimButton");

            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.SportsmanTraining", log);
            Assert.Contains("event Start Exercise (Equipment Name=sportRowingMachine, Exercise Name=exRowSprint)", log);
            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.SportsmansList", log);
            Assert.Matches(@"\[Report\] sportsman \d+ Sportsman_1 \[Leaving\]", log); // trained, then handed over by the claim
            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.SportLaneQuest", log);
            // the tutorial quest's rewards: a Sportsman_1's 250 coins, an eighth of them as experience, one resource, 5 bucks
            Assert.Contains("event SportLaneQuestComplete (Level=5, Reward Platinum amount=0, Reward XP amount=31, Reward Coins amount=250, Reward Resource amount=1, QuestType=LaneQuestTutorialEvent)", log);
            var price = int.Parse(System.Text.RegularExpressions.Regex.Match(log, @"sport agency: buy Sportsman_0 (\d+) sold").Groups[1].Value);
            Assert.Contains($"[Report] level 5, experience 31, coins {2000 - price + 250}", log);
            Assert.Matches(@"\[Report\] storage 1/50: \w+=1", log); // the rowing resource spent, the reward's resource stored
            Assert.Contains("[Report] lane quests WaitForNewQuests:", log); // the tutorial quest claimed: the lane waits for new quests
        }
    }
}
