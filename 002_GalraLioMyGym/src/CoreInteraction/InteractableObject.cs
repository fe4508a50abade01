/*
 * Strange view that forwards each pointer click to the injected interaction receiver as a
 * ClickInteractionEvent carrying the pointer data and this object's View.
 */
using strange.extensions.mediation.impl;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.CoreInteraction{
    using View = strange.extensions.mediation.impl.View;
    public class InteractableObject<TView> : View, IPointerClickHandler,IPointerDownHandler,IPointerUpHandler
    {
        [Inject]
        public IInteractionHubReceiver InteractionHub { get; set; }
        
        /// <summary>
        /// Subclasses can override this to supply the view sent with each click; unset, it is the
        /// type's default.
        /// </summary>
        public virtual TView View { get; set; }

        public void OnPointerClick(PointerEventData eventData)
        {
            InteractionHub.ReceiveEvent(new ClickInteractionEvent<TView>{EventData = eventData,View = View});
        }
        
        public void OnPointerDown(PointerEventData eventData)
        {
            
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            
        }
    }

}
