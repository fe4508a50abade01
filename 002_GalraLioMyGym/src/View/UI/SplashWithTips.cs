/*
 * Implements the splash interface on top of the scene's SplashScreenView. After injection it finds
 * the view, routes the view's report request to a user report window with extra loading
 * information, listens to loading steps, and starts with the progress bar visible at zero. Each
 * step sets a localized progress text, and the Stop step hides both progress and tip. Time since
 * Connecting is logged at each later step until Launching stops the watch. Show, Hide and the
 * progress calls forward to the view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows.UserReport;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class SplashWithTips : ISplash
    {
        /// <summary>
        /// At the Launching step, one of these keys is picked at random and shown as the progress
        /// text.
        /// </summary>
        List<string> funStagesLocs = new List<string>()
        {
            "loadingStepCleaningRooms",
            "loadingStepPlacingTrainers",
            "loadingStepWateringTrees",
            "loadingStepOpeningWindows"
        };

        private SplashScreenView view;

        [Inject]
        public PerformingLoadingStep PerformingLoadingStep { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        private Stopwatch watch;

        [PostConstruct]
        public void Init()
        {
            // Uses the first SplashScreenView that FindObjectOfType returns, so one must be active
            // in the scene when Init runs.
            view = GameObject.FindObjectOfType<SplashScreenView>();
            view.TryToShowSendUserReport = () =>
            {
                WindowWithOptionsRequest.Dispatch(new UserReportWindowType(), new UserReportWindowOptions()
                {
                    AdditionalInformation = "\nLoading"
                });
            };

            PerformingLoadingStep.AddListener(OnLoadingStep);

            // The progress bar starts visible at zero before any loading step arrives.
            ShowProgress(true);
            UpdateProgress(0);
        }

        private void OnLoadingStep(LoadingStep loadingStep)
        {
            switch (loadingStep)
            {
                case LoadingStep.Stop:
                    ShowProgress(false);
                    ShowTip(false);
                    // Stop returns here, so it is neither timed nor logged.
                    return;
                case LoadingStep.Connecting:
                    view.progressText = Loc.Get("SplashScreenMessageConnecting");
                    break;
                case LoadingStep.DownloadingFriend:
                    view.progressText = Loc.Get("SplashScreenMessageSwitchingToFriendSaveGame");
                    break;
                case LoadingStep.Downloading:
                    view.progressText = Loc.Get("SplashScreenMessageSyncDownload");
                    break;
                case LoadingStep.Loading:
                    view.progressText = Loc.Get("idLoadingBar");
                    break;
                case LoadingStep.Launching:
                    view.progressText = Loc.Get(funStagesLocs.Random());    
                    break;
                default:
                    break;

            }

            // The stopwatch is created only at Connecting, so Connecting must come before any
            // other non-Stop step, which reads watch below.
            if (loadingStep == LoadingStep.Connecting)
            {
                watch = Stopwatch.StartNew();
            }

            // Logs milliseconds since Connecting, e.g. a Loading step 850 ms after Connecting logs
            // 850.
            Debug.Log($"Loading step '{loadingStep}': {watch.ElapsedMilliseconds}");

            if (loadingStep == LoadingStep.Launching)
            {
                // A stopped watch keeps its elapsed value, so steps logged after Launching repeat
                // the Launching time until the next Connecting.
                watch.Stop();
            }
        }


        public void Show(Action onComplete = null)
        {
            view.Show(onComplete);
        }

        public void Hide(Action onComplete = null)
        {
            view.Hide(onComplete);
        }

        public void UpdateProgress(float value)
        {
            view.progressValue= value;
        }

        public void UpdateProgressText(string text)
        {
        }

        public void ShowProgress(bool value)
        {
            view.progressOn = value;
        }

        public void ShowTip(bool value)
        {
            view.tipOn = value;
        }
    }
}
