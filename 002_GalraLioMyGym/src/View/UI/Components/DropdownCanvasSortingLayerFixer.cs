/*
 * Moves the popup canvases that a UI Dropdown creates when it opens onto a chosen sorting layer.
 * On each frame with a left mouse press over UI, it checks whether the selected object has this
 * object's name. If so, a coroutine waits 0.2 seconds, then finds the objects named "Dropdown
 * List" and "Blocker". On their Canvas components it enables override sorting and applies
 * SortLayerName.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Components
{
    [RequireComponent(typeof(Dropdown))]
    public class DropdownCanvasSortingLayerFixer : MonoBehaviour
    {
        public string SortLayerName;

        private EventSystem _eventSystem;
        
        public EventSystem eventSystem
        {
            // Falls back to EventSystem.current and caches it when no event system was assigned.
            private get
            {
                if (_eventSystem == null) _eventSystem = EventSystem.current;
                return _eventSystem;
            }

            set
            {
                _eventSystem = value;
            }
        }

        public void Update()
        {
            if (!Input.GetMouseButtonDown(0)) return;

            if (eventSystem.IsPointerOverGameObject() &&
                eventSystem.currentSelectedGameObject != null &&
                eventSystem.currentSelectedGameObject.name == name)
            {
                StartCoroutine(FindCanvas());
            }
        }

        private IEnumerator FindCanvas()
        {
            // The delay gives the Dropdown time to build its list and blocker before they are
            // searched for by name.
            yield return new WaitForSeconds(.2f);

            var dropDownList = GameObject.Find("Dropdown List");
            var dropDownBlocker = GameObject.Find("Blocker");

            if (dropDownList != null)
            {
                UpdateLayerSettings(dropDownList.GetComponent<Canvas>());
                UpdateLayerSettings(dropDownBlocker.GetComponent<Canvas>());
            }
        }

        private void UpdateLayerSettings(Canvas canvas)
        {
            if (!canvas) return;

            canvas.overrideSorting = true;
            canvas.sortingLayerName = SortLayerName;
        }
    }
}
