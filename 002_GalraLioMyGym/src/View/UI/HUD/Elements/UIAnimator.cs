using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    /// <summary>
    /// Shows and hides a HUD element by scaling it in and out over duration seconds instead of
    /// switching it at once; the object is switched off when hidden.
    /// </summary>
    public class UIAnimator : MonoBehaviour
    {
        public float duration = 0.2f;

        private bool shown = true;
        private float progress = 1f;

        public void Show(bool value)
        {
            shown = value;
            if (value && !gameObject.activeSelf)
            {
                progress = 0f;
                gameObject.SetActive(true);
            }
            Apply();
        }

        private void Update()
        {
            var step = duration > 0 ? UnityEngine.Time.unscaledDeltaTime / duration : 1f;
            progress = Mathf.Clamp01(progress + (shown ? step : -step));
            Apply();
        }

        private void Apply()
        {
            transform.localScale = Vector3.one * progress;
            if (!shown && progress <= 0f)
                gameObject.SetActive(false);
        }
    }
}
