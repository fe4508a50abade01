/*
 * Base classes for UI windows, in layers of growing capability. The plain Window only logs when
 * given options. Window<TViewModel> finds its view-model on the same GameObject and hides itself
 * when that view-model raises Close. Window<TViewModel, TOptions> checks the options type, shows
 * the window, then runs a coroutine that parses the options, waits a frame and checks layout and
 * network. UpdateableWindow can re-parse new options on an open window without showing it again.
 */
using System.Collections;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.General
{
    public abstract class Window : UIBaseView
    {
        /// <summary>
        /// Get-only and not virtual, so it stays false for every window.
        /// </summary>
        public bool NeedPreloadOnStart { get; } = false;

        public virtual LeanTweenType? TweenType => null;

        public virtual bool IsPopUp => false;

        public virtual bool SupportsUpdate => false;

        public virtual bool ShowOnGlobalUi => false;

        /// <summary>
        /// Only logs; the base version never calls Show, so the window stays hidden.
        /// </summary>
        public virtual void ShowWithOptions(IWindowOptions options)
        {
            Debug.LogError($"Window {this} can not parse any options, use Window<T> instead");
        }

        protected virtual void CheckLayout()
        {
        }

        /// <summary>
        /// Cancel goes to the background-click handler, so a subclass that overrides
        /// OnBackgroundClick also changes what cancel does.
        /// </summary>
        public virtual void OnCancelPressed()
        {
            OnBackgroundClick();
        }

        public virtual void BeforeClose()
        {
        }

        /// <summary>
        /// Throws unless a subclass reports SupportsUpdate; UpdateableWindow overrides both
        /// members.
        /// </summary>
        public virtual void UpdateWithOptions(IWindowOptions options)
        {
            if (!SupportsUpdate)
                throw new System.NotSupportedException("This window does not support updates.");
        }
    }

    public abstract class Window<TViewModel> : Window where TViewModel : WindowViewModel
    {
        /// <summary>
        /// Set in Awake from a component on this GameObject; it can be null when ViewModelRequired
        /// is false.
        /// </summary>
        protected TViewModel ViewModel;

        protected virtual bool ViewModelRequired => true;

        protected override void Awake()
        {
            base.Awake();
            ViewModel = GetComponent<TViewModel>();
            // A missing view-model is only logged, and only when it is required; Awake carries on
            // with a null ViewModel.
            if (ViewModel == null && ViewModelRequired)
                Debug.LogError($"can not find ViewModel of type {typeof(TViewModel)} for  window {this}");
            if (ViewModel != null)
                ViewModel.Close += OnCloseRequested;
        }

        private void OnCloseRequested()
        {
            // Runs the close callback before Hide, so the callback sees the window still shown.
            OnClosedByUserClick_Callback?.Invoke();
            Hide();
        }

        private void OnDestroy()
        {
            // Removes the handler so the view-model no longer calls back into a destroyed window.
            if (ViewModel != null)
                ViewModel.Close -= OnCloseRequested;
        }

        public override void ShowWithOptions(IWindowOptions options)
        {
            // Ignores the options; only windows that also take TOptions parse them.
            Show();
        }
    }

    public abstract class Window<TViewModel, TOptions> : Window<TViewModel>
        where TViewModel : WindowViewModel
        where TOptions : class, IWindowOptions
    {
        protected abstract TOptions DefaultOptions { get; }


        protected abstract void ParseOptions(TOptions opts);

        /// <summary>
        /// When true, InitWindow waits one extra frame before ParseOptions runs.
        /// </summary>
        protected virtual bool NeedInitDealy => false;

        public override void ShowWithOptions(IWindowOptions options)
        {
            TOptions typedOptions;
            // If the options have the wrong type, the window is not shown at all.
            if (!TryGetTypedOptions(options, out typedOptions))
                return;
            Show();
            // StartCoroutine needs an active GameObject, so the options are not parsed if the
            // window is still inactive after Show.
            if (gameObject.activeInHierarchy)
                StartCoroutine(InitWindow(typedOptions));
        }

        /// <summary>
        /// Null options fall back to DefaultOptions. On a type mismatch it logs, leaves
        /// typedOptions null and returns false.
        /// </summary>
        protected bool TryGetTypedOptions(IWindowOptions options, out TOptions typedOptions)
        {
            if (options == null)
                options = DefaultOptions;
            typedOptions = options as TOptions;
            if (typedOptions == null)
            {
                Debug.LogError(
                    $"Error while opening window {Type}: options must have type {typeof(TOptions)} but have {options.GetType()}");
                return false;
            }

            return true;
        }

        private IEnumerator InitWindow(TOptions options)
        {
            // Without this delay the coroutine runs ParseOptions straight away, inside the
            // ShowWithOptions call.
            if (NeedInitDealy)
                yield return null;
            ParseOptions(options);
            // Waits one frame so that CheckLayout runs on the next frame, after ParseOptions has
            // made its changes.
            yield return null;
            CheckLayout();
            ViewModel?.CheckNetwork();
        }
    }

    public abstract class UpdateableWindow<TViewModel, TOptions> : Window<TViewModel, TOptions>
        where TViewModel : WindowViewModel
        where TOptions : class, IWindowOptions
    {
        protected abstract void ParseUpdatedOptions(TOptions options);

        public override bool SupportsUpdate => true;

        /// <summary>
        /// Re-parses on a window that is already open: no Show, no frame wait and no CheckLayout or
        /// network check.
        /// </summary>
        public override void UpdateWithOptions(IWindowOptions options)
        {
            TOptions typedOptions;
            if (!TryGetTypedOptions(options, out typedOptions))
                return;
            ParseUpdatedOptions(typedOptions);
        }
    }
}
