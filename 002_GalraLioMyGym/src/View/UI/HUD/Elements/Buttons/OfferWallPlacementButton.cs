/*
 * Data-bound button for an offer wall placement that exposes Available to UnityWeld bindings
 * through INotifyPropertyChanged. In Awake it hooks the Button click so that it shows the
 * placement. It also registers for availability reports, which are written into Available. Both
 * property setters raise PropertyChanged only when the value actually changes.
 */
using System.ComponentModel;
using GalraLio.MyGym.Core.Advertisements.Offerwall.api;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    [Binding]
    [RequireComponent(typeof(Button))]
    public class OfferWallPlacementButton : strange.extensions.mediation.impl.View, INotifyPropertyChanged
    {
        [SerializeField]
        private string placement;

        private bool _available;

        [Binding]
        public bool Available
        {
            get { return _available; }
            set
            {
                if (_available != value)
                {
                    _available = value;
                    OnPropertyChanged("Available");
                }
            }
        }

        private IOfferWallManager _offerWallManager;

        [Inject]
        public IOfferWallManager OfferWallManager
        {
            get { return _offerWallManager; }
            set
            {
                // Equals compares the managers, so setting the same instance again raises no
                // event.
                if (!Equals(_offerWallManager, value))
                {
                    _offerWallManager = value;
                    OnPropertyChanged("OfferWallManager");
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            GetComponent<Button>().onClick.AddListener(ClickHandler);

            // Registration happens only here, and only if the manager is already set when Awake
            // runs.
            OfferWallManager?.AddListener(placement, PlacementAvailableHandler);
        }

        private void PlacementAvailableHandler(bool available)
        {
            Available = available;
        }

        private void ClickHandler()
        {
            OfferWallManager.Show(placement);
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps it from changing between the null check and
            // the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
