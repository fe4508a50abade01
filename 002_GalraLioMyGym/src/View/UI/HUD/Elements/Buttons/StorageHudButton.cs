/*
 * HUD button that opens the storage window and shows storage fill as count/capacity text and a
 * slider. It redraws on each storage update signal and whenever the element becomes visible.
 */
using System;
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class StorageHudButton : HudWindowOpener
    {
        [Inject]
        public StorageUpdatedSignal StorageUpdatedSignal { get; set; }

        [Inject]
        public IStorage Storage { get; set; }

        [SerializeField, EditorAssigned]
        protected Text count;

        [SerializeField, EditorAssigned]
        protected Slider slider;

        public override WindowType Type => new WindowTypes.Storage();

        protected override void Start()
        {
            base.Start();
            StorageUpdatedSignal.AddListener(OnStorageUpdated);
        }

        protected override void OnElementShown(bool value)
        {
            // Only showing the element redraws it; hiding leaves the text and slider unchanged.
            if (value)
            {
                OnStorageUpdated();
            }
        }

        private void OnStorageUpdated()
        {
            // For example, 45 items with a capacity of 100 show "45/100".
            count.text = $"{Storage.CountTotal}/{Storage.Capacity}";
            slider.value = Storage.CapacityRatio;
        }
    }
}
