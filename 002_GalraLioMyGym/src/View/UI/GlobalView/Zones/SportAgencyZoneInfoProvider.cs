/*
 * Sport agency zone sign with no timed process. It shows a coin icon for each sell slot marked
 * complete, and a click finds the scene's SportAgencyOpener and triggers it.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Presentation.Openers;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView.Zones
{
    public class SportAgencyZoneInfoProvider : UnblockableZoneInfoProvider
    {
        [Inject] public LogicSportAgency SportAgency { get; set; }

        public override bool NeedShortSign => true;

        protected override string ZoneNameKey => "sportAgencyHeader";

        protected override CanUseFeatureResult FeatureAvailable => SportAgency.CanUseMyFeature;

        protected override ITimedProcess TimedProcess => null;

        public override bool ShouldMoveCameraManually => false;

        protected override IEnumerable<Sprite> GetStatusIcons()
        {
            // Example: three slots with two complete yield two coin icons, one per completed slot.
            foreach (var slot in SportAgency.slotsSell)
            {
                if (slot.complete) yield return Icons.GlobalView.CoinsRewardAvailable;
            }
        }

        public override void OnSignClicked()
        {
            // The opener is searched for in the scene on every click, not cached.
            var agency = GameObject.FindObjectOfType<SportAgencyOpener>();
            agency.TryClick();
        }
    }
}
