using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    /// <summary>
    /// A HUD hint button that appears when its subclass finds something worth pointing at
    /// (TryShow, after Init prepares its look) and disappears again (TryHide). It listens from
    /// Start until it is destroyed; a click runs OnClick and hides the hint.
    /// </summary>
    public abstract class SmartHintButton : strange.extensions.mediation.impl.View
    {
        [SerializeField] protected GameObject content;
        [SerializeField] protected Button button;

        public bool IsShown { get; private set; }

        public abstract void OnClick();

        protected abstract void Subscribe();

        protected abstract void Unsubscribe();

        /// <summary>Prepares the hint's look right before it is shown.</summary>
        protected virtual void Init()
        {
        }

        protected override void Start()
        {
            base.Start();
            if (button == null)
                button = GetComponentInChildren<Button>(true);
            if (button != null)
                button.onClick.AddListener(() =>
                {
                    OnClick();
                    TryHide();
                });
            SetShown(false);
            Subscribe();
        }

        protected override void OnDestroy()
        {
            Unsubscribe();
            base.OnDestroy();
        }

        protected void TryShow()
        {
            if (IsShown)
                return;
            Init();
            SetShown(true);
        }

        protected void TryHide()
        {
            if (IsShown)
                SetShown(false);
        }

        private void SetShown(bool shown)
        {
            IsShown = shown;
            var target = content != null ? content : button != null ? button.gameObject : null;
            if (target != null)
                target.SetActive(shown);
        }
    }
}
