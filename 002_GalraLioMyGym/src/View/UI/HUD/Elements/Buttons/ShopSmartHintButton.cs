/*
 * Hint that points the player to the equipment shop when a selected visitor's quest needs
 * equipment that is not owned. It listens to the static person-selection event and to window
 * openings. Selecting a visitor scans the quest objectives for the first required equipment with a
 * count of zero, remembers it and shows the hint. Deselection, selecting a non-visitor, or any
 * window opening hides the hint. A click opens the shop on the equipment category, filtered to the
 * remembered estate type.
 */
using JetBrains.Annotations;
using System;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class ShopSmartHintButton : SmartHintButton
    {
        [SerializeField, EditorAssigned]
        private Image icon;
        /// <summary>
        /// Set in OnPersonSelected just before TryShow, and read by Init for the icon and by
        /// OnClick for the shop filter.
        /// </summary>
        private EstateType estate;

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }
        [Inject]
        public IResourcesProvider ResourcesProvider { get; set; }
        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        [Inject]
        public WindowOpened WindowOpened { get; set; }

        [UsedImplicitly]
        public override void OnClick()
        {
            WindowWithOptionsRequest.Dispatch(new XShop(), new ShopWindowOptions
            {
                Category = ShopItemType.Equipment,
                ShowEstateType = estate
            });
        }

        protected override void Subscribe()
        {
            StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event += OnPersonSelected;
            // The null-conditional calls here and in Unsubscribe skip the window signal if it has
            // not been injected.
            WindowOpened?.AddListener(OnWindowOpened);
        }

        private void OnWindowOpened(WindowType windowTypes)
        {
            TryHide();
        }

        protected override void Init()
        {
            icon.sprite = ResourcesProvider.GetEquipmentIcon(estate.locNameId);
        }

        protected override void Unsubscribe()
        {
            StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event -= OnPersonSelected;
            WindowOpened?.RemoveListener(OnWindowOpened);
        }

        private void OnPersonSelected(Person person, bool selected, bool focus)
        {
            if (person is PersonVisitor visitor && selected)
            {
                var objectives = visitor.visitorQuest?.Objectives;
                // A visitor with no quest or no objectives hides the hint.
                if (objectives == null)
                {
                    TryHide();
                    return;
                }

                // Null objectives, null exercises and exercises with no equipment are skipped.
                // Only the first equipment with zero owned is used.
                foreach (var objective in objectives)
                {
                    var requiredEstate = objective?.Exercise?.equipment;
                    if (requiredEstate != null)
                    {
                        if (EquipmentManager.GetEquipmentsCount(requiredEstate.id) == 0)
                        {
                            estate = requiredEstate;
                            TryShow();
                            return;
                        }
                    }
                }
            }
            else
            {
                TryHide();
            }
        }
    }
}
