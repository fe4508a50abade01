/*
 * A sliding panel that hosts a SkipIcon. Display shows the panel and hands the skippable to the
 * icon with callbacks that hide the panel on skip, cancel or timeout. It can also start a
 * coroutine that hides the panel once a given condition turns true, and it can pop the button in
 * with a tween. Hide cleans up the icon and stops that coroutine before the base hide runs.
 * Pressing Escape also hides the panel unless that is switched off.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.View.Actions;
using UnityEngine;


namespace GalraLio.MyGym.View.UI.HUD.Skip
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Skip/Skip Panel")]
    public class SkipPanel : SlidingPanel
    {
        private SkipIcon skipIcon;

        /// <summary>
        /// Held so CancelHideCheckJob can stop the running check; the coroutine clears it when it
        /// finishes.
        /// </summary>
        private IEnumerator hideCheckJob;

        private bool ignoreEscapeButtonPress;
        private GameObject btnObj;

        [UsedImplicitly]
        void Awake()
        {
            skipIcon = GetComponent<SkipIcon>();
            btnObj = transform.Find("SkipBtn").gameObject;
        }

        [UsedImplicitly]
        void Update()
        {
            // GetKeyDown is true only on the frame the key is pressed, so holding it hides once.
            if (Input.GetKeyDown(KeyCode.Escape) && !ignoreEscapeButtonPress)
            {
                Hide();
            }
        }

        #region ShowMethods

        public void Display(ISkippable skippable, bool animate, Func<bool> onHideCheck = null, Func<bool> onEnableButtonCheckCallback = null, string skipName = "")
        {
            // Any earlier check is stopped first, so only one watcher runs per display.
            CancelHideCheckJob();
            Show();
            if (skipIcon != null)
            {
                skipIcon.SetData(skippable, delegate(SkipResult skipResult)
                {
                    // Other results leave the panel open; Hide, passed as the timeout callback,
                    // closes it when the timer runs out.
                    if (skipResult == SkipResult.Skipped || skipResult ==  SkipResult.Cancelled) Hide();

                }, Hide, onEnableButtonCheckCallback);
                skipIcon.Caption = skipName;
            }

            if (onHideCheck != null)
            {
                hideCheckJob = HideCheckJob(onHideCheck);
                StartCoroutine(hideCheckJob);
            }

            if (animate)
            {
                // The scale starts at zero before RunTween; a button without LeanTweenTransform
                // makes itemManager null and RunTween throws.
                btnObj.transform.localScale = Vector3.zero;
                var itemManager = btnObj.GetComponent<LeanTweenTransform>();
                itemManager.RunTween();
            }
        }

        public override void Hide()
        {
            // Returning early when hidden keeps Cleanup and the base hide from running twice.
            if (!IsShown) return;
            skipIcon?.Cleanup();
            CancelHideCheckJob();
            base.Hide();
        }

        #endregion

        public void SetIgnoreButtonHandlingMode(bool ignore)
        {
            ignoreEscapeButtonPress = ignore;
        }

        private void CancelHideCheckJob()
        {
            if (hideCheckJob != null)
            {
                StopCoroutine(hideCheckJob);
                hideCheckJob = null;
            }
        }

        private IEnumerator HideCheckJob(Func<bool> onHideCheck)
        {
            // Waiting one frame means a condition that is already true still hides on the next
            // frame, not inside Display.
            yield return null;
            if (onHideCheck != null)
            {
                yield return new WaitUntil(() => onHideCheck());
            }
            // Cleared before Hide, so the CancelHideCheckJob inside Hide does not stop this
            // coroutine while it is running.
            hideCheckJob = null;
            Hide();
        }
    }
}
