/*
 * Eases a displayed integer toward the value it was last set to, over duration seconds of unscaled
 * time, and rounds each shown number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Counters
{
    /// <summary>
    /// A number text that counts up or down to a new value over duration seconds instead of
    /// jumping to it.
    /// </summary>
    public class AnimatedCounter : MonoBehaviour
    {
        public Text text;
        public float duration = 0.5f;

        private float shown;
        private float from;
        private int target;
        private float elapsed;

        public int value
        {
            get { return target; }
            set
            {
                // Starting from the number currently on screen means a new value set mid-count
                // continues from there instead of jumping.
                from = shown;
                target = value;
                elapsed = 0f;
                // With a duration of zero or less the text changes at once.
                if (duration <= 0f)
                    Show(target);
            }
        }

        private void Update()
        {
            // Lerp clamps its factor at 1, so once elapsed reaches duration the shown number
            // equals the target and updates stop. For example, going from 100 to 200 over 0.5 s
            // shows 150 after 0.25 s.
            if (Mathf.Approximately(shown, target))
                return;
            // Unscaled time keeps the count moving while the time scale is zero.
            elapsed += UnityEngine.Time.unscaledDeltaTime;
            Show(duration > 0f ? Mathf.Lerp(from, target, elapsed / duration) : target);
        }

        private void Show(float number)
        {
            shown = number;
            // The Text component is found lazily on the first show if none is assigned.
            if (text == null)
                text = GetComponentInChildren<Text>();
            if (text != null)
                text.text = Mathf.RoundToInt(number).ToString();
        }
    }
}
