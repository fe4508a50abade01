/*
 * Storage zone sign. Refresh builds a StorageZone template showing the used and total count,
 * whether storage is full, and whether a capacity upgrade is offered and affordable. A click opens
 * storage through the StorageOpener, which is found in the scene once and cached.
 */
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Storables.Views;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView.Zones
{
    using System.Runtime.CompilerServices;

    public class StorageZoneInfoProvider : ZoneInfoProvider
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject] public IStorage Storage { get; set; }
        protected override string ZoneNameKey => "storageHeader";

        public override bool NeedShortSign => true;

        public override bool ShouldMoveCameraManually => false;

        private StorageOpener _storageOpener;

        private StorageOpener StorageOpener
        {
            get
            {
                if (_storageOpener == null) _storageOpener = GameObject.FindObjectOfType<StorageOpener>();
                return _storageOpener;
            }
        }

        public override void Refresh()
        {
            // The upgrade is flagged only when an upgrade cost exists and the profile can spend
            // its price; the false argument is passed through to CanSpend. The text reads, for
            // example, "45/100" for 45 items stored out of a capacity of 100.
            CurrentTemplate = new StorageZone
            {
                IsUpgradeAvailable = Storage.CapacityUpgradeCost != null &&
                                     PlayerProfile.CanSpend(Storage.CapacityUpgradeCost?.ToItemPrice(), false),
                IsFull = Storage.IsFull,
                Text = $"{Storage.CountTotal}/{Storage.Capacity}"
            };
        }

        public override void OnSignClicked()
        {
            StorageOpener.TryClick();
        }
    }
}
