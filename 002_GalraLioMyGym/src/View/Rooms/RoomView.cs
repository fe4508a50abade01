/*
 * Abstract Unity view for one room that links the scene objects under it (a RoomConductor, floor
 * pointer routers, auto-hiders and two overhead icons) to request events, each carrying the room
 * type from the conductor's setup data. Outside code pushes state in through SetActiveState,
 * SetNewSize and SetExpandAvailableState. The view answers clicks and trigger counts by raising
 * activate, deactivate, unlock, expand and transition requests to whoever subscribed. A small
 * expand state (None, Available, Pending, Complete) chooses which overhead icon is shown and what
 * a click on it does. Zone and free-space queries are forwarded to the conductor, and subclasses
 * override the grid, floor and wall members that the base only logs as unsupported. Start, in play
 * mode, scans children and creates the icons, and each resize rescans them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.Utils;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.EventHelpers;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;
using GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls;
using GalraLio.MyGym.View.UI;
using static GalraLio.MyGym.View.UI.HUD.TimerIcon;
using GalraLio.MyGym.View.UI.OverheadUI;
using static GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon;

namespace GalraLio.MyGym.View.Rooms
{
  [RequireComponent( typeof(RoomConductor) )]
  public abstract class RoomView : strange.extensions.mediation.impl.View, IRoomView, IActivateDeactiavateWatchable
  {
    /// <summary>
    /// One object switched together with the room's active state; UpdateActiveRoomToggles sets it
    /// active to state XOR invert, so with invert off it is shown only while the room is active.
    /// </summary>
    [System.Serializable]
    public struct ToggleInfo
    {
      public GameObject gameObject;
      [Tooltip( "When enabled - hide when active, show when inactive." )]
      public bool invert;
    }


    /// <summary>
    /// Read only by ActorsDisplayMode: when true, actors of an inactive room are hidden instead of
    /// shown without overhead UI.
    /// </summary>
    [SerializeField]
    protected bool hideActorsWhenInactive;

    [SerializeField, ReorderableList]
    protected ToggleInfo[] activeRoomToggles;

    [SerializeField,
     Header( "Expand/unlock Overhead UI" )]
    protected GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon.Holder expandOverheadIcon;
    
    /// <summary>
    /// Picked by expand level when an expand becomes available, with the level clamped into range:
    /// with three sprites, level 5 uses index 2 and a negative level uses index 0.
    /// </summary>
    [ReorderableList, Header( "Expand icons for each expand level." ), SerializeField]
    public Sprite[] expandAvailableIcons;

    [SerializeField]
    protected Sprite expandCompleteIcon;

    /// <summary>
    /// Timer icon shown only in the Pending state; SetExpandAvailableState feeds it the timed
    /// process, and OnPendingExpandIconTimerComplete hides it when the timer ends.
    /// </summary>
    [SerializeField]
    protected GalraLio.MyGym.View.UI.HUD.TimerIcon.Holder expandPendingOverheadIcon;


    /// <summary>
    /// World anchor for both overhead icons; if it is not set when Start runs, neither icon is
    /// instantiated, and the instance checks elsewhere then skip every icon update.
    /// </summary>
    [SerializeField]
    protected Transform iconAttachment;

    [SerializeField]
    protected FeatureLockedWindow LockedWindow;

    public static readonly string roomFloorTag = "RoomFloor";
    public static readonly string roomRoofTag = "RoomRoof";
    public static readonly string roomWallTag = "RoomWall";

    public event TransitionToRoomCheckRequest transitionToRoomCheckRequest;
    public event RoomUnlockRequest roomUnlockRequest;
    public event PrepareToExpandRequest prepareToExpandRequest;
    public event StartExpandRequest startExpandRequest;
    public event DeactivateRoomRequest deactivateRoomRequest;
    public event ActivateRoomRequest activateRoomRequest;
    public event FloorPointerClickEvent floorPointerClickEvent;
    public event FloorPointerDownEvent floorPointerDownEvent;
    public event FloorPointerUpEvent floorPointerUpEvent;
    public event OnCannotExpandEvent onCannotExpand;


    private RoomConductor roomConductor_;
    /// <summary>
    /// Filled by FindAllObjects; each entry is enabled exactly while the room is activated.
    /// </summary>
    private AutoHider[] autoHiders;
    private bool activated;
    protected static readonly string iconAttachmentObjectName = "icon_attachment";

    public virtual bool IsReady
    {
      get { return true; }
    }

    /// <summary>
    /// Current step of the expand flow; SetNewSize resets it to None, and SetExpandAvailableState
    /// acts only when the new value differs from it.
    /// </summary>
    protected ExpandAvailabilityState expandAvailabilityState;

    /// <summary>
    /// Set by SetNewSize; also indexes expandAvailableIcons.
    /// </summary>
    public int expandLevel { get; protected set; }

    public RoomsPresenterBase RoomsPresenter { get; protected set; }

    public bool IsActivated
    {
      get { return activated; }
    }

    public RoomConductor RoomConductor
    {
      // Looks the conductor up lazily in this object and its children, inactive ones included, and
      // caches the first match. The this != null test uses Unity's destroyed-object comparison, so
      // a destroyed view returns null instead of touching gameObject. While nothing is found,
      // every access searches again.
      get
      {
        if ( roomConductor_ == null )
        {
          roomConductor_ = this != null && gameObject != null 
            ? gameObject.GetComponentInChildren<RoomConductor>( true ) 
            : null;
        }
        return roomConductor_;
      }
    }

    public string RoomName
    {
      // Null when no conductor exists, and that null is what the activation events then carry.
      get { return RoomConductor != null ? RoomConductor.RoomSetupDataInfo.name : null; }
    }

    public GameObject ViewObject
    {
      get { return gameObject; }
    }

    public GameObject RoomObject
    {
      // Falls back step by step: the conductor's roomObject, then the conductor's own object, and
      // with no conductor this view's object, or null once the view is destroyed.
      get
      {
        var conductor = RoomConductor;
        return conductor != null
          ? conductor.roomObject != null ? conductor.roomObject : conductor.gameObject
          : this ? gameObject : null;
      }
    }

    public DisplayMode ActorsDisplayMode
    {
      // Active rooms show actors with overhead UI; inactive rooms hide them or show them bare, as
      // hideActorsWhenInactive selects.
      get
      {
        if ( activated )
        {
          return DisplayMode.ShowActorAndOverheadUI; 
        }
        return hideActorsWhenInactive ? DisplayMode.Hidden : DisplayMode.ShowActorOnly;
      }
    }

    public virtual Vector3 HomeFocusPosition
    {
      // Converts the room size from room coordinates to a world offset and adds half of it to the
      // room object's position, giving the middle of the room's extent: if the size maps to (10,
      // 0, 8), the result is the position plus (5, 0, 4). It reads the cached field, not the
      // RoomConductor property.
      get
      {
        var roomConductor = roomConductor_;
        var pos = roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates( roomConductor.RoomSize );
        return roomConductor.roomObject.transform.position + pos * 0.5f;
      }
    }


    public IRoomActivator Activator
    {
      get { return MyActivator; }
    }

    /// <summary>
    /// Set by injection; Init, run after construction, hands this view to it.
    /// </summary>
    [Inject]
    public RoomActivator MyActivator { get; set; }


    /// <summary>
    /// GUI root found lazily by the object name _GUIRoot and cached in gui_.
    /// </summary>
    protected GUIRoot gui
    {
      get { return GetGUI(); }
    }

    /// <summary>
    /// In the base class this only stores the presenter.
    /// </summary>
    public virtual void Init( RoomsPresenterBase roomsPresenterPresenter )
    {
      RoomsPresenter = roomsPresenterPresenter;
    }

    /// <summary>
    /// Applies the new size to the conductor before the rescan so the scan sees what resizing adds.
    /// It then hides both expand icons directly and resets the expand state to None, so the next
    /// SetExpandAvailableState call with any other state always takes effect.
    /// </summary>
    public virtual void SetNewSize( int expandLevel, RoomCoordinates newSize, List<RoomBlock> unlockedBlocks, bool animate )
    {
      if ( RoomConductor != null )
      {
        RoomConductor.SetCurrentSize( newSize );
      }

      // Rescans children because resizing can add floor routers and auto-hiders. Routers found on
      // an earlier scan are detached before subscribing, so each handler is attached only once.
      FindAllObjects();
      this.expandLevel = expandLevel;

      if ( expandOverheadIcon != null && expandOverheadIcon.instance != null )
      {
        expandOverheadIcon.icon.gameObject.SetActive( false );
      }

      if ( expandPendingOverheadIcon != null && expandPendingOverheadIcon.instance != null )
      {
        expandPendingOverheadIcon.icon.gameObject.SetActive( false );
      }

      expandAvailabilityState = ExpandAvailabilityState.None;
      Debug.Log( string.Format( "expand set to {0}", expandAvailabilityState ) );
    }

    /// <summary>
    /// Handles a click on an expand icon. When an expand is available it requests one with block
    /// index -1; when pending or complete it starts the transition to the room, which first asks
    /// whether the room can be entered. In the None state it does nothing.
    /// </summary>
    public virtual void StartExpand()
    {
      switch ( expandAvailabilityState )
      {
        case ExpandAvailabilityState.ExpandAvailable:
          RequestStartExpand( -1 );
          break;
        case ExpandAvailabilityState.ExpandPending:
          StartTransitionToRoom();
          break;
        case ExpandAvailabilityState.ExpandComplete:
          StartTransitionToRoom();
          break;
      }
    }

    /// <summary>
    /// The base answers false for every block index.
    /// </summary>
    public virtual bool CheckForExpandStart( int blockIndex )
    {
      return false;
    }

    public virtual void ExpandEnded()
    {
    }

    /// <summary>
    /// activated is set before the auto-hiders are updated because UpdateAutoHiders reads that
    /// field, while the toggles take the state directly. The activation or deactivation event is
    /// raised last, with the room name.
    /// </summary>
    public virtual void SetActiveState( bool state )
    {
      activated = state;
      UpdateActiveRoomToggles( state );
      UpdateAutoHiders();

      if ( state )
      {
        onRoomActivatedEvent?.Invoke( RoomName );
      }
      else
      {
        onRoomDeactivatedEvent?.Invoke( RoomName );
      }
    }

    /// <summary>
    /// Does nothing when the state is unchanged, so a second Pending call with a different timed
    /// process is ignored. Otherwise each instantiated icon is switched on its own: the expand icon
    /// shows in Available with a sprite picked by level and in Complete with the complete sprite,
    /// and the timer icon shows only in Pending.
    /// </summary>
    public virtual void SetExpandAvailableState( ExpandAvailabilityState state, ITimedProcess timedProcess )
    {
      if ( expandAvailabilityState != state )
      {
        expandAvailabilityState = state;

        if ( expandOverheadIcon != null && expandOverheadIcon.instance != null )
        {
          switch ( state )
          {
            case ExpandAvailabilityState.None:
              expandOverheadIcon.icon.gameObject.SetActive( false );
              break;
            case ExpandAvailabilityState.ExpandAvailable:
              if ( expandAvailableIcons != null && expandAvailableIcons.Length > 0 )
              {
                expandOverheadIcon.instance.iconSprite = expandAvailableIcons[Mathf.Clamp( expandLevel, 0, expandAvailableIcons.Length - 1 )];
              }
              expandOverheadIcon.icon.gameObject.SetActive( true );
              break;
            case ExpandAvailabilityState.ExpandPending:
              expandOverheadIcon.icon.gameObject.SetActive( false );
              break;
            case ExpandAvailabilityState.ExpandComplete:
              expandOverheadIcon.instance.iconSprite = expandCompleteIcon;
              expandOverheadIcon.icon.gameObject.SetActive( true );
              break;
          }
        }
        

        if ( expandPendingOverheadIcon != null && expandPendingOverheadIcon.instance != null )
        {
          switch ( state )
          {
            case ExpandAvailabilityState.None:
              expandPendingOverheadIcon.icon.gameObject.SetActive( false );
              break;
            case ExpandAvailabilityState.ExpandAvailable:
              expandPendingOverheadIcon.icon.gameObject.SetActive( false );
              break;
            case ExpandAvailabilityState.ExpandPending:
              // Binds the timer to the process; when the timer completes,
              // OnPendingExpandIconTimerComplete swaps to the complete icon. Clicking the timer
              // runs StartExpand, which in Pending starts the transition to the room.
              expandPendingOverheadIcon.instance.SetData( timedProcess, OnPendingExpandIconTimerComplete );
              expandPendingOverheadIcon.instance.onClick = StartExpand;
              expandPendingOverheadIcon.icon.gameObject.SetActive( true );
              break;
            case ExpandAvailabilityState.ExpandComplete:
              expandPendingOverheadIcon.icon.gameObject.SetActive( false );
              break;
          }
        }

      }
    }

    public virtual void TransitionToUnlockedRoom()
    {
      StartTransitionToRoom();
    }


    /// <summary>
    /// This and the zone queries below forward directly to the conductor and return its success
    /// flag together with the out values.
    /// </summary>
    public virtual bool GetZoneCenter( string zoneName, out Vector3 position )
    {
      return RoomConductor.GetZoneCenter( zoneName, out position );
    }

    public virtual bool GetZoneCenterLocal( string zoneName, out Vector3 position )
    {
      return RoomConductor.GetZoneCenterLocal( zoneName, out position );
    }

    public virtual bool GenerateRandomPointInsideZone( string zoneName, out Vector3 position )
    {
      return RoomConductor.GenerateRandomPointInsideZone( zoneName, out position );
    }

    public virtual bool HasZone( string destinationZoneName )
    {
      return RoomConductor.HasZone( destinationZoneName );
    }

    public virtual bool GenerateRandomLocalPointInsideZone( string zoneName, out Vector3 localPosition )
    {
      return RoomConductor.GenerateRandomLocalPointInsideZone( zoneName, out localPosition );
    }

    public virtual bool GenerateRandomPointInsideZone( string zoneName, out Vector3 position, out Quaternion rotation )
    {
      return RoomConductor.GenerateRandomPointInsideZone( zoneName, out position, out rotation );
    }

    public virtual bool GenerateRandomLocalPointInsideZone( string zoneName, out Vector3 localPosition, out Quaternion rotation )
    {
      return RoomConductor.GenerateRandomLocalPointInsideZone( zoneName, out localPosition, out rotation );
    }

    /// <summary>
    /// Without a given start point, the search starts from RoomSize. Wall-mounted actors are placed
    /// using the wall size with and without margin and whether they also take floor space; other
    /// actors need only free floor of their size.
    /// </summary>
    public virtual EquipmentPlacement FindFreeSpaceForEquipment( IEquipmentActor actor, FindPlacementOptions placementOptions )
    {
      if ( !placementOptions.StartingSearchPosition.HasValue )
      {
        placementOptions.StartingSearchPosition = RoomConductor.RoomSize;
      }

      return actor.wallMounted
        ? RoomConductor.FindFreeSpaceOnWall( actor.size, actor.wallSize, actor.wallSizeWithMargin, placementOptions, actor.occupiesFloorSpace )
        : RoomConductor.FindFreeSpace( actor.size, placementOptions );
    }


    /// <summary>
    /// Without a LockedWindow, the message is only logged as a warning.
    /// </summary>
    public virtual void ShowLockedView( string message )
    {
      if ( LockedWindow != null )
      {
        LockedWindow.Description = message;
        LockedWindow.Show();
      }
      else
      {
        Debug.LogWarningFormat( "No 'Locked View' set for RoomView {0}. Message: '{1}'.", gameObject.name, message );
      }
    }

    /// <summary>
    /// Counts conductor zones whose name begins with the prefix; returns 0 when there is no
    /// conductor.
    /// </summary>
    int IRoomView.GetRoomZonesCount( string zoneNamePrefix )
    {
      return this.RoomConductor != null ? this.RoomConductor.zones.Count( x => x.name.StartsWith( zoneNamePrefix ) ) : 0;
    }

    /// <summary>
    /// The base has no floor grid, so it logs an error and returns InvalidPosition; block-grid
    /// subclasses override this member and the three below.
    /// </summary>
    public virtual RoomCoordinates GetFloorCoordinates( Vector3 worldPoint )
    {
      Debug.LogError( "RoomView " + name + " doesn't support floor tiles" );
      return RoomCoordinates.InvalidPosition;
    }

    public virtual RoomCoordinates GetBlockIndex( RoomCoordinates coords )
    {
      Debug.LogError( "RoomView " + name + " doesn't support block inicies" );
      return RoomCoordinates.InvalidPosition;
    }

    public virtual IFloorBuilder FloorPainter
    {
      get
      {
        Debug.LogError( "RoomView " + name + " doesn't support floor painting" );
        return null;
      }
    }

    public virtual IOuterWallsBuilder WallsBuilder
    {
      get
      {
        Debug.LogError( "RoomView " + name + " doesn't support walls painting" );
        return null;
      }
    }

    /// <summary>
    /// Enables each auto-hider that still exists only while the room is activated; Unity's bool
    /// conversion skips destroyed entries.
    /// </summary>
    protected void UpdateAutoHiders()
    {
      if ( autoHiders != null && autoHiders.Length > 0 )
      {
        foreach ( AutoHider autoHider in autoHiders )
        {
          if ( autoHider )
          {
            autoHider.enabled = activated;
          }
        }
      }
    }

    /// <summary>
    /// With invert on, an active room hides the object and an inactive room shows it.
    /// </summary>
    protected virtual void UpdateActiveRoomToggles( bool state )
    {
      if ( activeRoomToggles != null && activeRoomToggles.Length > 0 )
      {
        foreach ( var toggleInfo in activeRoomToggles )
        {
          if ( toggleInfo.gameObject != null )
          {
            toggleInfo.gameObject.SetActive( state ^ toggleInfo.invert );
          }
        }
      }
    }

    protected void TransitionCameraTo(Vector3 position, System.Action<bool> onComplete = null)
    {
      CameraController.instance.CenterCameraOn(position, onComplete, false, true);
    }


    /// <summary>
    /// Passes the room type, the reason and the optional confirm callback to subscribers; without
    /// subscribers nothing happens.
    /// </summary>
    protected void SendOnCannotExpand( CannotExpandReason reason, System.Action onConfirm = null )
    {
      if ( onCannotExpand != null )
      {
        onCannotExpand( RoomConductor.RoomSetupDataInfo.roomType, reason, onConfirm );
      }
    }

    /// <summary>
    /// Asks the check subscriber whether the room can be entered. If it says no, an unlock is
    /// requested at level -1 and onComplete gets false at once. Only a yes moves the camera to
    /// HomeFocusPosition, and onComplete is then passed to the camera controller. With no check
    /// subscriber, the room counts as not enterable and no unlock is requested.
    /// </summary>
    public void StartTransitionToRoom( System.Action<bool> onComplete )
    {
      bool roomCanBeUnlocked = false;

      if ( transitionToRoomCheckRequest != null )
      {
        roomCanBeUnlocked = transitionToRoomCheckRequest( RoomConductor.RoomSetupDataInfo.roomType );
        if ( !roomCanBeUnlocked && roomUnlockRequest != null )
        {
          roomUnlockRequest( RoomConductor.RoomSetupDataInfo.roomType, -1 );
        }
      }

      if ( roomCanBeUnlocked )
      {
        TransitionCameraTo( HomeFocusPosition, onComplete );
      }
      else
      {
        if ( onComplete != null )
        {
          onComplete(false);
        }
      }
    }

    public void StartTransitionToRoom()
    {
      StartTransitionToRoom(null);
    }

    /// <summary>
    /// Returns false when nobody subscribed; otherwise returns the subscriber's answer.
    /// </summary>
    public bool SendPrepareToExpandRequest()
    {
      return prepareToExpandRequest != null && prepareToExpandRequest( RoomConductor.RoomSetupDataInfo.roomType );
    }

    public void RequestStartExpand( int blockIndex )
    {
      if ( startExpandRequest != null )
      {
        startExpandRequest( RoomConductor.RoomSetupDataInfo.roomType, blockIndex );
      }
    }

    /// <summary>
    /// Requests an unlock with level -1; the overload below passes a chosen level.
    /// </summary>
    public void RequestUnlock()
    {
      if ( roomUnlockRequest != null )
      {
        roomUnlockRequest( RoomConductor.RoomSetupDataInfo.roomType, -1 );
      }
    }

    public void RequestUnlock( int desiredExpandLevel )
    {
      if ( roomUnlockRequest != null )
      {
        roomUnlockRequest( RoomConductor.RoomSetupDataInfo.roomType, desiredExpandLevel );
      }
    }


    /// <summary>
    /// Counts the room triggers currently entered, so overlapping triggers activate and deactivate
    /// only once. Two enters give 1 then 2, with activation only at 1; two exits give 1 then 0,
    /// with deactivation only at 0.
    /// </summary>
    private int activeRoomTriggersCount;

    [UsedImplicitly]
    public void RoomZoneTriggerEnter()
    {
      activeRoomTriggersCount++;
      if ( activeRoomTriggersCount == 1 )
      {
        if ( activateRoomRequest != null )
        {
          activateRoomRequest( RoomConductor.RoomSetupDataInfo.roomType );
        }
      }
    }

    [UsedImplicitly]
    public void RoomZoneTriggerExit()
    {
      activeRoomTriggersCount--;
      if ( activeRoomTriggersCount == 0 )
      {
        if ( deactivateRoomRequest != null )
        {
          deactivateRoomRequest( RoomConductor.RoomSetupDataInfo.roomType );
        }
      }
    }


    protected override void Awake()
    {
      base.Awake();
    }

    /// <summary>
    /// Setup runs only in play mode. Floor routers and auto-hiders are scanned first. Both overhead
    /// icons are then created only when iconAttachment is set, and each follows that transform
    /// through its world position provider.
    /// </summary>
    protected override void Start()
    {
      if ( Application.isPlaying )
      {
        base.Start();  
        FindAllObjects();

        if ( iconAttachment != null )
        {
          // Expand overhead icons.
          if ( expandOverheadIcon != null && expandOverheadIcon.prefab != null )
          {
            expandOverheadIcon.Instantiate( this, true );
            // A click on the expand icon runs StartExpand, which picks the action from the current
            // expand state.
            expandOverheadIcon.instance.onClick.AddListener( StartExpand );
            expandOverheadIcon.icon.worldPositionProvider = new DynamicWorldPositionProvider( iconAttachment, true );
          }
          else
          {
            Debug.LogWarningFormat( "{0}: Missing Expand Overhead UI Icon prefab.", GetType().Name );
          }

          if ( expandPendingOverheadIcon != null && expandPendingOverheadIcon.prefab != null )
          {
            expandPendingOverheadIcon.Instantiate( this, true );
            expandPendingOverheadIcon.icon.worldPositionProvider = new DynamicWorldPositionProvider( iconAttachment, true );
          }
          else
          {
            Debug.LogWarningFormat( "{0}: Missing Expand Pending Overhead UI Icon prefab.", GetType().Name );
          }
        }
      }
    }

    /// <summary>
    /// Removes the three floor handlers from every floor-tagged router, including inactive
    /// children, matching the set FindAllObjects subscribed.
    /// </summary>
    protected override void OnDestroy()
    {
      base.OnDestroy();

      IPointerEventsRouter[] floorRouters = GetComponentsInChildren<IPointerEventsRouter>( true ); 
      if ( floorRouters != null )
      {
        foreach ( IPointerEventsRouter floorRouter in floorRouters )
        {
          if ( floorRouter != null && floorRouter.gameObject.CompareTag( roomFloorTag ) )
          {
            floorRouter.onPointerClick -= OnFloorPointerClick;
            floorRouter.onPointerDown -= OnFloorPointerDown;
            floorRouter.onPointerUp -= OnFloorPointerUp;
          }
        }
      }
    }

    [PostConstruct]
    public void Init()
    {
      MyActivator.View = this;
    }

    /// <summary>
    /// GameObject.Find sees only active objects; the result is cached after the first lookup.
    /// </summary>
    GUIRoot GetGUI()
    {
      if ( gui_ != null )
      {
        return gui_;
      }
      
      gui_ = GameObject.Find( "_GUIRoot" ).GetComponent<GUIRoot>();
      return gui_;
    }

    GUIRoot gui_;


    /// <summary>
    /// Auto-hiders are collected from active children only, while pointer routers include inactive
    /// children; only routers on objects tagged RoomFloor get the handlers.
    /// </summary>
    void FindAllObjects()
    {
      autoHiders = transform.GetComponentsInChildren<AutoHider>();

      IPointerEventsRouter[] floorRouters = GetComponentsInChildren<IPointerEventsRouter>( true ); 
      if ( floorRouters != null )
      {
        foreach ( IPointerEventsRouter floorRouter in floorRouters )
        {
          if ( floorRouter.gameObject.CompareTag( roomFloorTag ) )
          {
            floorRouter.onPointerClick -= OnFloorPointerClick;
            floorRouter.onPointerDown -= OnFloorPointerDown;
            floorRouter.onPointerUp -= OnFloorPointerUp;
            floorRouter.onPointerClick += OnFloorPointerClick;
            floorRouter.onPointerDown += OnFloorPointerDown;
            floorRouter.onPointerUp += OnFloorPointerUp;
          }
        }
      }
    }

    /// <summary>
    /// The three floor handlers pass pointer events on with the room type only while the room is
    /// activated; events on an inactive room are dropped.
    /// </summary>
    void OnFloorPointerClick( PointerEventData pointerEventData )
    {
      if ( activated && floorPointerClickEvent != null )
      {
        floorPointerClickEvent( pointerEventData, RoomConductor.RoomSetupDataInfo.roomType );
      }
    }

    void OnFloorPointerDown( PointerEventData pointerEventData )
    {
      if ( activated && floorPointerDownEvent != null )
      {
        floorPointerDownEvent( pointerEventData, RoomConductor.RoomSetupDataInfo.roomType );
      }
    }

    void OnFloorPointerUp( PointerEventData pointerEventData )
    {
      if ( activated && floorPointerUpEvent != null )
      {
        floorPointerUpEvent( pointerEventData, RoomConductor.RoomSetupDataInfo.roomType );
      }
    }

    /// <summary>
    /// Runs when the pending timer ends: hides the timer icon and shows the expand icon with the
    /// complete sprite. It sets the state to Complete itself instead of through
    /// SetExpandAvailableState, and does so only when the expand icon exists. A later click then
    /// starts the transition to the room.
    /// </summary>
    void OnPendingExpandIconTimerComplete()
    {
      expandPendingOverheadIcon.icon.gameObject.SetActive( false );
      if ( expandOverheadIcon != null && expandOverheadIcon.instance != null )
      {
        expandOverheadIcon.instance.iconSprite = expandCompleteIcon;
        expandOverheadIcon.icon.gameObject.SetActive( true );
        expandAvailabilityState = ExpandAvailabilityState.ExpandComplete;
        Debug.Log( string.Format( "expand set to {0}", expandAvailabilityState ) );
      }
    }

    /// <summary>
    /// Both events are raised by SetActiveState with the room name.
    /// </summary>
    public event RoomDeactivatedEvent onRoomDeactivatedEvent;

    public event RoomActivatedEvent onRoomActivatedEvent;
  }
}
