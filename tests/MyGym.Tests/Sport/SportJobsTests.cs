using Newtonsoft.Json.Linq;
using Xunit;

namespace MyGym.Tests.Sport
{
    /// <summary>Jobs 24-26 from the program's start: the sport agency, the sport club's training, the lane quests.</summary>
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

        [Fact]
        public void SportsmanTrainsOnTheRowingMachine()
        {
            using var game = new GameRun();
            NewLongPlayedSave(game, trainingReady: true);

            var log = game.Run("--frames 1200 --click 800:sportAgency,850:tabBtn_buy,900:item_0/btnBuy,1000:RowingMachine_static,1050:exercise2/buyButton");

            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.SportsmanTraining", log);
            Assert.Contains("event Start Exercise (Equipment Name=sportRowingMachine, Exercise Name=exRowSprint)", log);
            Assert.Matches(@"\[Report\] person PersonSportsman \d+ '.*' \[Workout\] in SportClub: quest -, exercise exRowSprint", log);
            Assert.Contains("[Report] storage 0/50:", log); // the rowing resource spent
        }

        [Fact]
        public void LaneQuestBoardOpensTheQuests()
        {
            using var game = new GameRun();
            NewLongPlayedSave(game);

            var log = game.Run("--frames 850 --click 800:sportLaneQuestBoard");

            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.SportLaneQuest", log);
            Assert.Contains("[Report] lane quests Tutorial: LaneQuestTutorialEvent Sportsman_1 0/1", log);
        }
    }
}
