/*
 * Storage meter that shows count/capacity text and a slider. Start subscribes to storage updates
 * and to the one-shot game start signal, then draws at once. Every draw is skipped until the game
 * has started, so the game-start callback supplies the first real values.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public class StorageIndicator : strange.extensions.mediation.impl.View
    {
        [SerializeField, EditorAssigned] protected Text count;
        [SerializeField, EditorAssigned] protected Slider slider;

        [Inject] public StorageUpdatedSignal StorageUpdatedSignal  { get; set; }
        [Inject] public IStorage Storage                           { get; set; }
        [Inject] public GameStarted GameStarted                    { get; set; }
        [Inject] public Game Game                                  { get; set; }

        protected override void Start()
        {
            base.Start();
            StorageUpdatedSignal.AddListener(OnStorageUpdated);
            // AddOnce drops the listener after its first dispatch.
            GameStarted.AddOnce(OnGameStarted);
            OnStorageUpdated();
        }

        private void OnGameStarted(bool isInitialSave)
        {
            // The isInitialSave flag is ignored; any start redraws.
            OnStorageUpdated();
        }

        private void OnStorageUpdated()
        {
            // Before the start, the prefab's text and slider stay as they are.
            if (!Game.HasStarted) return;
            count.text = $"{Storage.CountTotal}/{Storage.Capacity}";
            slider.value = Storage.CapacityRatio;
        }
    }
}
