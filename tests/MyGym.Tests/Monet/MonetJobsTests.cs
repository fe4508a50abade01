/*
 * Runs the whole game through GameRun with a frame count, scripted clicks and key presses, then
 * checks the log text it returns for the purchase, support, legal, ads, offerwall and analytics
 * flows. Each click or key is written as a frame number and a target, comma separated. One GameRun
 * keeps its client and server folders across its runs, so most tests run once to accept the legal
 * terms and create a save, then edit the save or player prefs and run again to see the effect.
 * Stores, ads and reporting do not succeed here, so the checks look for failures and unchanged
 * balances.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace MyGym.Tests.Monet
{
    /// <summary>
    /// The monetisation, support, legal and analytics jobs run from the program's start, each fired
    /// as the player fires it, against the plain stand-ins (unpaid store, no ad fill, no reporting service).
    /// </summary>
    public class MonetJobsTests
    {
        /// <summary>The returning player's local save, raised to a level (the save the game wrote, packed again).</summary>
        private static void RaiseSave(GameRun game, int level, int experience, int delayedExperience = 0)
        {
            // EditSave hands over the save as a JSON tree; level and experience are written under
            // PlayerProfile.data.
            game.EditSave(json =>
            {
                json["PlayerProfile"]["data"]["level"] = level;
                json["PlayerProfile"]["data"]["experience"] = experience;
                // The reward is written as a type-tagged object: "$type" gives the concrete reward
                // class and assembly, as Json.NET type-name handling needs in order to read it
                // back as that class.
                if (delayedExperience > 0) // a reward not yet given when the game closed: given at the next start
                    json["Rewarder"]["DelayRewards"]["exp"] = new Newtonsoft.Json.Linq.JObject { ["$type"] = "GalraLio.MyGym.Logic.Rewards.Data.Types.ExpRewardData, 002_GalraLioMyGym", ["Amount"] = delayedExperience };
            });
        }

        [Fact]
        public void SpecialOfferPopsUpAtStartAndItsPurchaseFailsOnTheUnpaidStore()
        {
            using var game = new GameRun();
            // This first run accepts the legal terms, so the save exists for RaiseSave and later
            // runs start past the legal dialog.
            game.Run("--frames 800 --click " + GameRun.AcceptLegal);
            RaiseSave(game, 2, 30); // the offer's condition: level 2
            // At frame 900 the buy button of the offer window that opened at start is clicked.
            var log = game.Run("--frames 1000 --click 900:GenericOffer(Clone)/btnBuy");

            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.SpecialOffers", log);
            Assert.Contains("IAP: purchase of offer_starter failed: PaymentDeclined.", log);
            // Coins 200 and bucks 10 are the balances of a new player, as in the bank test, so the
            // failed purchase gave nothing.
            Assert.Contains("[Report] level 2, experience 30, coins 200, bucks 10", log);
        }

        [Fact]
        public void SoftCurrencyOfferIsBoughtWithTheMissingCoinsPaidInBucks()
        {
            using var game = new GameRun();
            game.Run("--frames 800 --click " + GameRun.AcceptLegal);
            game.EditSave(json =>
            {
                json["PlayerProfile"]["data"]["level"] = 10; // the soft offer's condition: level 10 (150 coins for 7 bucks)
                json["TutorialSave"]["finishedTutorials"] = new Newtonsoft.Json.Linq.JArray(GameRun.Tutorials);
                json["SpecialOffers"]["offers"][0]["state"] = "Outdated"; // the starter offer is over
                // 100 coins is less than the 150 the offer costs, so buying opens the window that
                // pays the missing coins in bucks.
                json["Wallet"]["accounts"].First(a => (string)a["currency"] == "Coins")["amount"] = 100;
            });
            var log = game.Run("--frames 1200 --click 800:GenericOffer(Clone)/btnBuy,900:BuyMissingResourcesWindow(Clone)/btnBuy --keys 1050:Escape");

            Assert.Contains("event Show Promo (Level=10, Offer Type=Generic, Offer id=gymweek", log);
            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.BuyMissingResources", log);
            // Traced: 150 − 100 = 50 missing coins cost 1 buck, so bucks are 10 − 1 + 7 = 16 and
            // coins are 100 + 50 − 150 = 0.
            Assert.Contains("[Report] level 10, experience 0, coins 0, bucks 16", log); // 50 coins for 1 buck, 150 coins spent, 7 bucks given
        }

        [Fact]
        public void SupportReportFromSettingsIsBuiltWithTheSaveAndNotSent()
        {
            using var game = new GameRun();
            // Settings, then the mail-to button that opens the report window, then submit.
            var log = game.Run("--frames 1100 --click " + GameRun.AcceptLegal + ",900:HUD/settings,950:btnMailTo,1050:btnSubmit");

            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.UserReportWindowType", log);
            Assert.Contains("[UserReporting] report '' with 1 attachment(s) not sent", log);
        }

        [Fact]
        public void BothSavesUnreadableTheErrorDialogsSupportButtonOpensTheReportAndTheGymIsNotLaunched()
        {
            using var game = new GameRun();
            game.Run("--frames 800 --click " + GameRun.AcceptLegal);
            // The first run created exactly one profile on the server side; Single fails if there
            // is none or more than one.
            var file = Directory.GetFiles(Path.Combine(game.Root, "server", "profiles")).Single();
            var profile = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(file));
            // The cloud save becomes base64 text that is not a save, and the local save file is
            // overwritten with garbage, so neither copy can be read.
            profile["Save"] = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("not a save"));
            File.WriteAllText(file, profile.ToJsonString());
            File.WriteAllText(Path.Combine(game.Client, "persistent", "savegame.dat"), "garbage");
            // A server that reads the unreadable cloud save from its files.
            var port = Loopback.FreePort();
            // The server listens on a free loopback port and serves the profile folder edited
            // above.
            using var server = new GameServer.StandInServer(port, Path.Combine(game.Root, "server"));
            server.Start();

            // At frame 700 the error dialog's confirm button opens the report window, and at 800
            // the report is submitted.
            var log = game.Run($"--frames 900 --server http://127.0.0.1:{port} --click 700:ModalConfirmWindow/btnConfirm,800:btnSubmit");

            Assert.Contains("Loading step 'Error'", log);
            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.UserReportWindowType", log);
            Assert.Contains("[UserReporting] report '' with 1 attachment(s) not sent", log);
            // The loading steps stop at 'Error', so 'Launching' never appears.
            Assert.DoesNotContain("Loading step 'Launching'", log);
        }

        [Fact]
        public void RevokingConsentInSettingsTellsTheServerAndQuits()
        {
            using var game = new GameRun();
            // Settings, the revoke button, then the confirm button of the dialog that revoking
            // opens.
            var log = game.Run("--frames 1100 --click " + GameRun.AcceptLegal + ",900:HUD/settings,950:btnRevokeConsent,1000:ModalDialogWindow(Clone)/btnConfirm");

            Assert.Contains("Consent to process personal data: True", log);
            Assert.Contains("[Start] the game quit", log);
            var profile = Directory.GetFiles(Path.Combine(game.Root, "server", "profiles")).Single();
            // The revocation is recorded in the single server profile.
            Assert.Contains("\"ConsentRevoked\":true", File.ReadAllText(profile));
        }

        [Fact]
        public void AnUnder16CannotAcceptTheConsentAndHasNoConsentToRevoke()
        {
            using var game = new GameRun();
            // Under 16: the accept tap is refused, the refusal is taken.
            game.Run("--frames 850 --click 650:btnAccept,700:toggleUnder16,750:btnAccept,800:btnRefuse");
            // The local save is unpacked with the game's SavePacker and its Legal section is kept
            // to check after the next run.
            var legal = new GalraLio.MyGym.Logic.Core.Saves.Packers.SavePacker().Unpack(File.ReadAllBytes(Path.Combine(game.Client, "persistent", "savegame.dat")))["Legal"];
            var log = game.Run("--frames 900 --click 700:HUD/settings,750:btnRevokeConsent,850:ModalDialogWindow(Clone)/btnConfirm");

            // Both flags are joined into one string so that a single assertion checks them
            // together.
            Assert.Equal("True False", $"{legal["IsUnder16"]} {legal["PersonalDataProcessingConsentGiven"]}");
            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.Settings", log);
            // With no consent given, the revoke button opens no confirmation dialog.
            Assert.DoesNotContain("Showing GalraLio.MyGym.View.UI.WindowTypes.ModalDialog", log);
        }

        [Fact]
        public void BankPackPurchaseFailsOnTheUnpaidStore()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 1150 --click " + GameRun.AcceptLegal + ",900:bank,1000:packs/pack0,1100:ModalConfirmWindow/btnConfirm");

            Assert.Contains("IAP: purchase of bucks_small failed: PaymentDeclined.", log);
            Assert.Contains("LogicShop: Purchase failed", log);
            // These are a new player's balances, so the failed pack purchase credited nothing.
            Assert.Contains("[Report] level 1, experience 0, coins 200, bucks 10", log);
        }
    

        [Fact]
        public void RewardedVideosFindNoFillOnTheAdsStandIn()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 800 --click " + GameRun.AcceptLegal);

            Assert.Contains("APPODEAL: Inited", log);
            // Both rewarded video and interstitial report no availability right after the ads SDK
            // initialises.
            Assert.Contains("[Report] ads: rewarded video TVBox available False, interstitial available False", log);
        }

        [Fact]
        public void OfferwallFindsNoServiceAndItsHudButtonStaysHidden()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 950 --click " + GameRun.AcceptLegal + ",900:HUD/offerWall");

            Assert.Contains("TapjoyOfferWallExtension] Connect failure", log);
            // The offerwall button stays hidden after the connect failure, so the scripted click
            // finds no target.
            Assert.Contains("[Start] nothing to click at HUD/offerWall", log);
        }

        /// <summary>A first run, then an offerwall reward in coins stored as one that came while collection was blocked.</summary>
        private static GameRun NewPlayerWithOfferwallReward(int coins)
        {
            // The returned GameRun is not disposed here; callers own it and wrap it in using.
            var game = new GameRun();
            game.Run("--frames 800 --click " + GameRun.AcceptLegal);
            var prefsFile = Path.Combine(game.Client, "persistent", "PlayerPrefs.json");
            var prefs = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(prefsFile));
            // The reward is stored as a JSON string under the prefs key "OfferWallReward", holding
            // the coin amount.
            prefs["strings"]["OfferWallReward"] = "{\"Coins\": " + coins + "}";
            File.WriteAllText(prefsFile, prefs.ToString());
            return game;
        }

        [Fact]
        public void StoredOfferwallRewardIsCreditedInItsRewardWindow()
        {
            using var game = NewPlayerWithOfferwallReward(45);
            // Escape at frame 2000 closes the reward window before the run ends.
            var log = game.Run("--frames 2200 --keys 2000:Escape"); // the rewarder hands it out after 30 s of game time

            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.OfferWallReward", log);
            // 200 starting coins + 45 = 245.
            Assert.Contains("[Report] level 1, experience 0, coins 245, bucks 10", log);
        }

        /// <summary>A reward left in its window when the game ends is kept in the save with its amount and paid once
        /// at the next start.</summary>
        [Fact]
        public void OfferwallRewardLeftInItsWindowIsPaidAtTheNextStart()
        {
            using var game = NewPlayerWithOfferwallReward(37);
            // The run ends at frame 1000 with the reward window still open, so the reward is not
            // taken.
            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.OfferWallReward", game.Run("--frames 1000"));

            // 200 + 37 = 237 after the next start, and a third start still reports 237, so the
            // reward was paid once.
            Assert.Contains("[Report] level 1, experience 0, coins 237, bucks 10", game.Run("--frames 300"));
            Assert.Contains("[Report] level 1, experience 0, coins 237, bucks 10", game.Run("--frames 300"));
        }

        [Fact]
        public void AnalyticsGetTheWindowsOpenedAndTheStartupCommandTimings()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 950 --click " + GameRun.AcceptLegal + ",900:HUD/settings");

            // The analytics log shows the new-user start, command timings for execute and release,
            // and the name of each window opened.
            Assert.Contains("[DevToDev] event Startup: New User", log);
            Assert.Contains("[DevToDev] event CommandProfiler (Command=LaunchGameCommand, State=execute", log);
            Assert.Contains("[DevToDev] event CommandProfiler (Command=CheckLegalIssuesCommand, State=release", log);
            Assert.Contains("[DevToDev] event Window Open (Window Name=Settings)", log);
        }
    }
}
