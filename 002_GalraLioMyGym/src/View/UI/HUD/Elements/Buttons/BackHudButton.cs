/*
 * Back button on the HUD that dispatches BackButtonClicked when pressed. It is shown outside the
 * main mode, or in main mode only while the HUD is in editing mode. Outside the main mode it swaps
 * its usual icon for a home icon when it starts.
 */
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Network;
using UnityEngine;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using UnityEngine.UI;
using GalraLio.MyGym.Logic.Core;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class BackHudButton : HudButton
    {
        [Inject]
        public BackButtonClicked BackButtonClicked { get; set; }

        [Inject]
        public Game Game { get; set; }

        [UsedImplicitly, EditorAssigned, SerializeField]
        protected Image usualImage;

        [EditorAssigned, SerializeField]
        protected Image homeImage;

        /// <summary>
        /// Reads and writes the interactable flag of the Button component on the same object,
        /// looking the component up on each access.
        /// </summary>
        public bool IsInteractable
        {
            get { return GetComponent<Button>().IsInteractable(); }
            set { GetComponent<Button>().interactable = value; }
        }

        protected override bool CanBeEnabled
        {
            get { return !Game.IsInMainMode || Hud.Mode == HUDMode.Editing; }
        }

        protected override void OnClick()
        {
            base.OnClick();

            BackButtonClicked.Dispatch();
        }

        protected override void Start()
        {
            base.Start();

            // The icon is chosen once in Start, so the images are not swapped again if the game
            // mode changes later.
            if (!Game.IsInMainMode)
            {
                homeImage.gameObject.SetActive(true);
                usualImage.gameObject.SetActive(false);
            }
        }
    }
}
