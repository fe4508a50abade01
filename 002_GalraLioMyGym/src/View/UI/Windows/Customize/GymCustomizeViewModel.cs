/*
 * Bindable view model for the gym customization window. Setting CurrentTab cleans up the active
 * GymCustomizationMode, builds a new one for the tab's type, injects it and starts it. The mode
 * then calls back into this model to fill the item pool, switch between the shop and brush panels,
 * and set the hint position and active sprite. While the window lives, screen taps go to the
 * current mode and item purchases refresh the pool. OnDestroy cleans up the mode and detaches both
 * listeners.
 */
using System;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using JetBrains.Annotations;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Inputs;
using GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.Shared.Views.UI;
using UnityEngine;
using UnityWeld.Binding;

#pragma warning disable 414

namespace GalraLio.MyGym.View.UI.Windows.Customize
{
	[Binding]
	public class GymCustomizeViewModel : WindowViewModel
	{
		/// <summary>
		/// Inactive template; UpdatePool clones it under the same parent.
		/// </summary>
		[SerializeField] [EditorAssigned] private PooledScrollRect poolPreset;

		/// <summary>
		/// The live clone of poolPreset, replaced by each UpdatePool call and null before the first
		/// one.
		/// </summary>
		private PooledScrollRect pool;
		private RoomType _room;
		private Shop _shop;
		/// <summary>
		/// Starts as NullMode so CurrentTab and the wall and floor flags have a mode to read before
		/// any tab is chosen.
		/// </summary>
		private GymCustomizationMode _currentMode = new NullMode();
		private bool _showShop = true;
		private bool _showBrush;
		private Vector3 _hintPosition;
		private Sprite _activeSprite;
		private bool _isHelpVisible;

		[Inject] public IInjectionBinder Binder { get; set; }
		[Inject] public UserTappedOnScreen UserTappedScreen { get; set; }
		[Inject] public ItemBought ItemBought { get; set; }
		[Inject] public IEquipmentManager EquipmentManager { get; set; }
		[Inject] public IPersonManager PersonManager { get; set; }
		[Inject] public GalraLio.MyGym.CoreInteraction.ISelector Selector { get; set; }
		
		public RoomType Room
		{
			get => _room;
			set
			{
				if (_room == value)
					return;
				_room = value;
				OnPropertyChanged(nameof(Room));
			}
		}

		public Shop Shop
		{
			get => _shop;
			set
			{
				if (Equals(_shop, value))
					return;
				_shop = value;
				OnPropertyChanged(nameof(Shop));
			}
		}

		[Binding]
		private GymCustomizationMode CurrentMode
		{
			get => _currentMode;
			set
			{
				if (Equals(_currentMode, value))
					return;
				_currentMode = value;
				// A new mode also changes the tab number and the wall and floor flags, so all four
				// bindings are notified.
				OnPropertyChanged(nameof(CurrentTab));
				OnPropertyChanged(nameof(IsCustomizingWalls));
				OnPropertyChanged(nameof(IsCustomizingFloors));
				OnPropertyChanged(nameof(CurrentMode));
			}
		}

		[Binding]
		public int CurrentTab
		{
			// The tab index is the numeric value of the mode's GymCustomizationType; NullMode
			// reports Error.
			get => (int) CurrentMode.Type;
			set
			{
				if (CurrentTab == value)
					return;
				// The old mode is cleaned up first. The new one is injected before Start so its
				// [Inject] members, such as ModalDialog and Cashier, are filled before it runs.
				CurrentMode?.CleanUp();
				CurrentMode = CreateModeByType((GymCustomizationType) value);
				Binder.injector.Inject(CurrentMode, false);
				CurrentMode.Start();
				OnPropertyChanged(nameof(CurrentTab));
			}
		}

		[Binding]
		public bool ShowShop
		{
			get => _showShop;
			private set
			{
				if (_showShop == value)
					return;
				_showShop = value;
				OnPropertyChanged(nameof(ShowShop));
			}
		}

		[Binding]
		public bool ShowBrush
		{
			get => _showBrush;
			private set
			{
				if (_showBrush == value)
					return;
				_showBrush = value;
				OnPropertyChanged(nameof(ShowBrush));
			}
		}

		[Binding]
		public Vector3 HintPosition
		{
			get => _hintPosition;
			set
			{
				if (Equals(_hintPosition, value))
					return;
				_hintPosition = value;
				OnPropertyChanged(nameof(HintPosition));
			}
		}

		[Binding]
		public Sprite ActiveSprite
		{
			get => _activeSprite;
			set
			{
				if (Equals(_activeSprite, value))
					return;
				_activeSprite = value;
				OnPropertyChanged(nameof(ActiveSprite));
			}
		}

		[Binding]
		public bool IsCustomizingWalls => CurrentMode.IsCustomizingWalls;

		[Binding]
		public bool IsCustomizingFloors => CurrentMode.IsCustomizingFloors;

		[Binding]
		public bool IsHelpVisible
		{
			get => _isHelpVisible;
			private set
			{
				if (_isHelpVisible == value)
					return;
				_isHelpVisible = value;
				OnPropertyChanged(nameof(IsHelpVisible));
			}
		}

		protected override void Awake()
		{
			base.Awake();
			ActiveSprite = Icons.General.NullSprite;
			poolPreset.gameObject.SetActive(false);
		}

		protected override void Start()
		{
			base.Start();
			// Clears any existing selection before taps begin flowing to the mode.
			Selector.DeselectAll();
			UserTappedScreen.AddListener(OnTap);
			ItemBought.AddListener(OnItemBought);
		}

		private void OnItemBought(ShopItem shopItem)
		{
			// Redraws the visible pool entries so that bought items show their new state.
			pool.RefreshVisible();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Cleans up the mode, for example resetting camera zoom limits, before detaching the
			// listeners.
			CurrentMode?.CleanUp();
			UserTappedScreen?.RemoveListener(OnTap);
			ItemBought?.RemoveListener(OnItemBought);
		}

		private void OnTap(Gesture gesture)
		{
			CurrentMode.OnScreenTap(gesture);
		}

		[Binding]
		public void SwitchHelp()
		{
			IsHelpVisible = !IsHelpVisible;
		}

		/// <summary>
		/// Only FloorPainting and WallPainting get real modes. Any other value, including an
		/// out-of-range tab number, yields a NullMode whose Type is Error.
		/// </summary>
		private GymCustomizationMode CreateModeByType(GymCustomizationType type)
		{
			switch (type)
			{
				case GymCustomizationType.FloorPainting:
					return new FloorPaintingMode(this);
				case GymCustomizationType.WallPainting:
					return new WallPaintingMode(this);
				default:
					return new NullMode();
			}
		}

		/// <summary>
		/// Destroys any previous clone before instantiating a new one, so only one pool exists at a
		/// time. The clone must be activated because the preset is inactive.
		/// </summary>
		public void UpdatePool(List<TypedDraggableOptions> options)
		{
			if (pool)
				Destroy(pool.gameObject);
			pool = Instantiate(poolPreset, poolPreset.transform.parent);
			pool.gameObject.SetActive(true);
			pool.SetOptions(options);
		}

		/// <summary>
		/// Requires UpdatePool to have created pool first.
		/// </summary>
		public void EnablePool()
		{
			pool.gameObject.SetActive(true);
		}

		/// <summary>
		/// Switches equipment editing, equipment and character selection modes and the selector
		/// together. The window passes false when it opens and true before it closes.
		/// </summary>
		public void SetSelectionsAllowedTo(bool value)
		{
			EquipmentManager.canEditEquip = value;
			EquipmentManager.SetEquipmentSelectionMode(value);
			PersonManager.SetCharactersSelectionMode(value);
			
			if(value) Selector.AllowSelection();
			else Selector.ForbidSelection();
		}

		/// <summary>
		/// ShowShop and ShowBrush change as a pair: paint mode shows only the brush, shop mode only
		/// the shop, and HideAll neither.
		/// </summary>
		public void SwitchToPaintMode()
		{
			ShowShop = false;
			ShowBrush = true;
		}

		public void HideAll()
		{
			ShowShop = false;
			ShowBrush = false;
		}

		public void SwitchToShopMode()
		{
			ShowShop = true;
			ShowBrush = false;
		}
	}

	/// <summary>
	/// Placeholder mode built with a null view model; its Type is Error.
	/// </summary>
	public class NullMode : GymCustomizationMode
	{
		public NullMode() : base(null)
		{
		}

		public override GymCustomizationType Type => GymCustomizationType.Error;
	}
}
