/*
 * Drives the view of a room that is unlocked part by part: expand level 0 is the room-selection
 * stage, and level N corresponds to partRoots[N - 1]. The current part root decides where the
 * camera goes on unlock and where the expand overhead icons attach. SetNewSize moves the icons to
 * their new anchor before it calls the base, then refreshes the LinearExpandToggle children
 * gathered in Awake and the active-room toggles. SetActiveState refreshes the same toggles and
 * turns icon position tracking on or off.
 */
using System.Collections.Generic;
using GalraLio.MyGym.CustomAssets;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.LinearExpandRoom
{
    [AddComponentMenu("Kingdom/View/Rooms/Linear Expand Room/Linear Expand Room View")]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RoomConductor))]
    public class LinearExpandRoomView : RoomView
    {
        /// <summary>
        /// Optional child of the current part root that the camera moves to when that part is
        /// unlocked.
        /// </summary>
        private static readonly string unlockLookObjectName = "unlock_look";
        private static readonly string homeLookObjectName = "home_look";
        
        [Header("Room parts settings")]
        [SerializeField] protected Transform[] partRoots;
        [SerializeField] protected MaterialsReplacementPolicy expandTogglesMaterialsReplacementPolicy;
        [SerializeField] protected string expandToggleInactivePolicyName;
        
        
        private LinearExpandToggle[] linearExpandToggles;


        public override Vector3 HomeFocusPosition
        {
            get
            {
                Transform homeLook = transform.Find(homeLookObjectName);

                if (homeLook != null)
                {
                    return homeLook.transform.position;
                }
                else
                {
                    return transform.position;
                }
            }
        }

        protected void Awake()
        {
            base.Awake();
            
            linearExpandToggles = GetComponentsInChildren<LinearExpandToggle>(true);
        }

        public override void SetActiveState(bool state)
        {
            base.SetActiveState(state);

            UpdateExpandToggles();
            UpdateActiveRoomToggles(IsActivated);

            if (expandOverheadIcon != null && expandOverheadIcon.icon != null)
            {
                // Icons keep tracking their world position only while the room is activated or
                // still at level 0, the selection stage; otherwise tracking is switched off.
                expandOverheadIcon.icon.worldPositionProvider.enabled = IsActivated || expandLevel == 0;
            }

            if (expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null)
            {
                expandPendingOverheadIcon.icon.worldPositionProvider.enabled = IsActivated || expandLevel == 0;
            }
        }

        public override void SetNewSize(int expandLevel, RoomCoordinates newSize, List<Data.Room.RoomBlock> unlockedBlocks, bool animate)
        {
            // Runs before base.SetNewSize and takes the incoming level as an argument, so the
            // icons are anchored to the part for the new level.
            UpdateExpandOverheadIconsPosition(expandLevel);
            base.SetNewSize(expandLevel, newSize, unlockedBlocks, animate);
            UpdateExpandToggles();
            UpdateActiveRoomToggles(IsActivated);
        }

        public override void TransitionToUnlockedRoom()
        {
            // Level 0 uses the room itself and level N uses partRoots[N - 1]; with three part
            // roots, level 2 gives partRoots[1] and level 4 gives null, so the base transition
            // runs.
            Transform currentSizeRoot = expandLevel > 0 ?
                expandLevel - 1 < partRoots.Length ? partRoots[expandLevel - 1] : null
                : transform;

            if (currentSizeRoot != null)
            {
                Transform unlockLook = currentSizeRoot.Find(unlockLookObjectName);

                if (unlockLook != null)
                {
                    TransitionCameraTo(unlockLook.position);
                    // Returning here skips the base transition, which runs only when there is no
                    // part root or no unlock_look child.
                    return;
                }
            }

            base.TransitionToUnlockedRoom();
        }

        public override void StartExpand()
        {
            // ExpandAvailable is not among the handled states here, so pressing expand in that
            // state does nothing for this room type.
            switch (expandAvailabilityState)
            {
                case ExpandAvailabilityState.Available:
                case ExpandAvailabilityState.SpecialOffer:
                case ExpandAvailabilityState.Recommended:

                    if (expandLevel == 0) // We are in the room selection stage.
                    {
                        StartTransitionToRoom();
                    }
                    else // Request unlock of the next part.
                    {
                        // Past level 0, each press asks to unlock the next part instead of moving
                        // the camera.
                        RequestUnlock();
                    }
                    break;
            }
        }

        private void UpdateExpandOverheadIconsPosition(int expandLevel)
        {
            // Nothing is moved or hidden unless at least one of the two icons already has an
            // instance.
            if(expandOverheadIcon != null && expandOverheadIcon.instance != null ||
                expandPendingOverheadIcon != null && expandPendingOverheadIcon.instance != null)
            {

                // From here on, expandLevel is the parameter, which hides the field of the same
                // name.
                Transform currentSizeRoot = expandLevel > 0 ?
                    expandLevel - 1 < partRoots.Length ? partRoots[expandLevel - 1] : null
                    : transform;                
                
                if(currentSizeRoot != null)
                {
                    Transform iconAttachment = currentSizeRoot.Find(iconAttachmentObjectName);

                    if (iconAttachment != null)
                    {
                        if(expandOverheadIcon != null)
                        {
                            // A new provider that follows the attachment transform replaces the
                            // old one, so the icon moves with the part for the new level.
                            expandOverheadIcon.icon.worldPositionProvider = new DynamicWorldPositionProvider(iconAttachment);
                            expandOverheadIcon.icon.worldPositionProvider.enabled = IsActivated || expandLevel == 0;
                        }

                        if(expandPendingOverheadIcon != null)
                        {
                            expandPendingOverheadIcon.icon.worldPositionProvider = new DynamicWorldPositionProvider(iconAttachment);
                            expandPendingOverheadIcon.icon.worldPositionProvider.enabled = IsActivated || expandLevel == 0;
                        }
                        // Leaves before the hiding code below, which is reached only when no part
                        // root or no attachment child is found.
                        return;
                    }
                }

                // If we got here, then we have not found a proper icon attachment,
                // so we should hide the icons.

                if(expandOverheadIcon != null && expandOverheadIcon.icon != null &&
                    expandOverheadIcon.icon.worldPositionProvider != null)
                {
                    expandOverheadIcon.icon.worldPositionProvider.enabled = false;
                }

                if(expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null && 
                    expandPendingOverheadIcon.icon.worldPositionProvider != null)
                {
                    expandPendingOverheadIcon.icon.worldPositionProvider.enabled = false;
                }                
            }
        }

        private void UpdateExpandToggles()
        {
            if (linearExpandToggles != null)
            {
                foreach (var toggle in linearExpandToggles)
                {
                    // Each toggle gets the raw level and picks its own mode for it.
                    toggle.SetToggleState(expandLevel, IsActivated, 
                        expandToggleInactivePolicyName, expandTogglesMaterialsReplacementPolicy);
                }
            }            
        }
    }
}
