/*
 * Drives user bug reports through Unity Cloud User Reporting as a small state machine. Create
 * captures screenshots and builds a report asynchronously. Submit adds category, summary,
 * description, save and log data and sends the report, and Cancel discards it. Every flag change
 * goes through UpdateState, which derives one UserReportingState and raises ChangeState only when
 * it changes. Construct must run before other calls, since it creates the events, texture and
 * updater they use, and Update drives the reporting updater as a coroutine.
 */
using System;
using System.Collections;
using System.Text;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Logic.UserReport.api;
using Unity.Cloud.UserReporting;
using Unity.Cloud.UserReporting.Client;
using Unity.Cloud.UserReporting.Plugin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.UserReport.imp
{
    using UserReport = Unity.Cloud.UserReporting.UserReport;

    public class UnityCloudReporting : IUserReporting
    {
        [Inject("Global")]
        public ICoroutineProvider CoroutineProvider { get; set; }

        [PostConstruct]
        public void Construct()
        {
            ChangeState = new ChangeStateEvent();
            Progress = new ProgressEvent();
            // Placeholder 1x1 texture; LoadImage later resizes it to the decoded thumbnail.
            thumbnail = new Texture2D(1, 1);
            ThumbnailView = new ThumbnailEvent();
            reportingUpdater = new UnityUserReportingUpdater();
        }

        /// <summary>
        /// Set by each Create call; while true, a pending report shows as Idle and is submitted
        /// automatically.
        /// </summary>
        private bool silentMode = false;

        private bool isCreating = false;

        private bool isSubmitting = false;

        private bool isShowingError = false;

        public UnityEvent<float> Progress { get; private set; }

        public UnityEvent<Texture2D> ThumbnailView { get; private set; }

        private Texture2D thumbnail = null;

        private UserReportingState state = UserReportingState.Idle;

        public UserReportingState State
        {
            get { return state; }
            private set
            {
                // Skipping equal values keeps ChangeState listeners from firing on every
                // UpdateState call.
                if (Equals(state, value))
                {
                    return;
                }

                state = value;
                ChangeState.Invoke(state);
            }
        }

        public UnityEvent<UserReportingState> ChangeState { get; private set; }

        public Func<byte[]> LogProvider { private get; set; }

        public Func<byte[]> SaveProvider { private get; set; }

        UserReport current = null;

        UnityUserReportingUpdater reportingUpdater = null;

        public void Configure()
        {
            // An EventSystem is added only in play mode and only when none exists, so a scene
            // without one still gets UI input handling.
            if (Application.isPlaying)
            {
                var eventSystem = UnityEngine.Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>();

                if (eventSystem == null)
                {
                    var go = new GameObject("EventSystem");
                    go.AddComponent<UnityEngine.EventSystems.EventSystem>();
                    go.AddComponent<StandaloneInputModule>();
                }
            }

            UnityUserReporting.Configure();
        }


        public void Create(bool silent = false)
        {
            // Calls made while a report is still being built are ignored; isCreating is cleared in
            // the callback.
            if (isCreating)
            {
                return;
            }

            isCreating = true;
            silentMode = silent;

            UpdateState();

            var client = UnityUserReporting.CurrentClient;

            client.TakeScreenshot(2048, 2048, s => { });
            client.TakeScreenshot(512, 512, s => { });

            client.CreateUserReport(report =>
            {
                if (string.IsNullOrEmpty(report.ProjectIdentifier))
                {
                    UnityEngine.Debug.LogWarning("The user report's project identifier is not set. Please setup cloud services using the Services tab or manually specify a project identifier when calling UnityUserReporting.Configure().");
                }

                FillDimensions(ref report);

                current = report;
                isCreating = false;

                UpdateState();

                // The thumbnail arrives as Base64 text, is decoded into the shared texture, then
                // pushed to ThumbnailView listeners.
                thumbnail.LoadImage(Convert.FromBase64String(current.Thumbnail.DataBase64));
                ThumbnailView.Invoke(thumbnail);

                if (silentMode)
                {
                    // In silent mode the report is sent at once with no text but with save and log
                    // attachments.
                    Submit("","","", true, true);
                }
            });
        }

        public void Submit(string category="", string summary="", string description="", bool sendSave=true, bool sendLog=true)
        {
            // Nothing is sent without a report from Create, and a second Submit while one is in
            // flight is ignored.
            if (isSubmitting || current == null)
            {
                return;
            }

            isSubmitting = true;

            UpdateState();

            category = category.Trim();
            summary = summary.Trim();
            description = description.Trim();

            if (!string.IsNullOrEmpty(summary))
            {
                current.Summary = summary;
            }

            if (!string.IsNullOrEmpty(category))
            {
                // Category goes into both Fields and Dimensions, description only into Fields;
                // summary replaces the report's own only when non-empty.
                current.Fields.Add(new UserReportNamedValue("Category", category));
                current.Dimensions.Add(new UserReportNamedValue("Category", category));
            }

            if (!string.IsNullOrEmpty(description))
            {
                current.Fields.Add(new UserReportNamedValue("Description", description));
            }

            if(sendSave && SaveProvider != null)
            {
                byte[] save;
                // A throwing provider does not abort submission; the exception text is attached in
                // place of the data.
                try
                {
                    save = SaveProvider();
                }
                catch (Exception e)
                {
                    save = Encoding.UTF8.GetBytes($"Trouble with save provider {e}");
                }

                FillAttachment(ref current, "Save", save);
            }

            if(sendLog && LogProvider != null)
            {
                byte[] log;
                try
                {
                    log = LogProvider();
                }
                catch (Exception e)
                {
                    log = Encoding.UTF8.GetBytes($"Trouble with log provider {e}");
                }

                FillAttachment(ref current, "StackTrace", log);
            }

            // Holds the last upload progress, so a failure reported after upload reached 1 is
            // still treated as success.
            float autoSuccess = 0f;
            UnityUserReporting.CurrentClient.SendUserReport(current, (uploadProgress, downloadProgress) =>
            {
                autoSuccess = uploadProgress;
                Progress.Invoke(uploadProgress);
            }, (success, bugReport) =>
            {
                isSubmitting = false;
                // On failure the report is kept for a retry, and the Error state shows until
                // ClearError resets it.
                if (!success && autoSuccess < 1f)
                {
                    isShowingError = true;
                    UpdateState();
                    CoroutineProvider.StartCoroutine(ClearError());
                }
                else
                {
                    current = null;
                    UpdateState();
                }
            });
        }

        public void Cancel()
        {
            // Drops the pending report; submitting and error flags are left unchanged.
            current = null;
            UpdateState();
        }

        public void Update()
        {
            // The same updater instance is reset and restarted as a coroutine on each call.
            reportingUpdater.Reset();
            CoroutineProvider.StartCoroutine(reportingUpdater);
        }

        private void UpdateState()
        {
            // Priority: no report gives Creating or Idle; silent mode shows a pending report as
            // Idle; then Error; then Submitting or Ready.
            if (current == null)
            {
                State = isCreating ? UserReportingState.Creating : UserReportingState.Idle;
            }
            else if (silentMode)
            {
                State = UserReportingState.Idle;
            }
            else if (isShowingError)
            {
                State = UserReportingState.Error;
            }
            else
            {
                State = isSubmitting ? UserReportingState.Submitting : UserReportingState.Ready;
            }
        }

        static private void FillAttachment(ref UserReport report, string label, byte[] data)
        {
            // Empty data adds nothing; otherwise the label names a plain-text file, e.g. Save.txt.
            if(data.Length != 0)
            {
                report.Attachments.Add(new UserReportAttachment(label + ".txt", label + ".txt", "text/plain", data));
            }
        }

        static void FillDimensions(ref UserReport report)
        {
            string platform = "Unknown";
            string version = "0.0";

            foreach (UserReportNamedValue deviceMetadata in report.DeviceMetadata)
            {
                switch (deviceMetadata.Name)
                {
                    case "Platform":
                        platform = deviceMetadata.Value;
                        break;
                    case "Version":
                        version = deviceMetadata.Value;
                        break;
                }
            }

            // Joins platform and version with a dot, e.g. Android and 1.2 give Android.1.2;
            // missing metadata yields Unknown.0.0, and a later duplicate name overrides an earlier
            // one.
            report.Dimensions.Add(new UserReportNamedValue("Platform.Version", platform + "." + version));
        }

        IEnumerator ClearError()
        {
            // The error state lasts ten seconds of scaled game time before reverting.
            yield return new WaitForSeconds(10);
            isShowingError = false;
            UpdateState();
        }
    }

    /// <summary>
    /// UnityEvent&lt;T&gt; is abstract, so these concrete subclasses let Construct instantiate the
    /// events.
    /// </summary>
    class ProgressEvent : UnityEvent<float>
    { }

    class ThumbnailEvent : UnityEvent<Texture2D>
    { }

    class ChangeStateEvent : UnityEvent<UserReportingState>
    { }
}
