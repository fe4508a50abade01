/*
 * Chooses a toggle's mode by room expand level from an ordered list of modes set in the inspector,
 * and applies it through the base SetMode. Levels at or beyond the end of the list reuse its last
 * entry.
 */
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.CustomAssets;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.LinearExpandRoom
{
    [AddComponentMenu("Kingdom/View/Rooms/Linear Expand Room/Linear Expand Toggle")]
    [DisallowMultipleComponent]
    public class LinearExpandToggle : UnlockToggleBase
    {
        [SerializeField]
        [ReorderableList] protected Mode[] expandLevelsModes;

        public void SetToggleState(int expandLevel, bool active, 
            string inactiveMaterialReplacementPolicyName, 
            MaterialsReplacementPolicy materialsReplacementPolicy = null)
        {
            // When no modes are configured, the toggle is left as it is.
            if(expandLevelsModes == null || expandLevelsModes.Length == 0)
            {
                return;
            }

            int expandLevelsModesCount = expandLevelsModes.Length;

            // The index is clamped to the last entry: with three modes, level 1 picks index 1 and
            // level 5 picks index 2.
            Mode mode = expandLevelsModes[expandLevel < expandLevelsModesCount ? 
                expandLevel : expandLevelsModesCount - 1];
            SetMode(mode, active, inactiveMaterialReplacementPolicyName, materialsReplacementPolicy);
        }
    }
}
