/*
 * Picks one of two serialized modes for an unlock toggle, depending on whether its room is
 * unlocked, and hands it to the base SetMode with the activation flag and material policies.
 */
using GalraLio.MyGym.CustomAssets;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.FixedSizeRoom
{
    [AddComponentMenu("Kingdom/View/Rooms/Fixed Size Room/Fixed Size Unlock Toggle")]
    [DisallowMultipleComponent]
    public class FixedSizeUnlockToggle : UnlockToggleBase
    {
        [SerializeField] protected Mode lockedMode;
        [SerializeField] protected Mode unlockedMode;

        public void SetToggleState(bool unlocked, bool active, 
            string inactiveMaterialReplacementPolicyName, 
            MaterialsReplacementPolicy materialsReplacementPolicy = null)
        {
            Mode mode = unlocked ? unlockedMode : lockedMode;
            SetMode(mode, active, inactiveMaterialReplacementPolicyName, materialsReplacementPolicy);
        }
    }
}
