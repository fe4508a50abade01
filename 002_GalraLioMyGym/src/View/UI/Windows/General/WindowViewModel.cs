/*
 * Serves as the base view model for windows. It implements property change notification and tracks
 * network status through an injected signal, exposing InternetUnavailable for binding. Listening
 * starts in Start and stops in OnDestroy, and CheckNetwork pushes the checker's cached status
 * through the same handler. Status updates are reduced to OK-to-not-OK transitions and back, each
 * of which toggles InternetUnavailable and calls a virtual hook. ReadyToClose raises Close and
 * then marks the model closed.
 */
namespace GalraLio.MyGym.View.UI.Windows.General
{
    using System;
    using System.ComponentModel;
    using Core.Network;
    using Core.Strange.Signals;

    public class WindowViewModel : strange.extensions.mediation.impl.View, INotifyPropertyChanged
    {
        private INetworkStatusChecker networkStatusChecker;
        private NetworkStatusChanged networkStatusChanged;
        private bool internetUnavailable;
        private bool isClosed;

        /// <summary>
        /// The status starts as OK, so the first non-OK status received counts as a transition.
        /// </summary>
        private GenericNetworkStatus currentStatus = GenericNetworkStatus.OK;


        [Inject]
        public INetworkStatusChecker NetworkStatusChecker
        {
            get => networkStatusChecker;
            set
            {
                if (Equals(networkStatusChecker, value))
                    return;
                networkStatusChecker = value;
                OnPropertyChanged(nameof(NetworkStatusChecker));
            }
        }


        [Inject]
        public NetworkStatusChanged NetworkStatusChanged
        {
            get => networkStatusChanged;
            set
            {
                if (Equals(networkStatusChanged, value))
                    return;
                networkStatusChanged = value;
                OnPropertyChanged(nameof(NetworkStatusChanged));
            }
        }

        [UnityWeld.Binding.Binding]
        public bool InternetUnavailable
        {
            get => internetUnavailable;
            set
            {
                if (internetUnavailable == value)
                    return;
                internetUnavailable = value;
                OnPropertyChanged(nameof(InternetUnavailable));
            }
        }

        /// <summary>
        /// Close starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        public event Action Close = () => { };

        protected bool IsClosed
        {
            get => isClosed;
            set
            {
                if (isClosed == value)
                    return;
                isClosed = value;
                OnPropertyChanged(nameof(IsClosed));
            }
        }


        public void CheckNetwork()
        {
            // If NetworkStatusChecker was never injected, this throws a NullReferenceException.
            OnStatusChanged(NetworkStatusChecker.CachedStatus);
        }


        protected override void Start()
        {
            base.Start();
            // With no injected signal, the null-conditional call skips subscribing and the view
            // never hears of status changes.
            NetworkStatusChanged?.AddListener(OnStatusChanged);
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            NetworkStatusChanged?.RemoveListener(OnStatusChanged);
        }

        private void OnStatusChanged(GenericNetworkStatus status)
        {
            // Only edges trigger work. Going from OK to non-OK sets the flag and calls
            // OnNetworkDisabled. Going from one non-OK status to another changes nothing but the
            // stored status.
            if (currentStatus == GenericNetworkStatus.OK && status != GenericNetworkStatus.OK)
            {
                InternetUnavailable = true;

                OnNetworkDisabled();
            }
            else if (currentStatus != GenericNetworkStatus.OK && status == GenericNetworkStatus.OK)
            {
                InternetUnavailable = false;

                OnNetworkEnabled();
            }

            // The status is stored after the checks so the next call compares against this one.
            currentStatus = status;
        }

        protected virtual void OnNetworkDisabled()
        {

        }

        protected virtual void OnNetworkEnabled()
        {

        }

        protected void ReadyToClose()
        {
            // Close listeners run before IsClosed flips, so they still see the window as open.
            Close();

            IsClosed = true;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no argument is passed.
        /// </summary>
        public virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var tmpPropertyChanged = PropertyChanged;
            if (tmpPropertyChanged != null) tmpPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class EmptyWinowViewModel : WindowViewModel
    {

    }
}
