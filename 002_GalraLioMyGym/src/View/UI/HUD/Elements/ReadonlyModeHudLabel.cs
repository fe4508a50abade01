/*
 * Turns on a label when the game is read-only. The check runs once at Start and can only activate
 * the label, so otherwise its state comes from the scene setup.
 */
using strange.extensions.mediation.impl;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Core;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    using View = strange.extensions.mediation.impl.View;
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ReadonlyModeHudLabel : View
    {
        [Inject]
        public Game Game { get; set; }

        [EditorAssigned, SerializeField]
        protected GameObject label;

        protected override void Start()
        {
            base.Start();

            if (Game.IsReadOnly)
            {
                label.SetActive(true);
            }
        }

    }

}
