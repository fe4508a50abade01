using System.Linq;
using Xunit;

namespace MyGym.Tests.Presentation
{
    /// <summary>
    /// The presentation jobs run from the program's start, each on a new player who has accepted the
    /// legal texts: the back button (7), the settings' language switch and privacy documents (10), and the camera's global
    /// view with a zone sign and the selection of equipment (31).
    /// </summary>
    public class PresentationJobTests
    {
        private const string Settings = "Showing GalraLio.MyGym.View.UI.WindowTypes.Settings";

        /// <summary>The log from the first line holding <paramref name="line"/> on (empty if none).</summary>
        private static string After(string log, string line) => log.IndexOf(line) < 0 ? "" : log.Substring(log.IndexOf(line) + line.Length);

        [Fact]
        public void BackButtonClosesTheWindowThenAsksToQuit()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 1150 --click " + GameRun.AcceptLegal + ",900:HUD/settings,1100:ModalConfirmWindow/btnConfirm --keys 950:Escape,1000:Cancel");

            Assert.Contains("on show GalraLio.MyGym.View.UI.WindowTypes.NoWindow", After(log, Settings)); // Escape closed it
            Assert.Contains("event Quit (IsCriticalError=0)", log); // Cancel asked, the player confirmed
            Assert.EndsWith("[Start] the game quit", log.TrimEnd());
        }

        [Fact]
        public void ChoosingAnotherLanguageReloadsTheGym()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 1300 --click " + GameRun.AcceptLegal + ",900:HUD/settings,1000:btnLanguage,1050:languages/language1");

            var switched = After(After(log, Settings), "Localization language restored from PlayerPrefs, language is German");
            Assert.Contains("Loading step 'Launching'", After(switched, "Loading step 'Loading'"));
        }

        [Fact]
        public void SettingsPrivacyDocumentsShowInTheLegalTextPopUp()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 1100 --click " + GameRun.AcceptLegal + ",900:HUD/settings,950:btnPrivacyPolicy,1000:LegalTextPopUp/btnOk,1050:btnTermsOfUse");

            Assert.Contains("[Report] legal text shown: 'Terms of Use', 24 characters", log);
            Assert.DoesNotContain("[Report] legal text shown: 'Privacy Policy'", log);
        }

        [Fact]
        public void ATapSelectsEquipmentAndPinchingOutShowsTheCityWhoseGymSignFliesTheCameraBack()
        {
            using var game = new GameRun();
            // Two fingers come together over 8 frames, then lift: the camera zooms out to the global view.
            var pinch = string.Join(",", Enumerable.Range(0, 8).Select(i => $"{900 + i}:{140 + 50 * i}x960;{940 - 50 * i}x960")) + ",908:";
            var log = game.Run("--frames 1100 --touches " + pinch + " --click " + GameRun.AcceptLegal + ",850:Club/Plant_static,1000:gymSign");

            Assert.Contains("event Equipment Select (Equipment Name=decorPlant)", log);
            Assert.DoesNotContain("nothing to click", log); // the gym's sign was shown in the global view
            // The sign's tap flew the camera to the sign at (5, 0, 5) and zoomed in, out of the global view.
            Assert.Matches(@"camera at \((4\.\d|5\.0), 0\.0, (4\.\d|5\.0)\), zoom 0\.6, rotation 0; global view False, HUD mode Club; selected equipment 0,", log);
        }
    }
}
