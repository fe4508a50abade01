/*
 * Bindable state behind one zone sign: the shown template, the zone icon, the title and the
 * anchor. It follows its provider's TemplateChanged event and refreshes the provider once a second
 * while the component exists. Clicks go to the provider, after moving the camera to the anchor
 * when the provider asks.
 */
using System.Collections;
using System.ComponentModel;
using JetBrains.Annotations;
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView
{
    [UnityWeld.Binding.Binding]
    public class ZoneSignViewModel : MonoBehaviour, INotifyPropertyChanged
    {
        /// <summary>
        /// Shows the locked template until a provider supplies one.
        /// </summary>
        private ZoneSignTemplate template = new LockedZone();
        [UnityWeld.Binding.Binding]
        public ZoneSignTemplate Template
        {
            get => template;
            set
            {
                if (Equals(template, value)) return;
                template = value;
                // This re-reads the provider, so any value other than the provider's current
                // template is replaced at once. The Equals check above ends the recursion.
                OnTemplateChanged();
                OnPropertyChanged(nameof(Template));
            }
        }

        private ZoneSignAnchor anchor;
        public ZoneSignAnchor Anchor
        {
            get => anchor;
            set
            {
                if (Equals(anchor, value)) return;
                anchor = value;
                OnPropertyChanged(nameof(Anchor));
            }
        }

        private Sprite icon;
        [UnityWeld.Binding.Binding]
        public Sprite Icon
        {
            get => icon;
            set
            {
                if (Equals(icon, value)) return;
                icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        /// <summary>
        /// Title is computed from the provider, so it is notified when the provider changes.
        /// </summary>
        [UnityWeld.Binding.Binding]
        public string Title => InfoProvider.Name;

        /// <summary>
        /// Starts with a placeholder so Title and the refresh loop have a provider before ZoneSign
        /// assigns the real one.
        /// </summary>
        private ZoneInfoProvider provider = new DefaultZoneInfoProvider();

        public ZoneInfoProvider InfoProvider
        {
            get => provider;
            set
            {
                if (Equals(provider, value)) return;

                if (provider != null)
                {
                    provider.TemplateChanged -= OnTemplateChanged;
                }

                provider = value;
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(InfoProvider));
                // Subscribing before Refresh lets the template picked by this first refresh reach
                // Template through OnTemplateChanged.
                provider.TemplateChanged += OnTemplateChanged;
                provider.Refresh();
            }
        }

        [UsedImplicitly]
        public IEnumerator Start()
        {
            // A destroyed component compares false, which ends the loop. The first refresh here
            // comes one second after Start.
            while (this)
            {
                yield return new WaitForSeconds(1f);
                provider?.Refresh();
            }
        }

        private void OnTemplateChanged()
        {
            Template = InfoProvider.CurrentTemplate;
        }

        [UsedImplicitly]
        public void OnSignClicked()
        {
            var camera = CameraController.instance;
            var position = Anchor.transform.position;
            // The camera centres on the anchor at ground height with zoom 0.6. The provider's
            // click action runs only when that move completes.
            if (provider.ShouldMoveCameraManually)
            {
                camera.Animate(new CameraMovement
                {
                    Position = new Vector3(position.x, 0, position.z),
                    Zoom = 0.6f,
                    IgnoreOldCallback = true,
                    OnComplete = whatever => provider.OnSignClicked()
                }, false);
            }
            else
            {
                provider.OnSignClicked();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
