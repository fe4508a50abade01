/*
 * Shows a localized count of the gifts that XmasLogic reports as available. It refreshes on Start
 * and on each GiftAdded signal. The listener is added in Awake and removed in OnDestroy, so a
 * destroyed popup gets no later signals.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Modules.Xmas.Logic;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.Modules.Xmas.UI.PopUps
{
    public class GiftsAvailablePopUp : strange.extensions.mediation.impl.View
    {
        [EditorAssigned, SerializeField]
        protected Text text;

        [Inject]
        public IXmasLogic XmasLogic { get; set; }
        
        [Inject]
        public GiftAdded GiftAdded { private get; set; }
        
        protected override void Awake()
        {
            base.Awake();
            GiftAdded.AddListener(UpdateView);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            GiftAdded.RemoveListener(UpdateView);
        }

        protected override void Start()
        {
            base.Start();
            UpdateView();
        }

        private void UpdateView()
        {
            // The count of available gifts is passed as the format argument of the
            // XmasGiftsAvailable text.
            text.text = Loc.Get("XmasGiftsAvailable", XmasLogic.GetAvailableGifts().Count);
        }
    }
}
