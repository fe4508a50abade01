/*
 * Pairs Unity pointer data with the clicked object's view as one event.
 */
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.CoreInteraction{
    public class ClickInteractionEvent<TView> : IInteractionEvent<TView>{

        public PointerEventData EventData { get; set; }
        public TView View { get; set; }
    }
}
