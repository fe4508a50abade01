/*
 * Base component for a selectable scene object that carries an ID of type IDType and sits under a
 * room's root object. Awake picks up the parent RoomConductor and an optional "shadow" child
 * sprite. A subclass then calls Init to bind the ID, the shared data and the room, which reparents
 * the object and applies the display mode. Overhead icons are attached one at a time and are
 * either destroyed or hidden on removal, depending on their persistent flag. Pointer click, down
 * and up callbacks either go to a redirection target or fire the actor's lazily created events
 * with the ID.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.Actors
{
	[SelectionBase]
	public abstract class Actor<IDType> : MonoBehaviour, 
		IActor<IDType>, 
		IPointerClickHandler, 
		IPointerDownHandler,
		IPointerUpHandler
	{
		protected IDType id;

		/// <summary>
		/// Icon currently attached; when persistentOverheadUIIcon is true, removing it only
		/// deactivates it instead of destroying it.
		/// </summary>
		protected OverheadUIIcon currentOverheadUIIcon;
		protected bool persistentOverheadUIIcon;
		[NotNull]
		protected RoomConductor roomConductor;

		/// <summary>
		/// Created on first access through the IActor properties; until then they stay null and
		/// pointer callbacks raise nothing.
		/// </summary>
		protected ActorPointerClickEvent<IDType> pointerClickEvent;
		protected ActorPointerDownEvent<IDType> pointerDownEvent;
		protected ActorPointerUpEvent<IDType> pointerUpEvent;

		protected IWorldPositionProvider worldPositionProvider;

		protected SpriteRenderer shadowRenderer;

		/// <summary>
		/// When set and holding a matching pointer handler, that handler receives pointer events
		/// instead of this actor's own events.
		/// </summary>
		protected GameObject eventRedirectionTarget;

		public abstract void SetSelection( bool selected );

		IDType IActor<IDType>.id => id;

		GameObject IActor<IDType>.gameObject => gameObject;

		OverheadUIIcon IActor<IDType>.overheadUIIcon => currentOverheadUIIcon;

		RoomConductor IActor<IDType>.roomConductor => roomConductor;

		public Vector3 position => transform.position;

		Quaternion IActor<IDType>.rotation => transform.rotation;

		public Vector3 localPosition => transform.localPosition;
		public Quaternion localRotation => transform.localRotation;

		ActorPointerClickEvent<IDType> IActor<IDType>.pointerClickEvent
		{
			get
			{
				if( pointerClickEvent == null )
					pointerClickEvent = new ActorPointerClickEvent<IDType>();
				return pointerClickEvent;
			}
		}

		ActorPointerDownEvent<IDType> IActor<IDType>.pointerDownEvent
		{
			get
			{
				if( pointerDownEvent == null )
					pointerDownEvent = new ActorPointerDownEvent<IDType>();
				return pointerDownEvent;
			}
		}

		ActorPointerUpEvent<IDType> IActor<IDType>.pointerUpEvent
		{
			get
			{
				if( pointerUpEvent == null )
					pointerUpEvent = new ActorPointerUpEvent<IDType>();
				return pointerUpEvent;
			}
		}

		IWorldPositionProvider IActor<IDType>.defaultWorldPositionProvider => worldPositionProvider;

		GameObject IActor<IDType>.eventRedirectionTarget
		{
			get { return eventRedirectionTarget; }
			set { eventRedirectionTarget = value; }
		}

		public DisplayMode displayMode { get; set; }
		protected IActorSharedDataProvider sharedDataProvider { get; private set; }

		protected virtual void Awake()
		{
			// Lookup from the hierarchy so roomConductor is usable before Init; Init overwrites it
			// with the conductor it is given.
			roomConductor = gameObject.GetComponentInParent<RoomConductor>();
			// The shadow is optional: shadowRenderer stays null when no direct child named
			// "shadow" exists.
			var shadowTransform = transform.Find( "shadow" );
			if( shadowTransform != null )
				shadowRenderer = shadowTransform.GetComponent<SpriteRenderer>();
		}

		protected void Init(IActorSharedDataProvider sharedDataProvider, IDType id, [NotNull] RoomConductor roomConductor,
			DisplayMode displayMode, bool worldPositionStays = true)
		{
			this.id = id;
			this.sharedDataProvider = sharedDataProvider;
			this.roomConductor = roomConductor;

			// Read here so that SetDisplayMode below already sees the provider when it enables or
			// disables it.
			worldPositionProvider = gameObject.GetComponent<IWorldPositionProvider>();
			// Reparents only when the object is not already directly under the room object;
			// worldPositionStays true keeps the world pose, false keeps the local values.
			if( transform.parent == null || transform.parent.GetInstanceID() != roomConductor.roomObject.transform.GetInstanceID() )
				transform.SetParent( roomConductor.roomObject.transform, worldPositionStays );

			SetDisplayMode( displayMode );
		}

		public virtual void Destroy()
		{
			// Listeners are dropped first so nothing reacts to events while the object is torn
			// down.
			pointerClickEvent?.RemoveAllListeners();
			pointerDownEvent?.RemoveAllListeners();
			pointerUpEvent?.RemoveAllListeners();

			RemoveOverheadUIIcon();

			// Detaching removes the object from its parent's children right away, because Destroy
			// only takes effect at the end of the frame.
			transform.SetParent( null );
			Destroy( gameObject );
			pointerClickEvent = null;
		}

		public virtual void SetDisplayMode( DisplayMode displayMode )
		{
			this.displayMode = displayMode;

			// The provider is enabled only in ShowActorAndOverheadUI; every other mode disables
			// it.
			if( worldPositionProvider != null )
				worldPositionProvider.enabled = displayMode == DisplayMode.ShowActorAndOverheadUI;
		}

		public virtual void SetOverheadUIIcon( OverheadUIIcon icon, bool useActorWorldPositionProvider, bool persistent )
		{
			// Only one icon at a time: the previous one is removed (destroyed or hidden) before
			// the new one is attached.
			if( currentOverheadUIIcon != null )
				RemoveOverheadUIIcon();

			// Assigns the actor's provider, which may be null.
			if( useActorWorldPositionProvider )
				icon.worldPositionProvider = worldPositionProvider;

			icon.Owner = this;
			icon.gameObject.SetActive( true );

			currentOverheadUIIcon = icon;
			persistentOverheadUIIcon = persistent;
		}

		public virtual void SetOverheadUIIcon<TIconView>( OverheadIconInstanceHolder<TIconView> iconInstanceHolder,
			bool useActorWorldPositionProvider ) where TIconView : Component
		{
			if( currentOverheadUIIcon != null )
				RemoveOverheadUIIcon();

			// Unlike the other overload, a null actor provider leaves the icon's existing provider
			// untouched.
			if( useActorWorldPositionProvider && worldPositionProvider != null )
				iconInstanceHolder.icon.worldPositionProvider = worldPositionProvider;

			iconInstanceHolder.icon.Owner = this;
			iconInstanceHolder.icon.gameObject.SetActive( true );

			currentOverheadUIIcon = iconInstanceHolder.icon;
			// Persistence comes from the holder here rather than from a parameter.
			persistentOverheadUIIcon = iconInstanceHolder.persistent;
		}

		public virtual void RemoveOverheadUIIcon()
		{
			if( currentOverheadUIIcon != null )
			{
				if( !persistentOverheadUIIcon )
					Destroy( currentOverheadUIIcon.gameObject );
				else
					currentOverheadUIIcon.gameObject.SetActive( false );
				// Cleared in both branches, so a second call does nothing.
				currentOverheadUIIcon = null;
			}
		}

		public void AssignChildObject( Transform objTransform, bool worldPositionStays )
		{
			if( objTransform != null )
				objTransform.SetParent( transform, worldPositionStays );
		}

		void IPointerClickHandler.OnPointerClick( PointerEventData eventData )
		{
			// Forwarding replaces the actor's own event: when the target has an
			// IPointerClickHandler, pointerClickEvent is not raised. A target without such a
			// handler falls through to the actor's event.
			if( eventRedirectionTarget != null )
			{
				var redirectedPointerHandler = eventRedirectionTarget.GetComponent<IPointerClickHandler>();
				if( redirectedPointerHandler != null )
				{
					ExecuteEvents.pointerClickHandler( redirectedPointerHandler, eventData );
					return;
				}
			}

			pointerClickEvent?.Invoke( id, eventData );
		}

		void IPointerDownHandler.OnPointerDown( PointerEventData eventData )
		{
			// Same forwarding rule as for clicks, here for pointer-down.
			if( eventRedirectionTarget != null )
			{
				var redirectedPointerHandler = eventRedirectionTarget.GetComponent<IPointerDownHandler>();
				if( redirectedPointerHandler != null )
				{
					ExecuteEvents.pointerDownHandler( redirectedPointerHandler, eventData );
					return;
				}
			}

			pointerDownEvent?.Invoke( id, eventData );
		}

		void IPointerUpHandler.OnPointerUp( PointerEventData eventData )
		{
			// Same forwarding rule as for clicks, here for pointer-up.
			if( eventRedirectionTarget != null )
			{
				var redirectedPointerHandler = eventRedirectionTarget.GetComponent<IPointerUpHandler>();
				if( redirectedPointerHandler != null )
				{
					ExecuteEvents.pointerUpHandler( redirectedPointerHandler, eventData );
					return;
				}
			}

			pointerUpEvent?.Invoke( id, eventData );
		}
	}
}
