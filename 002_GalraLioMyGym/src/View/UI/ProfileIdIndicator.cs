/*
 * Shows the locally saved profile id in an editor-assigned text label once the id exists. After
 * the view starts, a coroutine checks the injected saved data once a second until ProfileId is
 * non-null, then writes it a single time.
 */
using System.Collections;


using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Core.Saves;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    
    public class ProfileIdIndicator : strange.extensions.mediation.impl.View
    {
        [Inject]
        public LocallySavedData LocallySavedData { get; set; }

        [EditorAssigned, SerializeField]
        private Text profileId;

        protected override void Start()
        {
            base.Start();
            StartCoroutine(CheckId());
        }

        private IEnumerator CheckId()
        {
            // This code leaves the label untouched until ProfileId is set, and never updates it
            // afterwards.
            while (LocallySavedData.ProfileId == null)
            {
                yield return new WaitForSeconds(1f);
            }

            profileId.text = LocallySavedData.ProfileId ?? "";
        }
    }
}
