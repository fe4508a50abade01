/*
 * HUD button that opens the juice bar shop window and registers a handler for new-item count
 * updates on Start.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class JuiceBarShopHudButton : HudWindowOpener
    {
        [SerializeField, JetBrains.Annotations.EditorAssigned]
        protected GameObject newItemsObject;

        [Inject]
        public NewItemsCountUpdated NewItemsCountUpdated { get; set; }

        /// <summary>
        /// A new window type instance is created on each read.
        /// </summary>
        public override WindowType Type => new JuiceBarShopWindowType();

        protected override void Start()
        {
            base.Start();

            NewItemsCountUpdated.AddListener(OnNewItemsUpdated);
        }

        private void OnNewItemsUpdated(int count)
        {
        }
    }
}
