/*
 * HUD button that opens the shop window. It shows the new-items marker while the reported count of
 * new items is above zero.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class ShopHudButton : HudWindowOpener
    {
        [SerializeField, EditorAssigned]
        protected GameObject newItemsObject;

        [Inject]
        public NewItemsCountUpdated NewItemsCountUpdated { get; set; }

        public override WindowType Type => new XShop();

        protected override void Start()
        {
            base.Start();

            NewItemsCountUpdated.AddListener(OnNewItemsUpdated);
        }

        private void OnNewItemsUpdated(int count)
        {
            // For example, a count of 3 shows the marker and 0 hides it.
            newItemsObject.SetActive(count > 0);
        }
    }
}
