/*
 * Drives the user report form: it mirrors the state of the injected reporting service, shows its
 * progress and thumbnail, and sends the filled-in form on submit. Awake copies the service state
 * and subscribes to its state, progress and thumbnail events. Start asks the service to create a
 * report once those listeners exist, and OnDestroy removes the same listeners. Closing cancels the
 * service's report before the window is released.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.Logic.UserReport.api;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.UserReport
{
    [Binding]
    public class UserReportWindowViewModel : WindowViewModel
    {
        /// <summary>
        /// Form widgets assigned in the editor; Submit reads them directly.
        /// </summary>
        [SerializeField, JetBrains.Annotations.EditorAssigned] private InputField summary;
        [SerializeField, JetBrains.Annotations.EditorAssigned] private InputField description;
        [SerializeField, JetBrains.Annotations.EditorAssigned] private Dropdown categoryDropdown;
        [SerializeField, JetBrains.Annotations.EditorAssigned] private Image thumbnailViewer;
        [SerializeField, JetBrains.Annotations.EditorAssigned] private Toggle sendSave;
        private IUserReporting _userReporting;
        private string _progress = "...";
        private UserReportingState _state;
        private string _descriptionPostfix = string.Empty;

        /// <summary>
        /// The getter is private, so only this class reads the service; reassigning the same
        /// instance raises no change.
        /// </summary>
        [Inject]
        public IUserReporting UserReporting
        {
            private get { return _userReporting; }
            set
            {
                if (Equals(_userReporting, value)) return;
                _userReporting = value;
                OnPropertyChanged("UserReporting");
            }
        }

        /// <summary>
        /// Counts showing the form as idle too.
        /// </summary>
        [Binding]
        public bool Idle
        {
            get { return State == UserReportingState.Idle || State == UserReportingState.ShowingForm; }
        }

        [Binding]
        public bool Submitting
        {
            get { return State == UserReportingState.SubmittingForm; }
        }

        [Binding]
        public bool ShowError
        {
            get { return State == UserReportingState.Error; }
        }

        /// <summary>
        /// True in every state other than submitting or error, including idle and showing the form.
        /// </summary>
        [Binding]
        public bool ShowForm
        {
            get { return !Submitting && !ShowError; }
        }

        [Binding]
        public string Progress
        {
            get { return _progress; }
            set
            {
                if (string.Equals(_progress, value, StringComparison.Ordinal)) return;
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }

        [Binding]
        public UserReportingState State
        {
            get { return _state; }
            // All derived flags are notified on every change because they are computed from State
            // rather than stored.
            private set
            {
                if (_state == value) return;
                _state = value;
                OnPropertyChanged("Idle");
                OnPropertyChanged("Submitting");
                OnPropertyChanged("ShowForm");
                OnPropertyChanged("ShowError");
                OnPropertyChanged("State");
            }
        }

        [Binding]
        public string LocTitleUserReport { get { return Loc.Get("idTitleReport"); } }

        [Binding]
        public string LocSummary { get { return Loc.Get("idSummary"); } }

        [Binding]
        public string LocDescription { get { return Loc.Get("idDescription"); } }

        [Binding]
        public string LocSendSave { get { return Loc.Get("idSendSave"); } }

        [Binding]
        public string LocSubmit { get { return Loc.Get("idSubmit"); } }

        [Binding]
        public string LocCancel { get { return Loc.Get("idCancel"); } }

        [Binding]
        public string LocUserReportSubmitting { get { return Loc.Get("idSubmitting"); } }

        [Binding]
        public string LocUserReportError { get { return Loc.Get("idUserReportError"); } }

        protected override void Awake()
        {
            base.Awake();

            // The service must already be injected; the current state is copied before subscribing
            // so the view starts in step with it.
            State = UserReporting.State;
            UserReporting.ChangeState.AddListener(StateHandler);
            UserReporting.Progress.AddListener(ProgressHandler);
            UserReporting.ThumbnailView.AddListener(TextureHandler);
        }

        protected override void Start()
        {
            base.Start();

            // Runs after Awake, so any events the new report raises reach the handlers already
            // registered.
            UserReporting.Create(false);
        }

        private void StateHandler(UserReportingState state)
        {
            // When Background Upload Disabled Close Window Immediately After Report is Submitted
            if (State.Equals(UserReportingState.SubmittingForm) && state.Equals(UserReportingState.Idle))
            {
                Close();
            }
            else
            {
                // Every other transition, including one into submitting, is mirrored into State
                // and its derived flags.
                State = state;
            }
        }

        private void TextureHandler(Texture2D texture)
        {
            // The sprite spans the whole texture with a centered pivot; a 256 by 128 texture gives
            // a rect at 0,0 sized 256 by 128.
            thumbnailViewer.sprite =
                Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            thumbnailViewer.preserveAspect = true;
        }

        private void ProgressHandler(float percent)
        {
            // Percent format scales the fraction by 100 with two decimals, so 0.5 shows as 50.00
            // with a culture-dependent percent sign.
            Progress = string.Format("{0:P}", percent);
        }

        [Binding]
        public void Submit()
        {
            // Category is the text of the selected dropdown option, and the description gets the
            // postfix appended; the save flag is sent only if the toggle is assigned and on.
            UserReporting.Submit(
                categoryDropdown.options[categoryDropdown.value].text,
                summary.text,
                description.text + DescriptionPostfix,
                sendSave && sendSave.isOn,
                true
                );
        }

        protected override void OnDestroy()
        {
            // Removes the same handlers added in Awake so the service stops calling into a
            // destroyed view.
            UserReporting.ChangeState.RemoveListener(StateHandler);
            UserReporting.Progress.RemoveListener(ProgressHandler);
            UserReporting.ThumbnailView.RemoveListener(TextureHandler);

            base.OnDestroy();
        }

        [Binding]
        public void Close()
        {
            UserReporting.Cancel();
            ReadyToClose();
        }

        /// <summary>
        /// Filled in by UserReportWindow from its options and read only inside this class when
        /// submitting.
        /// </summary>
        public string DescriptionPostfix
        {
            private get { return _descriptionPostfix; }
            set
            {
                if (string.Equals(_descriptionPostfix, value, StringComparison.Ordinal)) return;
                _descriptionPostfix = value;
                OnPropertyChanged("DescriptionPostfix");
            }
        }
    }
}
