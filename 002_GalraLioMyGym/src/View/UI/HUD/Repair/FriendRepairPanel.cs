/*
 * Shows a repair panel when equipment in the BrokenHelpRequested state is selected outside main
 * mode. Each equipment actor gets a random percentage, and that value is remembered. On selection
 * the view model is filled and the panel shown. On deselection the panel is hidden and the view
 * model's current percentage is written back for the same equipment.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.HUD.Elements;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Repair
{
    public class FriendRepairPanel : HudPanel<FriendRepairPanelViewModel>
    {
        /// <summary>
        /// Keyed by actor instance, so each equipment keeps its first roll, or the value written
        /// back on deselection, for the lifetime of this panel.
        /// </summary>
        IDictionary<IEquipmentActor, int> percents = new Dictionary<IEquipmentActor, int>();
        System.Random random = new System.Random();

        [Inject] public EquipmentSelected EquipmentSelected { get; set; }
        [Inject] public EquipmentDeselected EquipmentDeselected { get; set; }
        [Inject] public Game Game { get; set; }

        protected override void Start()
        {
            base.Start();
            EquipmentDeselected.AddListener(OnEquipDeselcted);
            EquipmentSelected.AddListener(OnEquipSelected);
        }
        
        private void OnEquipSelected(IEquipmentActor equipmentActor)
        {
            if (equipmentActor.equipmentInfo.state == EquipmentState.BrokenHelpRequested && !Game.IsInMainMode)
            {
                if (!percents.ContainsKey(equipmentActor))
                {
                    // Next(25, 45) returns 25 to 44, since the upper bound is exclusive.
                    percents[equipmentActor] = random.Next(25, 45);
                }

                ViewModel.Percents = percents[equipmentActor];
                ViewModel.EquipId = equipmentActor.id;
                Show();
            }
        }

        private void OnEquipDeselcted(IEquipmentActor equipmentActor)
        {
            Hide();
            // Hide runs before this check, so the panel closes even for a null actor or view
            // model.
            if (equipmentActor == null || ViewModel == null) return;

            // The value is only written back when the deselected equipment is the one currently
            // displayed.
            if (ViewModel.EquipId == equipmentActor.id)
            {
                percents[equipmentActor] = ViewModel.Percents;
            }
        }
    }
}
