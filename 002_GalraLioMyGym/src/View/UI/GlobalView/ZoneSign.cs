/*
 * World-anchored sign for one game zone. The anchor instantiates it and calls SetAnchor and
 * SetZone before Unity runs Start. Start scales the sign in and gives its view model the zone
 * icon, the provider bound to the zone and the anchor. It also narrows the sign when the provider
 * asks for a short one.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.GlobalView
{
    [RequireComponent(typeof(OverheadUIIcon))]
    [RequireComponent(typeof(ZoneSignViewModel))]
    public class ZoneSign : strange.extensions.mediation.impl.View
    {
        /// <summary>
        /// Width used when NeedShortSign is true; the height stays as laid out.
        /// </summary>
        [Range(50, 400), SerializeField, EditorAssigned]
        protected float shortSignWidth = 280;

        [SerializeField, EditorAssigned]
        protected List<ZoneIcon> icons;

        [Inject]
        public strange.extensions.injector.api.IInjectionBinder Binder { get; set; }

        private GameZone zone;

        public void SetZone(GameZone zone)
        {
            this.zone = zone;
        }

        private ZoneSignAnchor anchor;

        public void SetAnchor(ZoneSignAnchor anchor)
        {
            this.anchor = anchor;
            var icon = GetComponent<OverheadUIIcon>();
            // The anchor's position is read once here and passed to the overhead icon.
            icon.worldPositionProvider = new FixedWorldPositionProvider(anchor.transform.position, true);
        }

        protected override void Start()
        {
            base.Start();

            // set scale
            LeanTween.scale(gameObject, Vector3.one, 0.3f).setFrom(Vector3.zero).setEaseOutBack();

            // inject data
            var viewModel = GetComponent<ZoneSignViewModel>();
            // FirstOrDefault followed by .Icon requires the icons list to hold an entry for every
            // zone a sign is made for.
            viewModel.Icon = icons.FirstOrDefault(icon => icon.Zone == zone).Icon;
            // Assigning the provider makes the view model subscribe and refresh at once, so the
            // first template appears without waiting for the one-second loop.
            viewModel.InfoProvider = Binder.GetInstance<ZoneInfoProvider>(zone);
            viewModel.Anchor = anchor;

            // setup
            if (viewModel.InfoProvider.NeedShortSign)
            {
                var rt = GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(shortSignWidth, rt.rect.height);
            }

            name = $"Global View [{zone}]";
        }
    }
}
