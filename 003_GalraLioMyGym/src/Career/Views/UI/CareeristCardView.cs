/*
 * Shows an info card for the selected careerist. On Start it caches the view model on the same
 * object, subscribes to selection-change signals and hides itself. Each later selection change of
 * a careerist shows or hides the card and, when shown, refills it from that careerist.
 */
using UnityEngine;
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Modules.Career;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Persons;

// ReSharper disable ArrangeTypeMemberModifiers

namespace GalraLio.MyGym.Career.Views.UI
{
    using View = strange.extensions.mediation.impl.View;
    public class CareeristCardView : View
    {
        private CareeristCardViewModel cardViewModel;

        [Inject]
        public SelectableSelectionChanged SelectableSelectionChanged { get; set; }

        [Inject]
        public IPersonaManager PersonaManager { get; set; }

        [Inject]
        public ICareerCenter CareerCenter { get; set; }

        protected override void Start()
        {
            base.Start();
            cardViewModel = GetComponent<CareeristCardViewModel>();
            SelectableSelectionChanged.AddListener(OnSelectionChanged);
            // The card stays hidden until a careerist is selected.
            gameObject.SetActive(false);
        }

        private void OnSelectionChanged([NotNull] ISelectable selectable, bool selected)
        {
            // While careers are unavailable, selection events are ignored and the card keeps
            // whatever visibility it had.
            if (!CareerCenter.IsCareerAvailable)
            {
                return;
            }

            // Non-Persona selectables, and personas whose current type is not Careerist, give
            // null. Selecting them leaves the card as it was rather than hiding it.
            var careerist = (selectable as Persona)?.CurrentType as Careerist;
            if (careerist == null)
            {
                return;
            }
            gameObject.SetActive(selected);

            if (selected)
            {
                // Data is refreshed only on selection; a deselection just hides the card.
                cardViewModel.Careerist.UpdateViewWith(careerist, PersonaManager);
            }
        }
    }
}
