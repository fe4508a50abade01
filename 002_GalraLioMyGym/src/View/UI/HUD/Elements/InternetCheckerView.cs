/*
 * Shows an icon for the current network status with a localized hint, and opens a message window
 * when a status is reported. Each status is matched against the networkStatusIcons list, and a
 * status without an entry hides the whole view. The view applies the checker's current status at
 * Start and then follows NetworkStatusChanged. ReportNetworkStatus opens a confirmation window
 * through GUIRoot.
 */
using System;
using strange.extensions.mediation.impl;
using JetBrains.Annotations;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    using View = strange.extensions.mediation.impl.View;
    // ReSharper disable once ClassNeverInstantiated.Global
    public class InternetCheckerView : View
    {
        [Inject] public NetworkStatusChanged NetworkStatusChanged { get; set; }

        [Inject] public INetworkStatusChecker NetworkStatusChecker { get; set; }

        [Inject] public ReportNetworkStatus ReportNetworkStatus { get; set; }

        [Inject] public ICoroutineProvider Coroutiner { get; set; }

        [EditorAssigned, SerializeField]
        protected RectTransform hintRoot;

        [EditorAssigned, SerializeField]
        protected Image icon;

        /// <summary>
        /// Maps statuses to sprites. The first entry with a matching status wins, and statuses
        /// absent from the list get no indicator.
        /// </summary>
        [ReorderableList]
        public GenericNetworkStatusIcon[] networkStatusIcons;

        private UIHintBehaviour hint;

        [UsedImplicitly]
        protected override void Start()
        {
            base.Start();

            NetworkStatusChanged.AddListener(OnNetworkStatusChanged);
            ReportNetworkStatus.AddListener(OnReportNetworkStatus);

            // The hint component is optional; every use of it below is guarded by a null check.
            hint = GetComponent<UIHintBehaviour>();

            if (hint != null)
            {
                // Anchors the hint to hintRoot and shows it without delay.
                hint.customTransform = hintRoot;
                hint.delay = 0;
            }

            // Applies the status known at startup so the icon is correct before any
            // NetworkStatusChanged dispatch arrives.
            OnNetworkStatusChanged(NetworkStatusChecker.CurrentStatus);
        }

        [UsedImplicitly]
        protected override void OnDestroy()
        {
            NetworkStatusChanged?.RemoveListener(OnNetworkStatusChanged);
            ReportNetworkStatus?.RemoveListener(OnReportNetworkStatus);
        }

        private void OnReportNetworkStatus(GenericNetworkStatus networkStatus)
        {
            Coroutiner.DelayedInvoke(() =>
            {
                // GUIRoot is searched for in the whole scene, not among this view's parents.
                var gui = FindObjectOfType<GUIRoot>();
                Sprite sprite = null;
                var idx = Array.FindIndex(networkStatusIcons, x => x.status == networkStatus);

                if (idx >= 0)
                    sprite = networkStatusIcons[idx].icon;

                // The header key is built from the type name and the status: a status named X
                // yields "GenericNetworkStatusXHeader". The message key is the same for every
                // status, and the sprite stays null when no icon entry matches.
                gui.confirmWnd.OnCustom(
                    Loc.Get($"{nameof(GenericNetworkStatus)}{networkStatus.ToString()}Header"),
                    Loc.Get("inAppPurchaseNotAvailableMessage"), null, false, null, -1, sprite);
            }, 0f);
        }

        private void OnNetworkStatusChanged(GenericNetworkStatus lastNetworkStatus)
        {
            var idx = Array.FindIndex(networkStatusIcons, x => x.status == lastNetworkStatus);

            if (idx >= 0)
            {
                icon.sprite = networkStatusIcons[idx].icon;
                // Reactivates the view, since an earlier status without an icon may have
                // deactivated it. The listeners stay registered while it is inactive.
                gameObject.SetActive(true);

                if (hint != null)
                {                    
                    hint.title = null;
                    // The hint shows only a description, using the same header key as the report
                    // window.
                    hint.desc = Loc.Get($"{nameof(GenericNetworkStatus)}{(lastNetworkStatus)}Header");
                }
            }
            else
            {
                if (hint != null)
                    hint.view.Hide();

                gameObject.SetActive(false);
            }
        }

    }
}
