/*
 * A Unity component that tags a UI object with a tutorial anchor type chosen in the editor and
 * exposes that object's RectTransform.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.EventSystem;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial.Anchors
{
    public class TutorialAnchor : MonoBehaviour
    {
        [SerializeField, EditorAssigned]
        protected TutorialAnchorType type;

        public TutorialAnchorType Type
        {
            get { return type; }
        }

        public RectTransform Rect
        {
            get
            {
                // This is looked up on each access rather than cached.
                return GetComponent<RectTransform>();
            }
        }
    }
}
