/*
 * Shows the equipment upgrade button in one of its visual states, together with the current
 * upgrade level as stars and the profile level the next upgrade needs.
 */
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.ExerciseSelector
{
    [AddComponentMenu("Kingdom/View/UI/HUD/Exercise Selector/Upgrade Equipment Icon")]
    [DisallowMultipleComponent]
    public class UpgradeEquipmentIcon : UIGenericMonoBehaviour
    {
        public UIGenericViewItem itemButton => genericView.GetComponent<UIGenericViewItem>("Button");

        protected bool activeUpgradeAvailable
        {
            set { genericView.SetActive("UpgradeAvailable", value); }
        }

        protected bool activeUpgradeLocked
        {
            set { genericView.SetActive("UpgradeLocked", value); }
        }

        protected bool activeUpgradeFull
        {
            set { genericView.SetActive("UpgradeFull", value); }
        }

        protected StarsIcon stars => genericView.GetComponent<StarsIcon>("Stars");

        protected string txtLevelRequired
        {
            set { genericView.SetText("LevelRequired", value); }
        }

        private void Awake()
        {
        }

        /// <summary>
        /// State None hides the whole object and returns before any marker, star or text is
        /// touched.
        /// </summary>
        public void SetStates(UpgradeAvailabilityState state, int currentUpgradeLevel, int nextUpgradeProfileLevel)
        {
            if (state == UpgradeAvailabilityState.None)
            {
                gameObject.SetActive(false);
                return;
            }

            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            // EquipmentLocked and FeatureAvailable both show the locked marker. A state matching
            // none of these three checks turns all three markers off.
            activeUpgradeLocked = state == UpgradeAvailabilityState.EquipmentLocked || state == UpgradeAvailabilityState.FeatureAvailable;
            activeUpgradeAvailable = state == UpgradeAvailabilityState.EquipmentAvailable;
            activeUpgradeFull = state == UpgradeAvailabilityState.EquipmentFull;

            // Stars and the level text are written for every state except None, even when no
            // marker is visible.
            stars.level = currentUpgradeLevel;
            txtLevelRequired = nextUpgradeProfileLevel.ToString();
        }
    }
}
