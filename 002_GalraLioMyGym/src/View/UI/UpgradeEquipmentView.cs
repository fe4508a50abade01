/*
 * Fills the upgrade window from the values passed to Show and keeps the id from the last call. The
 * upgrade button hands that id to upgradeButtonHandler. The button is clickable only while the
 * state is EquipmentAvailable and a next upgrade exists, and the full and locked markers follow
 * the state.
 */
using System;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Upgrade window of one piece of equipment: its name, icon and level, the current and next
    /// upgrade, and the upgrade button, which tells upgradeButtonHandler the equipment's id. The
    /// button works only while the state is EquipmentAvailable.
    /// </summary>
    public class UpgradeEquipmentView : UIBaseView
    {
        public event Action<int> upgradeButtonHandler;

        private int equipmentId;

        public override WindowType Type => new UpgradeEquipment();

        protected override void Awake()
        {
            base.Awake();
            // The lambda reads equipmentId at click time, so it reports the id from the latest
            // Show call.
            genericView.SetButtonCallback("btnUpgrade", () => upgradeButtonHandler?.Invoke(equipmentId));
        }

        public void Show(int id, string description, Sprite icon, string equipmentName, UpgradeAvailabilityState state,
            int upgradeLevel, int platinum, EquipmentUpgradeInfo currentUpgrade, EquipmentUpgradeInfo nextUpgrade)
        {
            equipmentId = id;
            genericView.SetSprite("icon", icon);
            genericView.SetText("name", equipmentName);
            // A null description hides its field, and the text is set only when the field is
            // shown.
            genericView.SetActive("description", description != null);
            if (description != null)
                genericView.SetText("description", description);
            genericView.SetText("level", upgradeLevel.ToString());
            genericView.SetText("platinum", platinum.ToString());

            // Without a next upgrade its cost block is hidden and the button is disabled.
            var hasNext = nextUpgrade != null;
            genericView.SetActive("next", hasNext);
            if (hasNext)
            {
                genericView.SetText("nextCost", nextUpgrade.costAmount.ToString());
                genericView.SetText("nextUnlockLevel", nextUpgrade.unlockLevel.ToString());
            }
            genericView.SetActive("full", state == UpgradeAvailabilityState.EquipmentFull);
            genericView.SetActive("locked", state == UpgradeAvailabilityState.EquipmentLocked);

            var button = genericView.GetComponent<Button>("btnUpgrade");
            if (button != null)
                button.interactable = state == UpgradeAvailabilityState.EquipmentAvailable && hasNext;
            Show();
        }
    }
}
