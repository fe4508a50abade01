/*
 * Bindable storage sign template exposing a full flag, an upgrade-available flag and a text.
 */
using GalraLio.MyGym.Logic;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView
{
    [UnityWeld.Binding.Binding]
    public class StorageZone : ZoneSignTemplate
    {
        [UnityWeld.Binding.Binding]
        public bool IsFull { get; set; }

        [UnityWeld.Binding.Binding]
        public bool IsUpgradeAvailable { get; set; }

        [UnityWeld.Binding.Binding]
        public string Text { get; set; }
    }
}
