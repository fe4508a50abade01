/*
 * A button-backed overhead icon that, when it wakes, finds its own Button and takes the sprite of
 * the first Image on itself or its children. Callers can replace its click handler as a whole. The
 * nested serializable Holder wraps a prefab of this icon in the generic overhead-icon instance
 * holder and can copy its display settings into a new holder.
 */
using System;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD
{
    public class GenericOverheadIcon : MonoBehaviour
    {
        public Sprite sprite;

        protected Button button;
        public Action onClick
        {
            set
            {
                // Assigning onClick clears every earlier listener, so only the last assigned
                // action runs; button is only set in Awake, so assigning before Awake throws.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(value.Invoke);
            }
        }

        protected void Awake()
        {
            button = GetComponent<Button>();
            // Any sprite set in the inspector is overwritten here by the sprite of the first Image
            // found on this object or its children.
            sprite = GetComponentInChildren<Image>().sprite;
        }

        [Serializable]
        public class Holder : OverheadIconInstanceHolder<GenericOverheadIcon>
        {
            public Holder() { }
            public Holder(GenericOverheadIcon prefab, MonoBehaviour owner = null, bool persistent = false) : base(prefab, owner, persistent) { }

            /// <summary>
            /// Only the listed settings are copied into a holder built with the parameterless
            /// constructor, so the owner and persistent arguments of the other constructor are not
            /// carried over.
            /// </summary>
            public Holder Clone()
            {
                return new Holder
                {
                    prefab = prefab,
                    overrideSortingLayer = overrideSortingLayer,
                    sortingLayer = sortingLayer,
                    overrideScaleDownInDistance = overrideScaleDownInDistance,
                    scaleDownInDistance = scaleDownInDistance,
                    overrideScaleDownInGlobalView = overrideScaleDownInGlobalView,
                    KeepToScreen = KeepToScreen,
                    AdditionalOffset = AdditionalOffset,
                    ArrowPivot = ArrowPivot,
                    DirectionArrow = DirectionArrow,
                    scaleDownInGlobalView = scaleDownInGlobalView
                };
            }
        }
    }
}
