/*
 * Drives the view of a room with one unlock step, where the expand level counts only as locked (0)
 * or unlocked (above 0). The FixedSizeUnlockToggle children are gathered once in Awake. After
 * every activation or size change the base behaviour runs first, then each toggle is set again
 * from the current level and activation, and then the active-room toggles are refreshed.
 */
using GalraLio.MyGym.CustomAssets;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.FixedSizeRoom
{
    [AddComponentMenu("Kingdom/View/Rooms/Fixed Size Room/Fixed Size Room View")]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RoomConductor))]
    public class FixedSizeRoomView : RoomView
    {
        /// <summary>
        /// Name of an optional child whose position is used as the home camera focus.
        /// </summary>
        private static readonly string homeLookObjectName = "home_look";

        [SerializeField] protected MaterialsReplacementPolicy unlockTogglesMaterialsReplacementPolicy;
        [SerializeField] protected string unlockToggleInactivePolicyName;
        
        /// <summary>
        /// Filled in Awake with toggles from all descendants, inactive ones included; it stays null
        /// before Awake, which UpdateUnlockToggles checks for.
        /// </summary>
        private FixedSizeUnlockToggle[] fixedSizeUnlockToggles;

        public override Vector3 HomeFocusPosition
        {
            get
            {
                // The child is looked up on every read, and the room's own position is used when
                // it is absent.
                Transform homeLook = transform.Find(homeLookObjectName);

                if(homeLook != null)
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
            
            fixedSizeUnlockToggles = GetComponentsInChildren<FixedSizeUnlockToggle>(true);
        }

        public override void SetActiveState(bool state)
        {            
            base.SetActiveState(state);

            UpdateUnlockToggles();
            UpdateActiveRoomToggles(IsActivated);
        }

        public override void SetNewSize(int expandLevel, GalraLio.MyGym.Rooms.RoomCoordinates newSize, 
            System.Collections.Generic.List<Data.Room.RoomBlock> unlockedBlocks, bool animate)
        {
            base.SetNewSize(expandLevel, newSize, unlockedBlocks, animate);
            UpdateUnlockToggles();
            UpdateActiveRoomToggles(IsActivated);
        }

        public override void StartExpand()
        {
            // Only these four states react, and only at level 0, where a press starts the camera
            // transition into the room; at higher levels or in other states nothing happens.
            switch (expandAvailabilityState)
            {
                case ExpandAvailabilityState.Available:
                case ExpandAvailabilityState.ExpandAvailable:
                case ExpandAvailabilityState.SpecialOffer:
                case ExpandAvailabilityState.Recommended:
                    
                    if(expandLevel == 0) // Transition to room
                    {
                        StartTransitionToRoom();
                    }
                    break;
            }
        }

        private void UpdateUnlockToggles()
        {
            if (fixedSizeUnlockToggles != null)
            {
                foreach (var toggle in fixedSizeUnlockToggles)
                {
                    // Level 0 maps to the locked mode and any level above 0 to the unlocked mode;
                    // every toggle gets the same inactive policy name and replacement policy.
                    toggle.SetToggleState(expandLevel > 0, IsActivated, 
                        unlockToggleInactivePolicyName, unlockTogglesMaterialsReplacementPolicy);
                }
            }
        }
    }
}
