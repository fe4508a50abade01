/*
 * Base HUD button that hooks the required Button component's click first to the overridable
 * OnClick and then to the public Clicked event.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    [RequireComponent(typeof (Button))]
    public abstract class HudButton : HudElement
    {
        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event Action Clicked = () => { };

        protected override void Start()
        {
            base.Start();
            GetComponent<Button>().onClick.AddListener(OnClick);
            GetComponent<Button>().onClick.AddListener(() => Clicked());
        }

        protected virtual void OnClick()
        {
        }
    }
}
