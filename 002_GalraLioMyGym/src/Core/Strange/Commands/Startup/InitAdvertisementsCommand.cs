/*
 * Configures the advertisements singleton with the player's level, purchase count, ads data and
 * personal-data consent, and reports the same purchase count to analytics. Nothing runs if the
 * singleton is absent or the game is not in main mode.
 */
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using strange.extensions.signal.impl;
using GalraLio;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Logic.Core.Saves;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class InitAdvertisementsCommand : Command
    {
        [Inject]
        public IInjectionBinder Binder { get; set; }
        [Inject]
        public Logic.Core.Game Game { get; set; }
        [Inject]
        public Core.Analytics.IAnalytics Analytics { get; set; }
        [Inject]
        public Core.Legal.IUserLegal UserLegal { get; set; }
        [Inject]
        public Logic.Shop.Facade.InAppPurchasesProcessor PurchasesProcessor { get; set; }
        [Inject]
        public Logic.PlayerProfile.IPlayerProfileManager PlayerProfile { get; set; }

        public override void Execute()
        {
            // This guard covers the case where no Advertisements instance exists in the scene and
            // modes other than main mode.
            if (Core.Advertisements.Advertisements.instance == null ||
               !Game.IsInMainMode)
            {
                return;
            }

            Core.Advertisements.Advertisements.instance.SetupCurLevel(PlayerProfile.level);
            // The in-app count is the number of entries in the persistent purchase history. The
            // same count goes to both advertisements and analytics.
            Core.Advertisements.Advertisements.instance.SetupInAppsCount(PurchasesProcessor.persistentData.PurchaseHistory.Count);
            // The consent flag is passed into Init, so ad setup follows the user's personal-data
            // choice.
            Core.Advertisements.Advertisements.instance.Init(PlayerProfile.adverticementsData, UserLegal.HasGivenConsentToProcessPersonalData);

            Analytics.SetInAppsCount(PurchasesProcessor.persistentData.PurchaseHistory.Count);
        }
    }
}
