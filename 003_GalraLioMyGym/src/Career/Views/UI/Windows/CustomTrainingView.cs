/*
 * Lets the player build a training sequence by dragging equipment from a pooled scroll list onto
 * training slot views. Start gathers the player's usable training equipment, matches it against
 * the default shop's equipment items, and gives each match a wrapper sharing one TrainingSequence,
 * plus draggable options wired to the drag and tap handlers. Dropping on a slot fills it and a
 * slot's clear request empties it. Each of these changes runs Refresh, which rebuilds Effects,
 * refreshes the wrappers, raises SequenceUpdated and re-notifies the computed bindings.
 * StartTraining passes the sequence to SequenceReady listeners, and the popup handlers keep at
 * most one popup open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalraLio.MyGym.Career.Views.UI.Components;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Modules.Career.Config;
using GalraLio.MyGym.Modules.Career.Persons.Training;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.Shared.Views.UI;
using UnityEngine;
using UnityEngine.Assertions;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Career.Views.UI.Windows
{
    [Binding]
    public class CustomTrainingView : strange.extensions.mediation.impl.View, INotifyPropertyChanged
    {
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }
        [Inject]
        public ICareerEquipConfigGetter EquipConfigGetter { get; set; }

        [Inject]
        public IDateTime DateTime
        {
            get => _dateTime;
            set
            {
                if (Equals(_dateTime, value)) return;
                _dateTime = value;
                OnPropertyChanged(nameof(DateTime));
            }
        }
        
        private IDateTime _dateTime;

        /// <summary>
        /// Pooled scroll list holding one draggable entry per matched equipment; it is found in
        /// Awake and filled in Start.
        /// </summary>
        private PooledScrollRect pool;

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add => _propertyChanged += value;
            remove => _propertyChanged -= value;
        }

        [Binding]
        public event Action<TrainingSequence> SequenceUpdated;
        public event Action<TrainingSequence> SequenceReady;

        [Binding]
        public ObservableList<StatsWithAmountViewModel> Effects
        {
            get => _effects;
            private set
            {
                if (Equals(_effects, value)) return;
                _effects = value;
                OnPropertyChanged(nameof(Effects));
            }
        }

        /// <summary>
        /// These computed bindings read the current Sequence, so they update only when the Sequence
        /// setter raises their names.
        /// </summary>
        [Binding] public bool SequenceIsEmpty => Sequence.IsEmpty;
        [Binding] public int EnergyCost => Sequence.EnergyCost;
        [Binding] public string Duration => PrintHelper.ToShortTimeString(Sequence.Duration);


        [Binding]
        public bool LockScroll
        {
            get => _lockScroll;
            private set
            {
                if (_lockScroll == value) return;
                _lockScroll = value;
                OnPropertyChanged(nameof(LockScroll));
            }
        }

        private ObservableList<StatsWithAmountViewModel> _effects = new ObservableList<StatsWithAmountViewModel>();


        /// <summary>
        /// Starts true, so the scroll stays locked until Start has filled the pool and sets it to
        /// false.
        /// </summary>
        private bool _lockScroll = true;
        private TrainingSequence Sequence
        {
            get => _sequence;
            // There is no equality guard, because Refresh assigns Sequence to itself just to raise
            // these notifications.
            set
            {
                _sequence = value;
                OnPropertyChanged(nameof(SequenceIsEmpty));
                OnPropertyChanged(nameof(EnergyCost));
                OnPropertyChanged(nameof(Duration));
                OnPropertyChanged(nameof(Sequence));
            }
        }

        private TrainingSequence _sequence = new TrainingSequence();

        protected override void Awake()
        {
            base.Awake();

            pool = GetComponentInChildren<PooledScrollRect>();

            // Only active slot views below this object at Awake are subscribed, since the default
            // GetComponentsInChildren overload skips inactive ones.
            foreach (var slotView in GetComponentsInChildren<TrainingSlotView>())
            {
                slotView.ClearRequested += OnSlotClearRequested;
            }
        }

        private void OnSlotClearRequested(int place)
        {
            Sequence.CleanSlotAt(place);
            Refresh();
        }

        protected override void Start()
        {
            base.Start();
            // The sequence gets the injected clock before any slot is filled or refreshed.
            Sequence.DateTime = DateTime;
            // Keeps usable equipment of the Training subtype, one per estate type id, so several
            // owned copies of one kind give a single draggable item.
            var equips = EquipmentManager.Equipments.Values
                .Where(equipment => equipment.estateType.itemType == Data.Estate.EstateType.Subtype.Training 
                                    && equipment.isUsable)
                .DistinctBy(equipment => equipment.estateType.id)
                .ToList();
            var opts = new List<TypedDraggableOptions>();
            var list = ShoppingProvider.DefaultShop.GetItems<EquipShopItem>();
            
            // Walking the shop list makes the entry order follow the default shop, and shop items
            // with no usable owned equipment are skipped.
            foreach (var shopEquip in list)
            {
                var realEquip = equips.FirstOrDefault(equipment => shopEquip.Estate.id == equipment.estateType.id);

                if (realEquip == null)
                {
                    continue;
                }

                // Only the first exercise of the estate type is offered; First throws if the type
                // lists none.
                var exercise = realEquip.estateType.exercises.First();

                // Every wrapper points at the same Sequence object, which Refresh reuses rather
                // than replaces.
                var wrapper = new TrainingEquipmentWrapper
                {
                    Exercise = exercise,
                    Sequence = Sequence
                };
                
                wrappers.Add(wrapper);

                var trainingEquipOptions = new TypedDraggableOptions<TrainingEquipmentWrapper>
                {
                    Thing = wrapper,
                    Enabled = true,
                };
                trainingEquipOptions.Dragging += OnItemDragging;
                trainingEquipOptions.DragOver += OnItemDragOver;
                trainingEquipOptions.DragStarted += OnItemDragStarted;
                trainingEquipOptions.TouchUp += OnItemTouchUp;
                trainingEquipOptions.Tapped += OnItemTapped;
                opts.Add(trainingEquipOptions);
            }

            pool.SetOptions(opts);
            // A scroll change while the primary button is held closes all popups through
            // ResetAllPopups.
            pool.ScrollChanged += ResetAllPopups;
            Refresh();

            LockScroll = false;
        }

        private void OnItemTapped(TrainingEquipmentWrapper wrapper)
        {
            // Other popups are hidden first, so toggling leaves at most this wrapper's popup open.
            ResetPopups(wrapper);
            wrapper.SwitchPopUp?.Invoke();
        }

        private void ShowPopupOver(TrainingEquipmentWrapper wrapper)
        {
            ResetPopups();
            wrapper.ShowPopUp?.Invoke(true);
        }

        private void ResetPopups(TrainingEquipmentWrapper except = null)
        {
            foreach (var w in wrappers)
            {
                if (w == except)
                {
                    continue;
                }
                w.ShowPopUp?.Invoke(false);
            }
        }

        private void OnItemDragStarted(TrainingEquipmentWrapper wrapper)
        {
            ShowPopupOver(wrapper);
        }

        private void OnItemTouchUp(TrainingEquipmentWrapper obj)
        {
            ResetPopups();
        }

        private void OnItemDragOver(TrainingEquipmentWrapper wrapper, IUiDragGoal dragGoal)
        {
            // Drops over anything other than a training slot are ignored.
            if (!(dragGoal is TrainingSlotView trainingSlotView))
            {
                return;
            }

            // A new slot object is built for each drop and placed at the slot view's Order.
            Sequence.FillSlot(new GymExerciseTrainingSlot(wrapper.Exercise, EquipConfigGetter), trainingSlotView.Order);
            Refresh();
            // Popups are closed after the drop, because OnItemDragStarted opened one.
            ResetPopups();
        }

        private void Refresh()
        {
            // Effects are rebuilt from scratch each time; an effect worth 3 is shown as "+3".
            Effects.Clear();
            foreach (var effect in Sequence.Effects)
            {
                Effects.Add(new StatsWithAmountViewModel(effect.Type, effect.Value, prefix: "+"));
            }
            
            // Each wrapper's Refresh callback, if set, runs after the effects are rebuilt.
            wrappers.ForEach(wrapper => wrapper.Refresh?.Invoke());
            
            // Listeners get the sequence before the self-assignment below raises the binding
            // notifications.
            SequenceUpdated?.Invoke(Sequence);
            Sequence = Sequence; 
        }

        private List<TrainingEquipmentWrapper> wrappers = new List<TrainingEquipmentWrapper>();

        private void OnItemDragging(IUiDragGoal dragGoal, TrainingEquipmentWrapper wrapper, Vector3 pos)
        {
            
        }

        public void ResetAllPopups()
        {
            // Popups close only while the primary mouse button is held, so scroll changes without
            // a press leave them open.
            if (Input.GetMouseButton(0))
            {
                ResetPopups();    
            }
        }

        [Binding]
        public void StartTraining()
        {
            // Hands the current sequence to SequenceReady listeners; nothing here checks whether
            // it is empty.
            SequenceReady?.Invoke(Sequence);
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
