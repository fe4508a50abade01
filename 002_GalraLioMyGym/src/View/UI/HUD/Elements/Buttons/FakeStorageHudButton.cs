/*
 * HUD element that shows storage fill as "total/capacity" text and a slider, read from the
 * injected storage. It starts suspended, may always be enabled, and refreshes its display only
 * when the element is shown.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityEngine.UI;


namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class FakeStorageHudButton : HudElement
    {
        [SerializeField, EditorAssigned]
        protected Text count;
        [SerializeField, EditorAssigned]
        protected Slider slider;

        protected override bool CanBeEnabled => true;

        [Inject]
        public IStorage Storage { get; set; }

        protected override void Awake()
        {
            base.Awake();
            IsSuspended = true;
        }

        protected override void OnElementShown(bool value)
        {
            if (value)
            {
                OnStorageUpdated();
            }
        }

        private void OnStorageUpdated()
        {
            // For example, CountTotal 40 and Capacity 100 give "40/100".
            count.text = $"{Storage.CountTotal}/{Storage.Capacity}";
            slider.value = Storage.CapacityRatio;
        }
    }
}
