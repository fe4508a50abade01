/*
 * Strange view that shows a portrait of a bound person under an anchor. The portrait is rebuilt
 * both when the Person binding is set and on Start, so whichever comes last finds everything
 * ready. A rebuild is skipped until both the person and the injected spawner are present. Each
 * rebuild destroys the previous portrait, asks the spawner for a new one, shows it and activates
 * the mask.
 */
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Helpers;
using UnityEngine;
using UnityWeld.Binding;


namespace GalraLio.MyGym.Persons.Views.Utils
{
    public class PersonPortraitView : strange.extensions.mediation.impl.View
    {
        [SerializeField, EditorAssigned] private Transform anchor;
        [SerializeField, EditorAssigned] private GameObject mask;

        private CharacterPortrait portrait;
        private IPersonView person;

        [Inject]
        public IPersonaSpawner PersonaSpawner { get; set; }

        [Binding]
        public IPersonView Person
        {
            set
            {
                // Write-only binding; setting it, even to the same person, rebuilds the portrait.
                person = value;
                TryUpdateView();
            }
        }

        private void TryUpdateView()
        {
            if (person == null || PersonaSpawner == null)
                return;

            if (portrait != null)
            {
                Destroy(portrait.gameObject);
            }

            portrait = PersonaSpawner.CreatePortrait(person, anchor);
            portrait.Show(anchor);
            mask.SetActive(true);
        }

        protected override void Start()
        {
            base.Start();
            TryUpdateView();
        }
    }
}
