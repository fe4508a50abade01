/*
 * Drives the loading splash screen: a progress slider and text, a tip line that is replaced by a
 * random localized tip after a delay, and a version label filled from the app version. Show and
 * Hide animate the splashBG tween when it exists and immediacy is not forced. A four-value state
 * means a repeated call while already Shown or Hidden only runs its completion callback. Each Show
 * restarts the tip coroutine, and finishing a hide deactivates the object.
 */
using GalraLio.MyGym.View.Actions;
using System;
using GalraLio.MyGym.Data;
using System.Collections;
using System.Collections.Generic;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;
using GalraLio.MyGym.View.UI.Windows.UserReport;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine.SceneManagement;

namespace GalraLio.MyGym.View.UI
{
    public class SplashScreenView : UIGenericMonoBehaviour
    {
        /// <summary>
        /// Showing and Hiding last while the splashBG tween runs. Show skips only when Shown and
        /// Hide only when Hidden, so a call made during a transition starts that transition again.
        /// </summary>
        private enum State
        {
            Hidden,
            Showing,
            Hiding,
            Shown
        }

        /// <summary>
        /// Invoked by TryToShowUserReport; when it is unset, that call does nothing.
        /// </summary>
        public Action TryToShowSendUserReport;

        [SerializeField]
        [Tooltip("Delay after which initial hint message is replaced with a random hint.")]
        protected float splashScreenTipDelay = 1f;

        [SerializeField]
        private GameObject UserReportButton;

        private State state;

        public string progressText
        {
            set
            {
                // A null value hides the progress text. An empty string shows the localized
                // default loading message instead of the value.
                if (value != null)
                {
                    genericView.SetText("txtProgress", value != string.Empty ? value : Loc.Get("idLoadingBar"));
                }
                // The element stays visible for an empty string and is hidden only for null.
                genericView.SetActive("txtProgress", value != null); 
            }
        }

        public string tipText 
        { set
            {
                if (value != null)
                {
                    genericView.SetText("txtTip", value);
                }
                 // The LocalizationHelper is enabled exactly when value is null: a given tip
                 // disables it, while null re-enables it without writing any text.
                 genericView.GetComponent<LocalizationHelper>("txtTip").enabled = value == null;
                
            }
        }
        
        public bool tipOn
        {
            set
            {
                genericView.SetActive("txtTip", value);
            }
        }
        
        public string versionText
        {
            get
            {
                var txtVersion = genericView.GetComponent<Text>("txtVersion");
                return txtVersion != null ? txtVersion.text : string.Empty;
            }
            set
            {
                if (value != null)
                {
                    genericView.SetText("txtVersion", value);
                }
            }
        }
        public bool progressOn{ set { genericView.SetActive("sliderProgress", value); } }
        public float progressValue{ set { genericView.SetSliderValue("sliderProgress", value); } }

        void Awake()
        {
            // Uses the label's scene text as the format string, e.g. "v{0}" with version 1.2
            // becomes "v1.2". Text without a placeholder stays unchanged.
            versionText = string.Format(versionText, Application.version);
        }

        void Start()
        {
            
            // State keeps its default, Hidden, until Start runs. After Start, a Show call before
            // any Hide only runs its callback.
            state = State.Shown;
            StartCoroutine(SetRandomSplashTipJob());
        }

        void OnEnable()
        {
            // The report button is hidden again every time the object is enabled.
            this.UserReportButton?.SetActive(false);
            StartCoroutine(WaitToShowUserReport());
        }

        /// <summary>
        /// When already Shown, only onComplete runs. Otherwise it activates this object and its
        /// parent, restarts the tip job, and shows either through the tween or at once.
        /// </summary>
        public void Show(Action onComplete = null, bool forceImmediate = false)
        {
            if (state != State.Shown)
            {
                this.tipOn = false;
                gameObject.SetActive(true);
                this.transform.parent.gameObject.SetActive(true);
                StartCoroutine(SetRandomSplashTipJob());
                // A missing tween or forceImmediate skips the animation and goes straight to
                // DoShow.
                LeanTweenTransform tween = genericView.GetComponent<LeanTweenTransform>("splashBG");
                if (forceImmediate == false && tween != null)
                {
                    // Cancels the tween at index 0 and runs index 1, which ends in DoShow; Hide
                    // uses the same two indices the other way round.
                    tween.CancelTween(0);
                    state = State.Showing;
                    tween.RunTween(1, () => DoShow(onComplete));
                }
                else
                {
                    DoShow(onComplete);
                }
            }
            else if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// When already Hidden, only onComplete runs. Otherwise it turns progress and tip off
        /// first, then either runs tween 0 ending in DoHide, or calls DoHide directly.
        /// </summary>
        public void Hide(Action onComplete = null, bool forceImmediate = false)
        {
            if (state != State.Hidden)
            {
                this.progressOn = false;
                this.tipOn = false;
                LeanTweenTransform tween = genericView.GetComponent<LeanTweenTransform>("splashBG");
                if (forceImmediate == false && tween != null)
                {
                    tween.CancelTween(1);
                    state = State.Hiding;
                    tween.RunTween(0, () => DoHide(onComplete));
                }
                else
                {
                    DoHide(onComplete);
                }
            }
            else if (onComplete != null)
            {
                onComplete();
            }
        }

        public void TryToShowUserReport()
        {
            this.TryToShowSendUserReport?.Invoke();
        }

        /// <summary>
        /// State becomes Shown only here, at the end of the tween or immediately, so a Hide during
        /// the show tween still sees a non-Hidden state.
        /// </summary>
        private void DoShow(Action onComplete)
        {
            state = State.Shown;
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private void DoHide(Action onComplete)
        {
            // Deactivating the object also stops coroutines running on it, so a pending tip job
            // ends here.
            gameObject.SetActive(false);
            state = State.Hidden;
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private IEnumerator WaitToShowUserReport()
        {
            yield return new WaitForSecondsRealtime(2f);
        }
        
        /// <summary>
        /// Sets the tip to null first, which re-enables the localization helper, then waits one
        /// frame and the configured delay (skipped when zero or less) before writing a random tip.
        /// </summary>
        private IEnumerator SetRandomSplashTipJob()
        {
            this.tipText = null;
            this.tipOn = true;
            yield return null;

            if (this.splashScreenTipDelay > 0)
            {
                yield return new WaitForSeconds(this.splashScreenTipDelay);
            }

            string randomTip = SelectRandomTip("LoadingTipFormat", "LoadingTipMessage");
            if (randomTip != null)
            {
                this.tipText = randomTip;
            }
        }

        private string SelectRandomTip(string formatLocKey, string messageLocKeyPrefix)
        {
            int messageHintLocsNumber = Loc.CountWithPrefix(messageLocKeyPrefix);
            if (messageHintLocsNumber > 0)
            {
                // The int overload of Random.Range excludes its maximum, so 5 messages give an
                // index from 0 to 4. The chosen message is inserted into the localized format
                // string.
                return Loc.Get(formatLocKey, Loc.GetWithPrefix(messageLocKeyPrefix, UnityEngine.Random.Range(0, messageHintLocsNumber)));
            }
            // With no prefixed messages, the result is an empty string, not null.
            return string.Empty;
        }
    }
}
