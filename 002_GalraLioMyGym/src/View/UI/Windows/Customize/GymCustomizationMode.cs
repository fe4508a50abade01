/*
 * Base for gym customization modes. It holds the view model passed in by the constructor, the Room
 * and RoomView fields and the injected shop, room and resource services. The room fields are not
 * set here; a subclass assigns them, as FloorPaintingMode does in Start. Start only logs the mode
 * type, and OnScreenTap and CleanUp are empty hooks for subclasses to override.
 */
using HedgehogTeam.EasyTouch;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.Rooms;
using GalraLio.Shared.Views.UI;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.Customize
{
    public abstract class GymCustomizationMode
    {
        protected GymCustomizeViewModel ViewModel;
        protected Room Room;
        protected IRoomView RoomView;

        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }
        [Inject]
        public IRoomManager RoomManager { get; set; }
        [Inject]
        public IResourcesProvider ResourcesProvider { get; set; }

        public abstract GymCustomizationType Type { get; }
        /// <summary>
        /// Both flags default to false; a mode overrides the one that matches what it edits.
        /// </summary>
        public virtual bool IsCustomizingWalls => false;
        public virtual bool IsCustomizingFloors => false;
        
        
        protected GymCustomizationMode(GymCustomizeViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public virtual void Start()
        {
            Debug.Log($"Starting {Type}");
        }

        public virtual void OnScreenTap(Gesture gesture)
        {
        }

        public virtual void CleanUp()
        {
        }
        
    }
}
