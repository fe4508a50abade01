/*
 * Raises the EventSystem's pixel drag threshold so that a drag must cover a physical distance, 0.5
 * cm by default, whatever the screen density.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View
{
    [AddComponentMenu("Kingdom/View/Physical Drag Threshold")]
    [DisallowMultipleComponent]
    public class PhysicalDragThreshold : MonoBehaviour 
    {
        [SerializeField]
        private float dragThresholdCM = 0.5f;

        private static readonly float inchToCm = 2.54f;

        [SerializeField]
        private EventSystem eventSystem;
        
        void Start() {
            if(eventSystem == null) {
                eventSystem = GetComponent<EventSystem>();
            }
            SetDragThreshold();
        }

        void SetDragThreshold() {
            if(eventSystem != null) {
                // Pixels are cm × dpi / 2.54, so 0.5 cm at 326 dpi gives 64 px. Max keeps a larger
                // existing threshold, and a Screen.dpi of 0 leaves the threshold unchanged.
                eventSystem.pixelDragThreshold = Mathf.Max(
                    eventSystem.pixelDragThreshold,
                    (int)(dragThresholdCM * Screen.dpi / inchToCm));
            }
        }

    }
}
