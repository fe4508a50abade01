/*
 * Marks a zone's sign position in the world. When SwitchGlobalViewSignal turns the global view on
 * or off, it creates or destroys that zone's sign.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView
{
    public class ZoneSignAnchor : strange.extensions.mediation.impl.View
    {
        [JetBrains.Annotations.EditorAssigned]
        [SerializeField]
        protected ZoneSign signPrefab;

        [JetBrains.Annotations.EditorAssigned]
        [SerializeField]
        protected GameZone gameZone;

        private ZoneSign sign;

        [Inject]
        public SwitchGlobalViewSignal SwitchGlobalViewSignal { get; set; }

        [UsedImplicitly]
        protected override void Start()
        {
            base.Start();
            SwitchGlobalViewSignal.AddListener(ShowSigns);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The null-conditional skips removal when the signal property is null.
            SwitchGlobalViewSignal?.RemoveListener(ShowSigns);
        }
        
        private void ShowSigns(bool show)
        {
            if (show)
            {
                // Each show creates a new sign. Setting the anchor and zone right after
                // Instantiate lets the sign's Start read both.
                sign = Instantiate(signPrefab);
                sign.SetAnchor(this);
                sign.SetZone(gameZone);
            }
            else
            {
                Destroy(sign.gameObject);
            }
        }
    }
}
