/*
 * When this HUD element is shown, it passes the injected gym owner's Owner player to the sibling
 * GymOwnerViewModel; hiding it does nothing.
 */
using GalraLio.MyGym.Logic.Rooms;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    public class GymOwnerHudElement : HudElement
    {
        [Inject] public GymOwner GymOwner { get; set; }
     
        protected override void OnElementShown(bool value)
        {
            if (value)
                GetComponent<GymOwnerViewModel>().Setup(GymOwner.Owner);
        }
    }
}
