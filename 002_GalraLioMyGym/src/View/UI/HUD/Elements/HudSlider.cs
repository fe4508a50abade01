/*
 * Abstract bar with a level label and a "current/ceil" text. Subclasses supply the total and
 * explain how to turn a total into a level, progress, level width and a maximum check. Redraw
 * tweens between the previous and new totals, and UpdateSlider renders each intermediate value.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    public abstract class HudSlider : HudElement
    {
        [EditorAssigned, SerializeField]
        protected Text level;

        [EditorAssigned, SerializeField]
        protected Slider slider;

        [EditorAssigned, SerializeField]
        protected Text representation;

        protected abstract int Total { get; }

        protected abstract int Normalized(float value);
        protected abstract int Ceil(float value);
        protected abstract int Level(float value);
        protected abstract bool IsMaximum(float value);

        /// <summary>
        /// Starts at -1 so the first Redraw sets the bar directly instead of animating.
        /// </summary>
        private float oldValue = -1;

        protected void Redraw()
        {
            var total = Total;

            // A previous total of 0 also jumps directly, because tweens start only from totals
            // above zero.
            if (oldValue > 0 && oldValue != total)
                LeanTween.value(gameObject, UpdateSlider, oldValue, total, 1f);
            else
                UpdateSlider(total);

            oldValue = total;
        }

        private void UpdateSlider(float value)
        {
            if (IsMaximum(value))
            {
                representation.text = "MAX";
                slider.value = 1f;
            }
            else
            {
                var normalized = Normalized(value);
                var ceil = Ceil(value);

                representation.text = $"{normalized}/{ceil}";

                // Adding the fractional part of the tweened value moves the bar smoothly between
                // whole points. For example, value 150.5 with normalized 50 and ceil 100 gives
                // (0.5 + 50) / 100 = 0.505.
                var v = (value - (int)value + normalized) / ceil;

                slider.value = v;
            }

            level.text = Level(value).ToString();
        }
    }
}
