/*
 * Removes gift views from the scene when the logic reports an opened gift. Start subscribes a
 * handler to the injected GiftRemoved signal. It keeps that handler in a field so OnDestroy can
 * unsubscribe the same delegate. The handler destroys the child object that matches the box.
 */
using System.Linq;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Modules.Xmas.Logic;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Gifts
{
    using View = strange.extensions.mediation.impl.View;
    public class GiftRemover : View
    {
        [Inject] public GiftRemoved GiftRemoved { get; set; }

        private System.Action<GiftBox> onGiftRemoved;

        protected override void OnDestroy()
        {
            // The signal outlives this view, so its listener goes with the view.
            if (onGiftRemoved != null)
                GiftRemoved.RemoveListener(onGiftRemoved);
            base.OnDestroy();
        }
        
        protected override void Start()
        {
            base.Start();

            GiftRemoved.AddListener(onGiftRemoved = box =>
            {
                // Matches by world position, and GetComponentsInChildren includes this object's
                // own transform. Unity's Vector3 == allows a tiny tolerance, and only the first
                // match is destroyed.
                GameObject go = transform.GetComponentsInChildren<Transform>()
                           .FirstOrDefault(transform1 => transform1.position == box.Position)
                       ?.gameObject;
                
                if (go != null)
                    Destroy(go);
            });
        }
    }
}
