using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MyGym.Tests.Modules
{
    /// <summary>
    /// The jobs of the tutorials, news, juice bar and the add-on modules (Career, Xmas, wheel of fortune),
    /// run from the program's start. The jobs a first run shows without input share one run.
    /// </summary>
    public class ModulesJobTests : IClassFixture<ModulesJobTests.FirstRun>
    {
        /// <summary>A first run that accepts the legal windows and then only lets the game go on.</summary>
        public sealed class FirstRun : IDisposable
        {
            private readonly GameRun game = new GameRun();
            public readonly string Log;
            public FirstRun() => Log = game.Run("--frames 850 --click " + GameRun.AcceptLegal);
            public void Dispose() => game.Dispose();
        }

        private readonly string firstRun;

        public ModulesJobTests(FirstRun run) => firstRun = run.Log;

        [Fact]
        public void FirstRunRunsTheInitialTutorialToItsEnd()
        {
            Assert.Contains("Added save blocker Tutorial", firstRun);
            Assert.Contains("Removed save blocker Tutorial", firstRun);
            Assert.Matches(@"\[Report\] scenarios running: \r?\n", firstRun);
        }

        /// <summary>The later tutorials: a save raised to level 4 starts the career's first-come tutorial
        /// (its module's folder), whose step brings the first careerist; it ends and the save lists it as finished.</summary>
        [Fact]
        public void ALaterTutorialStartsAtItsLevelRunsItsStepAndIsSavedAsFinished()
        {
            using var game = new GameRun();
            game.Run("--frames 850 --click " + GameRun.AcceptLegal);
            game.EditSave(save =>
            {
                save["PlayerProfile"]["data"]["level"] = 4;
                save["SpecialOffers"]["offers"][0]["state"] = "Outdated";
            });
            var log = game.Run("--frames 900");

            Assert.Matches(@"\[Report\] careerist \w+: level 1, experience 0, energy 5/5", log);
            Assert.Matches(@"\[Report\] scenarios running: \r?\n", log);
            var save = new SavePacker().Unpack(File.ReadAllBytes(Path.Combine(game.Client, "persistent", "savegame.dat")));
            Assert.Contains("CareeristFirstComeTutorial", save["TutorialSave"]["finishedTutorials"].Values<string>());
        }

        [Fact]
        public void XmasEventStaysOffOutsideItsDates()
        {
            Assert.Contains("[Report] Xmas event 2018-12-15..2019-01-15: tree and Santa False, quest bonuses False, tree handler WhenEventIsOverHandler", firstRun);
        }

        /// <summary>The mailbox tap shows the news; a personal news message put in the player's server mailbox is
        /// fetched at the next start, listed first (the newest), and its tap collects its coin reward.</summary>
        [Fact]
        public void MailboxTapOpensTheNews()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 950 --click " + GameRun.AcceptLegal + ",900:mailbox");

            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.NewsWindowType", log);

            game.RestartServer(server =>
            {
                var file = Directory.GetFiles(Path.Combine(server, "profiles")).Single();
                var profile = JObject.Parse(File.ReadAllText(file));
                ((JArray)profile["Mailbox"]).Add(JObject.Parse("{\"type\":\"NewsMessage\",\"id\":\"gym-week\",\"date\":\"" + DateTime.UtcNow.ToString("O")
                    + "\",\"Message\":[{\"Language\":\"English\",\"Text\":\"Gym week\"}],\"CurrenciesReward\":[{\"type\":\"Coins\",\"amount\":70}]}"));
                File.WriteAllText(file, profile.ToString());
            });
            log = game.Run("--frames 1100 --click 1000:mailbox,1050:news0,1080:news0"); // the second tap finds the reward collected
            Assert.Contains("Got private messages from server", log);
            Assert.Contains("[Report] level 1, experience 0, coins 270, bucks 10", log);
        }

        [Fact]
        public void JuiceBarTapBelowItsLevelShowsItsLockedWindow()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 950 --click " + GameRun.AcceptLegal + ",900:juiceBarCity");

            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.JuiceBarLocked", log);
            Assert.Contains("[Report] juice bar: LockedNeededLevel", log);
        }

        /// <summary>The result's lootbox: its tap opens the box in the opening window, whose animation
        /// events reveal the rewards; the tap after the reveal pays the small box's 15 coins (and the careerist's 8 XP).
        /// Then the uncollected mini game reward is restored at the next start, and a training programme given in the careerist
        /// window is trained and completed.</summary>
        [Fact]
        public void HotKeysSpawnACareeristTrainItAndShowTheMiniGameResultWhoseLootboxPaysOut()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 1140 --click " + GameRun.AcceptLegal + ",1000:MiniGameResultWindow(Clone)/BtnClose,1120:LootboxOpeningWindow(Clone)/back --keys 850:KeypadEnter,900:Keypad0,950:Space");

            Assert.Matches(@"\[Report\] careerist \w+: level 1, experience 33, energy 5/5", log);
            Assert.Contains("Showing GalraLio.MyGym.Modules.Career.MiniGames.MiniGameResultWindowType", log);
            Assert.Contains("Showing GalraLio.MyGym.Logic.Rewards.Lootboxes.Windows.LootboxOpeningWindowType", log);
            Assert.Contains("[DevToDev] event LootboxOpened (Source=, Type=Small, PlayerLevel=1, Resources=0, Coins=15, FitBucks=0)", log);
            Assert.Contains("[Report] level 1, experience 0, coins 215, bucks 10", log);

            // The restore: a mini game's reward the player left uncollected (kept per profile in the prefs, as
            // SaveMiniGameRewardCommand keeps it) comes back at the next start, for the first place a big box.
            var profile = Regex.Match(log, @"Profile \(User\) ID assigned: (\w+)").Groups[1].Value;
            var prefsFile = Path.Combine(game.Client, "persistent", "PlayerPrefs.json");
            var prefs = JObject.Parse(File.ReadAllText(prefsFile));
            prefs["strings"][profile + ".mvo"] = "{\"id\":0,\"place\":1,\"xp\":8,\"names\":[\"Ann\",\"Bob\",\"Cid\"],\"EventId\":\"localRace\"}";
            File.WriteAllText(prefsFile, prefs.ToString());
            var restored = game.Run("--frames 1200 --click \"900:MiniGameResultWindow(Clone)/BtnClose,1050:LootboxOpeningWindow(Clone)/back\"");
            Assert.Contains("Showing GalraLio.MyGym.Modules.Career.MiniGames.MiniGameResultWindowType", restored);
            Assert.Contains("[DevToDev] event LootboxOpened (Source=Minigame, Type=Big, PlayerLevel=1, Resources=0, Coins=50", restored);
            Assert.Matches(@"\[Report\] careerist \w+: level 1, experience 41, energy", restored);
            Assert.DoesNotContain(".mvo", File.ReadAllText(prefsFile));

            // From level 5 (the career's start) the tapped careerist's card opens its window, whose programme gets a
            // treadmill's exercise: paid in energy, the careerist walks to the treadmill and trains on it.
            var name = Regex.Match(log, @"\[Report\] careerist (\w+):").Groups[1].Value;
            var cardio = 0;
            game.EditSave(save =>
            {
                cardio = (int)save["Personas"]["personas"][0]["data"]["stats"]["Cardio"];
                save["PlayerProfile"]["data"]["level"] = 5;
                save["TutorialSave"]["finishedTutorials"] = new JArray(GameRun.Tutorials);
                ((JArray)save["Equipment"]["equipmentData"]).Add(JObject.Parse("{\"id\":3,\"estateType\":1,\"placement\":{\"Position\":{\"x\":1,\"y\":1},\"Heading\":2}," +
                                                                               "\"roomName\":\"Gym1\",\"editable\":true,\"occupantCharacterId\":-1,\"health\":80}"));
            });
            var training = game.Run($"--frames 1400 --click \"900:{name} (Careerist),1000:btnDetails,1150:btnStart\" --press 1100:item/draggable --release 1110:slot0");
            Assert.Contains("event SportsmanProgramStart (SportsmanId=Careerist_1, SportsmanLevel=1, TotalEnergyCost=1)", training);
            Assert.Contains("[Report] equipment 3 equipTreadmill in Club at 1:1: Working", training);

            // Its time passed (the saved start a minute back), the programme is complete at the next start; the tap on the
            // careerist collects it: its Cardio grows (the treadmill's first effect) and the player gets 10 XP.
            JToken careerist = null;
            game.EditSave(save => save["Personas"]["personas"][0]["data"]["sequence"]["time"] = ((DateTime)save["Personas"]["personas"][0]["data"]["sequence"]["time"]).AddMinutes(-1));
            var completed = game.Run($"--frames 1000 --click \"900:{name} (Careerist)\"");
            Assert.Contains("[Report] level 5, experience 10,", completed);
            game.EditSave(save => careerist = save["Personas"]["personas"][0]["data"]);
            Assert.True((int)careerist["stats"]["Cardio"] > cardio, $"Cardio {cardio} -> {careerist["stats"]["Cardio"]}");
            Assert.Null(careerist["sequence"]);
        }
    }
}
