using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// A thing shown in a room (a piece of equipment or a character), known by its id.
    /// </summary>
    public interface IActor<IDType>
    {
        IDType id { get; }
        GameObject gameObject { get; }
        OverheadUIIcon overheadUIIcon { get; }
        RoomConductor roomConductor { get; }
        Vector3 position { get; }
        Quaternion rotation { get; }
        Vector3 localPosition { get; }
        ActorPointerClickEvent<IDType> pointerClickEvent { get; }
        ActorPointerDownEvent<IDType> pointerDownEvent { get; }
        ActorPointerUpEvent<IDType> pointerUpEvent { get; }
        IWorldPositionProvider defaultWorldPositionProvider { get; }
        GameObject eventRedirectionTarget { get; set; }

        void SetSelection(bool selected);
        void SetDisplayMode(DisplayMode displayMode);
        void SetOverheadUIIcon(OverheadUIIcon icon, bool useActorWorldPositionProvider, bool persistent);
        /// <summary>
        /// Callers pass true almost everywhere, so leaving it out keeps the icon over the actor.
        /// </summary>
        void SetOverheadUIIcon<TIconView>(OverheadIconInstanceHolder<TIconView> iconInstanceHolder,
            bool useActorWorldPositionProvider = true) where TIconView : Component;
        void RemoveOverheadUIIcon();
        void Destroy();
    }
}
