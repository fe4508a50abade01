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
            game.EditSave(json =>
            {
                json["PlayerProfile"]["data"]["level"] = level;
                json["PlayerProfile"]["data"]["experience"] = experience;
                if (delayedExperience > 0) // a reward not yet given when the game closed: given at the next start
                    json["Rewarder"]["DelayRewards"]["exp"] = new Newtonsoft.Json.Linq.JObject { ["$type"] = "GalraLio.MyGym.Logic.Rewards.Data.Types.ExpRewardData, 002_GalraLioMyGym", ["Amount"] = delayedExperience };
            });
        }

        [Fact]
        public void SpecialOfferPopsUpAtStartAndItsPurchaseFailsOnTheUnpaidStore()
        {
            using var game = new GameRun();
            game.Run("--frames 800 --click " + GameRun.AcceptLegal);
            RaiseSave(game, 2, 30); // the offer's condition: level 2
            var log = game.Run("--frames 1000 --click 900:GenericOffer(Clone)/btnBuy");

            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.SpecialOffers", log);
            Assert.Contains("IAP: purchase of offer_starter failed: PaymentDeclined.", log);
            Assert.Contains("[Report] level 2, experience 30, coins 200, bucks 10", log);
        }

        [Fact]
        public void SupportReportFromSettingsIsBuiltWithTheSaveAndNotSent()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 1100 --click " + GameRun.AcceptLegal + ",900:HUD/settings,950:btnMailTo,1050:btnSubmit");

            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.UserReportWindowType", log);
            Assert.Contains("[UserReporting] report '' with 1 attachment(s) not sent", log);
        }

        [Fact]
        public void RevokingConsentInSettingsTellsTheServerAndQuits()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 1100 --click " + GameRun.AcceptLegal + ",900:HUD/settings,950:btnRevokeConsent,1000:ModalDialogWindow(Clone)/btnConfirm");

            Assert.Contains("Consent to process personal data: True", log);
            Assert.Contains("[Start] the game quit", log);
            var profile = Directory.GetFiles(Path.Combine(game.Root, "server", "profiles")).Single();
            Assert.Contains("\"ConsentRevoked\":true", File.ReadAllText(profile));
        }

        [Fact]
        public void BankPackPurchaseFailsOnTheUnpaidStore()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 1150 --click " + GameRun.AcceptLegal + ",900:bank,1000:packs/pack0,1100:ModalConfirmWindow/btnConfirm");

            Assert.Contains("IAP: purchase of bucks_small failed: PaymentDeclined.", log);
            Assert.Contains("LogicShop: Purchase failed", log);
            Assert.Contains("[Report] level 1, experience 0, coins 200, bucks 10", log);
        }
    

        [Fact]
        public void RewardedVideosFindNoFillOnTheAdsStandIn()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 800 --click " + GameRun.AcceptLegal);

            Assert.Contains("APPODEAL: Inited", log);
            Assert.Contains("[Report] ads: rewarded video TVBox available False, interstitial available False", log);
        }

        [Fact]
        public void OfferwallFindsNoServiceAndItsHudButtonStaysHidden()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 950 --click " + GameRun.AcceptLegal + ",900:HUD/offerWall");

            Assert.Contains("TapjoyOfferWallExtension] Connect failure", log);
            Assert.Contains("[Start] nothing to click at HUD/offerWall", log);
        }

        [Fact]
        public void AnalyticsGetTheWindowsOpenedAndTheStartupCommandTimings()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 950 --click " + GameRun.AcceptLegal + ",900:HUD/settings");

            Assert.Contains("[DevToDev] event Startup: New User", log);
            Assert.Contains("[DevToDev] event CommandProfiler (Command=LaunchGameCommand, State=execute", log);
            Assert.Contains("[DevToDev] event CommandProfiler (Command=CheckLegalIssuesCommand, State=release", log);
            Assert.Contains("[DevToDev] event Window Open (Window Name=Settings)", log);
        }
    }
}
