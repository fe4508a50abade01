/*
 * Player profile presenter for the demo setup, adding no behaviour beyond the base; Start only
 * calls base.Start.
 */
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Player Profile Demo")]
    public class PresentationPlayerProfileDemo : PresentationPlayerProfileBase
    {
        protected void Start()
        {
            base.Start();
        }
    }
}
