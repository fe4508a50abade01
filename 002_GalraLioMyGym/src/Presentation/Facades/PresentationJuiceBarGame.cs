/*
 * Connects the juice bar's game logic to its room, fruit tree actors, make-juice window, floating
 * juice cloud and HUD, by hooking listeners in Awake and Start and removing them in OnDestroy.
 * Start and most handlers dereference the logic field, so Subscribe must run before Start. Fruit
 * tree selection lives in selectedTree and changes only through SelectTree, which rebuilds
 * overhead icons and shows or hides the skip panel. A recipe drag stores currentRecipe in
 * OnDragBegin, and a drop later passes it to the logic in MakeJuice, which then clears it. Ready
 * orders are grouped by juice type to feed the cloud, which claims them all on click.
 */
#define PLATFORM_ANDROID
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.JuiceBar;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.HUD.Elements;
using GalraLio.MyGym.View.UI.HUD.Elements.Actions;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.Juice;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Components.Juice;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Debug = GalraLio.Debug;
using Action = System.Action;

namespace GalraLio.MyGym.Presentation.Facades
{
    /// <summary>
    /// Only one instance is allowed per GameObject. The fields and handlers below turn logic
    /// updates into view changes, and view input into logic calls.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Juice Bar Game")]
    public class PresentationJuiceBarGame : PresentationJuiceBarBase
    {
        /// <summary>
        /// One prefab serves both overhead buttons in UpdateTreeUI: the fruit count button on
        /// unlocked trees and the unlock button on locked ones. The two shift vectors offset the
        /// icon for each state.
        /// </summary>
        [Header("Fruit tree Overhead UI")]
        [SerializeField] protected SingleActionIcon fruitTreeOverheadIconPrefab;
        [SerializeField] protected Sprite fruitTreeUnlockAvailableIcon;
        [SerializeField] protected Vector3 lockedFruitTreeOverheadUIShift = Vector3.zero;
        [SerializeField] protected Vector3 unlockedFruitTreeOverheadUIShift = Vector3.zero;

        /// <summary>
        /// Awake creates these prefabs once as hidden children of this object. GetCursorObject
        /// returns the unlocked or the locked instance to match the tree, and it returns null if
        /// the prefab was not assigned.
        /// </summary>
        [SerializeField, Header("Fruit Tree Selection cursor settings")]
        protected GameObject treeSelectionLockedCursorPrefab;
        [SerializeField] protected GameObject treeSelectionCursorPrefab;

        protected GameObject treeSelectionLockedCursorInstance;
        protected GameObject treeSelectionCursorInstance;

        /// <summary>
        /// Holds the tree that is selected now, or null. Only SelectTree assigns it, and
        /// IsTreeSelected compares actors against it.
        /// </summary>
        protected IFruitTreeActor selectedTree;

        [SerializeField, Header("Overhead UI")]
        protected SingleActionIcon characterOverheadIconPrefab;
        /// <summary>
        /// cameraTimeMoveIn sets how long the camera moves toward the focus point.
        /// ShowMakeJuiceUIJob also waits this long before it shows the window.
        /// </summary>
        [SerializeField, Header("Camera movement")]
        protected float cameraTimeMoveIn;
        [SerializeField] protected float cameraTimeMoveOut;
        [Inject]
        public LogicJuiceBar LogicJuiceBar { get; set; }
        [Inject]
        public LogicTutorial LogicTutorial { get; set; }
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject]
        public IStorage Storage { get; set; }

        /// <summary>
        /// -1 means no tween id is stored. OnDestroy cancels the tween only when the value differs
        /// from -1.
        /// </summary>
        private int leanTweenUpdater = -1;
        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }
        [Inject]
        public IDateTime DateTime { get; set; }
        [Inject]
        public StorageUpdatedSignal StorageUpdatedSignal { get; set; }
        [Inject]
        public LevelUpSignal LevelUpSignal { private get; set; }
        [Inject]
        public GameStarted GameStarted { private get; set; }

        /// <summary>
        /// Start creates the instance of this holder. UpdateJuiceCloud then refreshes it every
        /// second, and OnClickJuiceCloud handles its button.
        /// </summary>
        [SerializeField] protected BarJuiceCloudView.Holder juiceCloudView = new BarJuiceCloudView.Holder();

        /// <summary>
        /// OnDragBegin sets this from the dragged recipe index. MakeJuice reads it on drop and
        /// always sets it back to null afterwards.
        /// </summary>
        protected JuiceRecipesTableData currentRecipe;

        /// <summary>
        /// Names the child transform, under the juice bar room's view object, that gives the camera
        /// target position and rotation when the make-juice window opens.
        /// </summary>
        static readonly string uiFocusPointName = "_UI_Focus_Point";

        /// <summary>
        /// Stays non-null while ShowMakeJuiceUIJob runs, so ShowMakeJuiceUI cannot start a second
        /// copy. The job sets it back to null when it finishes.
        /// </summary>
        IEnumerator showMakeJuiceUIJob;

        /// <summary>
        /// Only stores the logic reference that the base class field exposes. Listeners are not
        /// attached here; Awake and Start do that.
        /// </summary>
        public override void Subscribe( LogicJuiceBar logicJuiceBar )
        {
            this.logic = logicJuiceBar;
        }

        protected override void Awake()
        {
            base.Awake();

            // Passing false to SetParent keeps the prefab's local transform under this object. The
            // cursor stays inactive until a tree is selected.
            if ( treeSelectionLockedCursorPrefab != null )
            {
                treeSelectionLockedCursorInstance = Instantiate( treeSelectionLockedCursorPrefab );
                treeSelectionLockedCursorInstance.transform.SetParent( this.transform, false );
                treeSelectionLockedCursorInstance.SetActive( false );
            }

            if ( treeSelectionCursorPrefab != null )
            {
                treeSelectionCursorInstance = Instantiate( treeSelectionCursorPrefab );
                treeSelectionCursorInstance.transform.SetParent( this.transform, false );
                treeSelectionCursorInstance.SetActive( false );
            }

            // actors maps tree names to actors. Every tree's pointer click goes to
            // OnTreeActorClick, and OnDestroy removes the same listener.
            if ( actors != null )
            {
                foreach ( IFruitTreeActor actor in actors.Values )
                {
                    actor.pointerClickEvent.AddListener( OnTreeActorClick );
                }
            }

            gui.hud.Get<JuiceBarHudButton>().Clicked += OnButtonJuiceBarClick;

            // This is a plain assignment, so it replaces any kick handler already set on the
            // shared order icon.
            JuicerOrderIcon.instance.OnKickRequest = KickSelectedJuicer;
            StorageUpdatedSignal.AddListener( OnStorageUpdated );
            GameStarted.AddListener( OnGameStarted );
        }

        protected override void Start()
        {
            base.Start();

            // The window's drop, drag begin and drag end callbacks lead to OnDrop, OnDragBegin and
            // OnDragEnd. The drag pair sets up currentRecipe, which the drop then uses.
            gui.makeJuice.SubscribeOnDrop( OnDrop );
            gui.makeJuice.SubscribeOnDrag( OnDragBegin, OnDragEnd );
            foreach ( MakeJuiceOrderItemView orderView in gui.makeJuice.orderViews )
            {
                orderView.Claimed += OnClaimOrder;
                orderView.Skiped += OnSkipOrder;
                orderView.OnClickUnlockCallback = logic.OnOrderSlotUnlockClick;
            }

            // The recipe details panel gets a delegate rather than a number, so each time it asks
            // for a resource count it reads live storage.
            gui.makeJuice.recipeDetails.ResourceCount = Storage.GetResourcesCount;
            gui.makeJuice.UpdateOrdersCallback = UpdateOrders;

            gui.makeJuice.OnUpdateContentOnShow_Callback = UpdateMakeJuice;

            clubInteractionProvider.onRoomActivatedEvent += OnRoomActivatedEvent;
            clubInteractionProvider.onRoomDeactivatedEvent += OnRoomDeactivatedEvent;

            characterInteractionProvider.onCharacterSelected += OnCharacterSelected;
            equipmentInteractionProvider.onEquipmentSelected += OnEquipmentSelected;

            gui.makeJuice.onShowByCityClick += OnShowByCityClick;
            gui.JuiceBarLockedWindow.onShowByCityClick += CityClickLocker;

            // The storage button first closes the window. The storage window opens only after the
            // camera has finished going back to its stashed transform. OnCameraUnstash removes
            // itself, so it runs once per click.
            gui.makeJuice.onStorageClick = () =>
            {
                gui.makeJuice.Hide();
                CameraController.instance.onTransformUnstashComplete += OnCameraUnstash;
            };
            // The storage button is turned off while any tutorial is running.
            gui.makeJuice.storageButtonEnableGetter = () => ( !LogicTutorial.IsAnyTutorialRunning );

            juiceCloudView.Instantiate( this, true );
            // The cloud icon is pinned to the cloud's world position as read at Start, so later
            // moves of the cloud do not move the icon.
            juiceCloudView.icon.worldPositionProvider = new FixedWorldPositionProvider( JuiceCloud.instance.transform.position, true );
            juiceCloudView.instance.btn.onClick.AddListener( OnClickJuiceCloud );

            LevelUpSignal.AddListener( OnLevelUp );

            // Runs the once-per-second cloud refresh for as long as this component runs
            // coroutines.
            StartCoroutine( UpdateJuiceCloud() );
        }

        /// <summary>
        /// Each GUI and provider reference is null-checked before its handlers are removed. The
        /// three signal listeners added in Awake and Start are removed without a check.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if ( leanTweenUpdater != -1 )
            {
                LeanTween.cancel( leanTweenUpdater );
            }

            if ( gui != null )
            {
                if ( gui.makeJuice != null )
                {
                    gui.makeJuice.onShowByCityClick -= OnShowByCityClick;
                    gui.makeJuice.storageButtonEnableGetter = null;
                    gui.makeJuice.onStorageClick = null;
                    gui.makeJuice.UpdateOrdersCallback = null;
                    gui.makeJuice.recipeDetails.ResourceCount = null;
                    gui.makeJuice.OnUpdateContentOnShow_Callback = null;

                    foreach ( MakeJuiceOrderItemView orderView in gui.makeJuice.orderViews )
                    {
                        orderView.Claimed -= OnClaimOrder;
                        orderView.Skiped -= OnSkipOrder;
                        orderView.OnClickUnlockCallback = null;
                    }
                }
                if ( gui.JuiceBarLockedWindow != null )
                {
                    gui.JuiceBarLockedWindow.onShowByCityClick -= CityClickLocker;
                }

            }

            if ( characterInteractionProvider != null )
            {
                characterInteractionProvider.onCharacterSelected -= OnCharacterSelected;
            }

            if ( equipmentInteractionProvider != null )
            {
                equipmentInteractionProvider.onEquipmentSelected -= OnEquipmentSelected;
            }

            if ( clubInteractionProvider != null )
            {
                clubInteractionProvider.onRoomActivatedEvent -= OnRoomActivatedEvent;
                clubInteractionProvider.onRoomDeactivatedEvent -= OnRoomDeactivatedEvent;
            }

            if ( actors != null )
            {
                foreach ( IFruitTreeActor actor in actors.Values )
                {
                    actor.pointerClickEvent.RemoveListener( OnTreeActorClick );
                }
                // Clearing actors makes InitTree, UpdateFruitTree and OnTreeActorClick skip their
                // tree lookups after destruction.
                actors = null;
            }

            LevelUpSignal.RemoveListener( OnLevelUp );
            GameStarted.RemoveListener( OnGameStarted );
            StorageUpdatedSignal.RemoveListener( OnStorageUpdated );
        }

        private void OnGameStarted( bool status )
        {
            UpdateJuiceEquipmentView();
        }

        /// <summary>
        /// Level-ups before the feature is usable leave the equipment as it is. OnGameStarted
        /// refreshes it without this check.
        /// </summary>
        private void OnLevelUp( int lvl )
        {
            if ( !logic.CanUseMyFeature.CanUse )
            {
                return;
            }

            UpdateJuiceEquipmentView();
        }

        private void UpdateJuiceEquipmentView()
        {
            // activate or hide equipment instances depending on current level
            if ( juiceBarRoomView == null )
            {
                return;
            }

            // Passing true includes inactive children, so equipment hidden at a lower level can be
            // found and shown again. For example, at player level 5, items with showAtLevel 5 or
            // lower turn on and an item with 6 stays off. This local shadows the actors field.
            var actors = this.juiceBarRoomView.RoomObject.GetComponentsInChildren<IEquipmentActor>( true );

            foreach ( IEquipmentActor equipment in actors )
            {
                equipment.gameObject.SetActive( equipment.showAtLevel <= PlayerProfile.level );
            }
        }

        /// <summary>
        /// Loops forever, so it stops only when Unity stops this component's coroutines. On each
        /// pass it shows the icon and replaces the cloud's items with one StorageItemInfo per ready
        /// juice type.
        /// </summary>
        public IEnumerator UpdateJuiceCloud()
        {
            while ( true )
            {
                juiceCloudView.icon.gameObject.SetActive( true );
                juiceCloudView.instance.items = GetOrdersReadyInfo().Select( i => i.Value ).ToList();
                yield return new WaitForSeconds( 1 );
            }
        }

        /// <summary>
        /// GetOrdersReadyInfo returns groups from the highest first index to the lowest. For each
        /// group, ClaimOrder is called with that group's first index once per ready order of that
        /// type.
        /// </summary>
        public void OnClickJuiceCloud()
        {
            foreach ( var item in GetOrdersReadyInfo() )
            {
                for ( int i = 0; i < item.Value.count; i++ )
                {
                    logic.ClaimOrder( item.Key );
                }
            }
        }

        /// <summary>
        /// An order counts as ready when it has a timer and that timer has no seconds left. This
        /// returns the types of ready orders in list order and keeps duplicates.
        /// </summary>
        public StorableType[] GetOrdersReadyAsResourceSequence()
        {
            return logic.Orders.Where( order => order.Time != null && order.Time.SecondsToFinish <= 0 ).Select( order => order.Type ).ToArray();
        }

        /// <summary>
        /// Lazy query that reads logic.Orders again each time it is enumerated. Example: orders
        /// [Apple ready, Orange ready, Apple ready, Orange running] give groups Apple (count 2,
        /// first index 0) and Orange (count 1, first index 1). These come out as (1, Orange×1) and
        /// then (0, Apple×2).
        /// </summary>
        public IEnumerable<KeyValuePair<int, StorageItemInfo>> GetOrdersReadyInfo()
        {
            return logic.Orders
                .Select( ( o, i ) => new { Order = o, OrderIndex = i } )
                .Where( oi => oi.Order.Time != null && oi.Order.Time.SecondsToFinish <= 0 )
                .GroupBy( oi => oi.Order.Type )
                .Select( g => new { ResType = g.Key, Count = g.Count(), OrderIndex = g.First().OrderIndex } )
                .OrderByDescending( r => r.OrderIndex )
                .Select( r => new KeyValuePair<int, StorageItemInfo>( r.OrderIndex, new StorageItemInfo( r.ResType, r.Count ) ) );
        }

        /// <summary>
        /// Clears any tree selection, then matches the recipe slots to the logic's available
        /// juices. For example, with 5 recipe views and 3 juices, views 0 to 2 are filled and
        /// shown, and views 3 and 4 are hidden. Next it sets the slot unlock price and recalculates
        /// the orders.
        /// </summary>
        public override void UpdateMakeJuice()
        {
            if ( selectedTree != null )
            {
                // SelectTree(null) with a tree selected takes its change branch, which deselects
                // the tree and hides the skip panel.
                SelectTree( null );
            }

            MakeJuiceView makeJuiceView = gui.makeJuice;

            gui.makeJuice.orderSlotsAvailable = logic.orderSlotsAvailable;

            var availableJuicesList = logic.availableJuices;
            var availableJuicesListCount = availableJuicesList.Count;

            for ( int i = 0; i < makeJuiceView.recipes.Count; ++i )
            {
                makeJuiceView.recipes[i].gameObject.SetActive( i < availableJuicesListCount );
                if ( i < availableJuicesListCount )
                {
                    var resType = availableJuicesList[i];
                    makeJuiceView.recipes[i].icon = Storable.GetIcon( resType );
                    makeJuiceView.recipes[i].attention = logic.IsJuiceNeeded( resType );
                }
            }

            gui.makeJuice.orderSlotUnlockPrice = logic.GetOrderUnlockCost();

            UpdateOrders();
        }

        /// <summary>
        /// Works only when the recipe cost is more than the player holds. With no shortage, nothing
        /// is shown. The camera guard turns on just before confirming and off when the shop opens
        /// or the confirm runs.
        /// </summary>
        public override void BuyShortageOfFruits( JuiceRecipesTableData recipe )
        {
            GalraLio.MyGym.Data.Cost cost = recipe.cost;
            ItemPrice itemShortage = PlayerProfile.GetPriceShortage( cost.ToItemPrice() );
            if ( itemShortage != null )
            {
                gui.confirmWithBucks.OnNeedResources2( itemShortage, playerProfileInteractionProvider.storage.GetExtraBucksPrice( cost.ToItemPrice() ).value, false, true );
                gui.confirmWithBucks.OnBeforeConfirm = () => CameraController.instance.CameraMoveGuard( true );
                gui.confirmWithBucks.OnOpenShop = () =>
                {
                    CameraController.instance.CameraMoveGuard( false );
                    WindowWithOptionsRequest.Dispatch( new Bank(), new BankWindowOptions()
                    {
                        Currency = CurrencyType.FitBucks
                    } );

                    Analytics.DetailedGameEvent( "Bank Open", "From", "PresentationJuiceBar:BuyShortageOfFruits" );
                };
                gui.confirmWithBucks.OnConfirm = () =>
                {
                    CameraController.instance.CameraMoveGuard( false );

                    // The make-juice window opens again only when the logic reports that the
                    // purchase succeeded.
                    if ( logic.BuyShortageOfFruits( recipe ) )
                    {
                        gui.makeJuice.Show();
                    }
                };
            }
        }

        /// <summary>
        /// Finds the actor by the tree name from the logic, sets it up with the room's conductor
        /// and display mode, and then builds its overhead icon. An unknown name only logs a
        /// warning.
        /// </summary>
        public override void InitTree( string treeName, bool unlocked, bool canUnlock, int unlockLevel, GalraLio.MyGym.Data.Cost unlockCost, int numFruits, int maxFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft )
        {
            IFruitTreeActor actor;
            if ( actors != null && actors.TryGetValue( treeName, out actor ) )
            {
                actor.Init( this, juiceBarRoomView.RoomConductor, juiceBarRoomView.ActorsDisplayMode, unlocked, canUnlock,
                    unlockLevel, unlockCost, numFruits, maxFruits, regenTotalTime, regenNextTimeLeft );

                UpdateTreeUI( actor );
            }
            else
            {
                Debug.LogWarning( "There's no Juice Bar tree actor with a name '" + treeName + "' in a RoomObject of JuiceBar." );
            }
        }

        /// <summary>
        /// Same lookup as InitTree. If this tree is selected, the skip panel is also refreshed so
        /// it shows the new regrowth timing.
        /// </summary>
        public override void UpdateFruitTree( string treeName, bool unlocked, bool canUnlock, int numFruits,
            TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft )
        {
            IFruitTreeActor actor;
            if ( actors != null && actors.TryGetValue( treeName, out actor ) )
            {
                actor.UpdateState( unlocked, canUnlock, numFruits, regenTotalTime, regenNextTimeLeft );

                UpdateTreeUI( actor );

                if ( IsTreeSelected( actor ) )
                {
                    UpdateSkipPanel( actor );
                }
            }
            else
            {
                Debug.LogWarning( "There's no Juice Bar tree actor with a name '" + treeName + "' in a RoomObject of JuiceBar." );
            }
        }

        /// <summary>
        /// A negative index clears the selection. Otherwise the index counts into the room's tree
        /// components in hierarchy order, inactive ones included, not into the actors dictionary.
        /// An index past the end is ignored.
        /// </summary>
        public override void SelectFruitTreeByIndex( int index )
        {
            if ( index < 0 )
            {
                SelectTree( null );
            }
            else
            {
                if ( juiceBarRoomView != null && juiceBarRoomView.RoomObject )
                {
                    var actors = juiceBarRoomView.RoomObject.GetComponentsInChildren<IFruitTreeActor>( true );
                    if ( actors.Length > index )
                    {
                        SelectTree( actors[index] );
                    }
                }
            }
        }

        public override void ShowMakeJuiceUI()
        {
            if ( showMakeJuiceUIJob == null )
            {
                showMakeJuiceUIJob = ShowMakeJuiceUIJob();
                StartCoroutine( showMakeJuiceUIJob );
            }
        }

        /// <summary>
        /// Shows a randomly chosen available juice above the transferred character for 3 seconds.
        /// Nothing happens if the character is not found, no juices are available or the prefab is
        /// unset.
        /// </summary>
        internal void OnJuicerTransfer( int personId )
        {
            var character = characterInteractionProvider.GetCharacterActorBy( personId );
            if ( character != null )
            {
                var requestedItems = logic.availableJuices;
                if ( requestedItems.Count > 0 && characterOverheadIconPrefab != null )
                {
                    // The integer Random.Range leaves out its upper bound, so with 3 juices the
                    // index is 0, 1 or 2.
                    StorableType content = logic.availableJuices.ElementAtOrDefault( UnityEngine.Random.Range( 0, requestedItems.Count ) );
                    var actionIcon = new OverheadIconInstanceHolder<SingleActionIcon>( characterOverheadIconPrefab );
                    actionIcon.instance.iconSprite = Storable.GetIcon( content );

                    actionIcon.icon.autoHideDelay = 3.0f;

                    // The icon follows the character on X and Z as it moves.
                    var worldPositionProvider = new ActorPositionWorldPositionProvider<int>( character, shouldTrackX: true, shouldTrackZ: true );
                    actionIcon.icon.worldPositionProvider = worldPositionProvider;

                    character.SetOverheadUIIcon( actionIcon, false );
                }
            }
        }

        public override GameObject GetCursorObject( IFruitTreeActor actor )
        {
            return actor.unlocked ? this.treeSelectionCursorInstance : this.treeSelectionLockedCursorInstance;
        }

        /// <summary>
        /// City clicks open the make-juice window only when no tutorial is running and the feature
        /// is usable.
        /// </summary>
        private void OnShowByCityClick()
        {
            if ( !LogicTutorial.IsAnyTutorialRunning )
            {
                if ( logic.CanUseMyFeature.CanUse )
                {
                    ShowMakeJuiceUI();
                }
            }
        }

        /// <summary>
        /// The three cases depend on the feature state. If it is locked and the required level is
        /// at least the player's level, the locked window appears; for example, with required 8 and
        /// player 5 it shows level 8. If it is locked and the player is above the required level,
        /// such as required 3 and player 5, the room starts expanding. If it is pending, the room
        /// also expands. If it is usable, nothing happens.
        /// </summary>
        public void CityClickLocker()
        {
            var result = logic.CanUseMyFeature;

            if ( result.IsLocked )
            {
                if ( result.Level >= PlayerProfile.level )
                {
                    gui.JuiceBarLockedWindow.Show();
                    gui.JuiceBarLockedWindow.Description = Loc.Get( "unlockJuiceBarMessage", result.Level );
                }
                else
                {
                    juiceBarRoomView.StartExpand();
                }
            }
            else if ( result.Type == CanUseFeatureResult.ResultType.Pending )
            {
                juiceBarRoomView.StartExpand();
            }
        }

        /// <summary>
        /// The drop itself is handled in MakeJuice, which runs later in the frame.
        /// </summary>
        private void OnDrop()
        {
            StartCoroutine( MakeJuice() );
        }

        /// <summary>
        /// Returns the first order as the skippable item, or null when there are no orders.
        /// </summary>
        public ISkippable GetFirstOrderSkippable()
        {
            if ( logic.Orders.Any() )
            {
                return logic.Orders.First();
            }

            return null;
        }

        /// <summary>
        /// The dragged item's index goes into JuiceDragHandler's static field so OnDragEnd can read
        /// it. The same index picks both the recipe view and the row of
        /// DataTables.instance.juiceRecipes. A negative index leaves currentRecipe and the details
        /// panel unchanged. The recipe's attention mark is turned off during the drag.
        /// </summary>
        private void OnDragBegin()
        {
            int itemDragedIndex = gui.makeJuice.GetIndexOfDraggable( JuiceDragHandler.itemBeingDragged );

            JuiceDragHandler.itemDraggedIndex = itemDragedIndex;

            gui.makeJuice.OnDragBegin( itemDragedIndex );

            if ( itemDragedIndex >= 0 )
            {
                currentRecipe = DataTables.instance.juiceRecipes[itemDragedIndex];

                gui.makeJuice.recipeDetails.recipe = currentRecipe;
                gui.makeJuice.recipeDetails.inStorage = Storage.GetResourcesCount( currentRecipe.id );
                gui.makeJuice.recipeDetails.juiceName = Storable.Name( currentRecipe.id );
                gui.makeJuice.recipeDetails.time = PrintHelper.GetTimeString( currentRecipe.make_time );

                gui.makeJuice.recipes[itemDragedIndex].attention = false;

                gui.makeJuice.UpdateArrows( logic.Orders );
            }
        }

        /// <summary>
        /// Restores the attention mark that OnDragBegin turned off, using the stored index. The
        /// index is checked against the recipe views and then used to look up the juice type in
        /// logic.availableJuices. The order arrows are redrawn after the window has ended its drag
        /// state.
        /// </summary>
        private void OnDragEnd()
        {
            int itemDragedIndex = JuiceDragHandler.itemDraggedIndex;
            if ( itemDragedIndex >= 0 && itemDragedIndex < gui.makeJuice.recipes.Count )
            {
                StorableType resType = logic.availableJuices[itemDragedIndex];
                gui.makeJuice.recipes[itemDragedIndex].attention = logic.IsJuiceNeeded( resType );
            }

            gui.makeJuice.OnDragEnd();


            gui.makeJuice.UpdateArrows( logic.Orders );
        }

        /// <summary>
        /// Each room event carries the room name, so only events for the juice bar room are
        /// handled. Activation refreshes the actor display mode and the storage numbers.
        /// </summary>
        private void OnRoomActivatedEvent( string roomName )
        {
            if ( roomName == juiceBarRoomView.RoomName )
            {
                UpdateActorsDisplayMode( roomName );
                OnStorageUpdated();
            }
        }

        /// <summary>
        /// Leaving the room refreshes the display mode and clears the tree selection, which hides
        /// the tree's skip panel.
        /// </summary>
        private void OnRoomDeactivatedEvent( string roomName )
        {
            if ( roomName == juiceBarRoomView.RoomName )
            {
                UpdateActorsDisplayMode( roomName );
                SelectTree( null );
            }
        }

        /// <summary>
        /// Selecting a character or a piece of equipment clears the tree selection, so only one
        /// kind of thing is selected at a time.
        /// </summary>
        private void OnCharacterSelected( IPersonInfo personInfo, bool focus )
        {
            SelectTree( null );
        }

        private void OnEquipmentSelected( int id, IEquipmentInfo equipmentInfo )
        {
            SelectTree( null );
        }

        /// <summary>
        /// Inside the active room, a click clears any character and equipment selection and then
        /// toggles this tree through SelectTree. A tree that is locked and cannot yet be unlocked
        /// also shows a message with its unlock level. Outside the room, the click moves to the
        /// room only when the feature is usable.
        /// </summary>
        private void OnTreeActorClick( string actorId, PointerEventData eventData )
        {
            if ( actorId != null && actors != null )
            {
                IFruitTreeActor actor;
                if ( actors.TryGetValue( actorId, out actor ) )
                {
                    if ( juiceBarRoomView.IsActivated )
                    {
                        characterInteractionProvider.SelectCharacter( PersonData.InvalidId );
                        equipmentInteractionProvider.DeselectEquipmentRequest();

                        SelectTree( actor );

                        if ( !actor.unlocked && !actor.canUnlock )
                        {
                            // The tree's display name key is built from its id, and that name
                            // fills the header text.
                            gui.confirmWnd.OnCustom( Loc.Get( "JuiceBarUnlockFruitTreeHeader", Loc.Get( string.Format( "JuiceBarFruitTree_{0}", actor.id ) ) ),
                                Loc.Get( "JuiceBarUnlockFruitTreeMessage", actor.unlockLevel ), null, false );
                        }
                    }
                    else if ( logic.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.CanUse )
                    {
                        clubInteractionProvider.TransitionToRoomRequest( juiceBarRoomView.RoomName, null );
                    }
                }
            }
        }


        /// <summary>
        /// Waits one frame, then turns on the HUD modal confirm flag for the camera move. If the
        /// room has the focus child, the camera stashes its transform and moves there. After
        /// waiting cameraTimeMoveIn, the flag is turned off, the window is shown and the job
        /// reference is cleared. When the time is 0, the window opens right after the first frame.
        /// </summary>
        public IEnumerator ShowMakeJuiceUIJob()
        {
            yield return null;

            gui.hud.modalModeConfirm = true;

            Transform uiFocusPoint = juiceBarRoomView.ViewObject.transform.Find( uiFocusPointName );
            if ( uiFocusPoint != null )
            {
                CameraController.instance.StashCameraTransformAndMoveTo(
                    uiFocusPoint.transform.position,
                    uiFocusPoint.transform.rotation.eulerAngles, cameraTimeMoveIn, cameraTimeMoveOut );
            }

            if ( cameraTimeMoveIn > 0.0f )
            {
                yield return new WaitForSeconds( cameraTimeMoveIn );
            }

            gui.hud.modalModeConfirm = false;

            gui.makeJuice.Show();

            showMakeJuiceUIJob = null;
        }


        /// <summary>
        /// The selected character id is read when the request arrives, so the confirm acts on that
        /// character even if the selection changes while the dialog is open. If the id is
        /// InvalidId, confirming does nothing.
        /// </summary>
        private void KickSelectedJuicer()
        {
            int selectedCharId = characterInteractionProvider.selectedCharacterId;
            gui.confirmWnd.OnCustom( Loc.Get( "confirmSkipJuicerHeader" ), Loc.Get( "confirmSkipJuicerMessage" ), null, true );
            gui.confirmWnd.OnConfirm = () =>
            {
                if ( selectedCharId != PersonData.InvalidId )
                {
                    characterInteractionProvider.KickVisitor( selectedCharId );
                }
            };

        }

        /// <summary>
        /// Asks the logic to recalculate its orders and then hands the list to the window. The
        /// window also calls this through UpdateOrdersCallback.
        /// </summary>
        private void UpdateOrders()
        {
            logic.CalcOrders();
            gui.makeJuice.Orders = logic.Orders;
        }

        /// <summary>
        /// Acts as a toggle. Passing the tree that is already selected clears it when canDeselect
        /// is true, and leaves it unchanged when false. Passing a different tree or null deselects
        /// the old tree and selects the new one. Passing null with nothing selected changes
        /// nothing. A HUD update is requested in every case.
        /// </summary>
        private void SelectTree( IFruitTreeActor newSelection, bool canDeselect = true )
        {
            bool deselect = ( newSelection == selectedTree ) && canDeselect;

            if ( selectedTree != null && deselect )
            {
                if ( selectedTree != null )
                {
                    selectedTree.SetSelection( false );
                    selectedTree = null;
                    // selectedTree is already null at this point, so OnTreeSelectionChanged hides
                    // the skip panel.
                    OnTreeSelectionChanged( selectedTree );
                }
            }
            else if ( ( newSelection != selectedTree ) )
            {
                if ( selectedTree != null )
                {
                    selectedTree.SetSelection( false );
                    // The field is cleared before UpdateTreeUI, so IsTreeSelected is false and the
                    // old tree's icon is rebuilt without FrontIcon.
                    var selection = selectedTree;
                    selectedTree = null;
                    UpdateTreeUI( selection );
                }

                if ( newSelection != null )
                {
                    newSelection.SetSelection( true );
                    // The field is set before UpdateTreeUI, so the new tree's icon is rebuilt with
                    // FrontIcon set.
                    selectedTree = newSelection;
                    UpdateTreeUI( newSelection );
                }

                OnTreeSelectionChanged( selectedTree );
            }

            gui.hud.RequestUpdateHUD();
        }

        /// <summary>
        /// The check reads the field, not the parameter. Every caller passes selectedTree, so the
        /// two match.
        /// </summary>
        private void OnTreeSelectionChanged( IFruitTreeActor actor )
        {
            if ( selectedTree != null )
            {
                UpdateSkipPanel( actor );
            }
            else
            {
                gui.hud.skipPanel.Hide();
            }
        }


        /// <summary>
        /// The panel appears only while the tree is not full and its next regrowth ends after the
        /// current UTC time. Its close condition is that this tree is no longer selected. If the
        /// logic has no entry for the tree id, the panel is left as it is.
        /// </summary>
        private void UpdateSkipPanel( IFruitTreeActor actor )
        {
            if ( actor.numFruits < actor.maxFruits && actor.regenEndNextTime > DateTime.UtcNow )
            {
                FruitTreeLogic treeLogic;
                if ( logic.FruitTrees.TryGetValue( actor.id, out treeLogic ) )
                {
                    gui.hud.skipPanel.Display( treeLogic, false, () => { return !IsTreeSelected( actor ); }, null, Loc.Get( "idGrowingFruit" ) );
                }
            }
            else
            {
                gui.hud.skipPanel.Hide();
            }
        }
        /// <summary>
        /// Builds a new overhead icon for one of four states. An unlocked tree with fruit gets a
        /// count button that collects the fruit. An unlocked tree without fruit has its icon
        /// removed. A locked tree that can be unlocked gets an unlock button. A locked tree that
        /// cannot be unlocked has its icon removed. FrontIcon marks the selected tree.
        /// </summary>
        private void UpdateTreeUI( IFruitTreeActor actor )
        {
            if ( actor.unlocked )
            {
                if ( actor.numFruits > 0 )
                {
                    var buttonHolder = new OverheadIconInstanceHolder<SingleActionIcon>( fruitTreeOverheadIconPrefab );

                    buttonHolder.instance.labelText = actor.numFruits.ToString();
                    buttonHolder.instance.iconSprite = actor.fruitTypeSprite;

                    buttonHolder.instance.onClick.AddListener( () =>
                    {
                        // When collecting returns zero or less, the storage-full warning is shown.
                        if ( logic.CollectFruitsFromTree( actor.id ) <= 0 )
                        {
                            playerProfileInteractionProvider.WarnStorageIsFull( true );
                        }
                    } );

                    buttonHolder.icon.FrontIcon = IsTreeSelected( actor );
                    buttonHolder.icon.worldPositionProvider = new ActorPositionWorldPositionProvider<string>( actor,
                        this.unlockedFruitTreeOverheadUIShift, false, true );

                    actor.SetOverheadUIIcon( buttonHolder, true );
                }
                else
                {
                    actor.RemoveOverheadUIIcon();
                }
            }
            else
            {
                if ( actor.canUnlock )
                {
                    var buttonHolder = new OverheadIconInstanceHolder<SingleActionIcon>( fruitTreeOverheadIconPrefab );

                    buttonHolder.instance.labelText = string.Empty;
                    buttonHolder.instance.iconSprite = fruitTreeUnlockAvailableIcon;

                    buttonHolder.instance.onClick.AddListener( () =>
                    {
                        OnUnlockTreeClick( actor );
                    } );

                    buttonHolder.icon.FrontIcon = IsTreeSelected( actor );
                    buttonHolder.icon.worldPositionProvider = new ActorPositionWorldPositionProvider<string>( actor,
                        this.lockedFruitTreeOverheadUIShift, false, true );

                    actor.SetOverheadUIIcon( buttonHolder, true );
                }
                else
                {
                    actor.RemoveOverheadUIIcon();
                }
            }
        }

        /// <summary>
        /// First makes sure the tree is selected, without toggling it off, and then asks the player
        /// to confirm the unlock cost. On confirm, the unlock is tried with false first. If that
        /// fails, a dialog shows the shortage converted into bucks, and its own confirm tries again
        /// with true.
        /// </summary>
        private void OnUnlockTreeClick( IFruitTreeActor actor )
        {
            if ( selectedTree != actor )
            {
                SelectTree( actor );
            }

            gui.confirmWnd.OnBuyConfirm( actor.unlockCost, Loc.Get( "JuiceBarUnlockFruitTreeHeader", Loc.Get( "JuiceBarFruitTree_" + actor.id ) ),
                Loc.Get( "JuiceBarUnlockFruitTreeAvailableMessage" ), actor.fruitTypeSprite );

            gui.confirmWnd.OnConfirm = () =>
            {
                // Clearing the selection first means the later SelectTree(actor) selects the tree
                // rather than toggling it off. That rebuilds its icon in the unlocked state.
                SelectTree( null );
                if ( logic.TryUnlockTree( actor.id, false ) )
                {
                    SelectTree( actor );
                }
                else
                {

                    // A shortage that is only coins is priced through the coins-to-bucks exchange.
                    // Any other shortage uses storage's extra bucks price for the full unlock
                    // cost. The shop button opens the bank on the currency that is lacking.
                    ItemPrice costShortage = playerProfileInteractionProvider.GetShortageCost( actor.unlockCost.ToItemPrice() );
                    if ( costShortage != null )
                    {
                        gui.confirmWithBucks.OnNeedResources2( costShortage,
                            costShortage.IsCoinsOnly() ? CurrencyExchange.CoinsToFitBucks( costShortage.Coins().Amount ) : playerProfileInteractionProvider.storage.GetExtraBucksPrice( actor.unlockCost.ToItemPrice() ).value, true, true );

                        gui.confirmWithBucks.OnOpenShop = () =>
                        {
                            if ( costShortage.IsCoinsOnly() )
                            {
                                WindowWithOptionsRequest.Dispatch( new Bank(), new BankWindowOptions()
                                {
                                    Currency = CurrencyType.Coins
                                } );
                            }
                            else
                            {
                                WindowWithOptionsRequest.Dispatch( new Bank(), new BankWindowOptions()
                                {
                                    Currency = CurrencyType.FitBucks
                                } );

                            }
                            Analytics.DetailedGameEvent( "Bank Open", "From", "PresentationJuiceBar:UnlockFruitTree" );
                        };
                        gui.confirmWithBucks.OnConfirm = () =>
                        {
                            if ( logic.TryUnlockTree( actor.id, true ) )
                            {
                                SelectTree( actor );
                            }
                            else
                            {
                                // If the second try also fails, the bank opens on FitBucks.
                                WindowWithOptionsRequest.Dispatch( new Bank(), new BankWindowOptions()
                                {
                                    Currency = CurrencyType.FitBucks
                                } );

                                Analytics.DetailedGameEvent( "Bank Open", "From", "PresentationJuiceBar:UnlockFruitTree" );
                            }
                        };
                    }
                }
            };
        }

        /// <summary>
        /// Waits until the end of the frame, so handlers running later in the same frame have
        /// finished first. currentRecipe is then passed to the logic, the window is refreshed only
        /// if making succeeded, and the stored recipe is cleared either way.
        /// </summary>
        private IEnumerator MakeJuice()
        {

            yield return new WaitForEndOfFrame();

            if ( logic.Make( currentRecipe ) )
            {
                UpdateMakeJuice();
            }

            this.currentRecipe = null;
        }


        private bool IsTreeSelected( IFruitTreeActor actor )
        {
            return actor == this.selectedTree;
        }

        /// <summary>
        /// Clicks are ignored while the camera is moving on its own, so a second transition cannot
        /// start during a move.
        /// </summary>
        private void OnButtonJuiceBarClick()
        {
            if ( CameraController.instance.IsAutoMoving )
            {
                return;
            }

            juiceBarRoomView.StartTransitionToRoom( null );
        }

        /// <summary>
        /// Passes the skip of the order at this index to the logic's asynchronous skip.
        /// </summary>
        private void OnSkipOrder( int index )
        {
            logic.TrySkipAsync( index );
        }

        /// <summary>
        /// The claim animation plays only when the logic accepts the claim.
        /// </summary>
        private void OnClaimOrder( int index )
        {
            if ( logic.ClaimOrder( index ) )
            {
                gui.makeJuice.OnClaimJuice( index );
            }
        }

        /// <summary>
        /// Copies the stored total and capacity into the window's storage display.
        /// </summary>
        private void OnStorageUpdated()
        {
            gui.makeJuice.UpdateStorageInfo( Storage.CountTotal, Storage.Capacity );
        }

        /// <summary>
        /// Opens the storage window once the camera has returned, then removes itself so later
        /// unstashes do not open it again.
        /// </summary>
        private void OnCameraUnstash()
        {
            WindowRequestSignal.Dispatch( new GalraLio.MyGym.View.UI.WindowTypes.Storage() );
            CameraController.instance.onTransformUnstashComplete -= OnCameraUnstash;
        }
    }
}
