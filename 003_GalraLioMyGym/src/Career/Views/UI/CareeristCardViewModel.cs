/*
 * Shows one careerist as a bindable card, keeps it in step with game signals, and lets the player
 * open a details window or dismiss the card. Start subscribes TryUpdate to the stats-changed and
 * careerist-update signals, and OnDestroy removes it. TryUpdate refreshes the bound
 * CareeristViewModel only when the signal carries the model this card displays. OpenDetails sends
 * an injected window request carrying that model, and Close deselects the persona selection.
 */
using System;
using System.ComponentModel;
using GalraLio.MyGym.Career.Views.UI.Components;
using GalraLio.MyGym.Career.Views.UI.Windows;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Modules.Career;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.UnlockWindow;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityWeld.Binding;
using Object = System.Object;

namespace GalraLio.MyGym.Career.Views.UI
{
    [Binding]
    public class CareeristCardViewModel : strange.extensions.mediation.impl.View, INotifyPropertyChanged
    {
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        [Inject]
        public CareeristStatsChanged StatsChanged { get; set; }
        [Inject]
        public CareeristUpdate CareeristUpdate { get; set; }

        [Binding]
        public CareeristViewModel Careerist
        {
            get => _careerist;
            private set
            {
                // The equality guard skips the notification when the same view model is assigned
                // again, so bindings are not refreshed for nothing.
                if (Equals(_careerist, value)) return;
                _careerist = value;
                OnPropertyChanged(nameof(Careerist));
            }
        }

        [Inject]
        public ISelector Selector
        {
            get => _selector;
            set
            {
                if (Equals(_selector, value)) return;
                _selector = value;
                OnPropertyChanged(nameof(Selector));
            }
        }
        
        private ISelector _selector;
        private CareeristViewModel _careerist = new CareeristViewModel();

        /// <summary>
        /// Backing delegate for the explicit PropertyChanged accessors, kept out of serialization;
        /// OnPropertyChanged invokes it.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add => _propertyChanged += value;
            remove => _propertyChanged -= value;
        }

        [Binding]
        public void OpenDetails()
        {
            WindowWithOptionsRequest.Dispatch(new CareeristWindowType(),
                new CareeristWindowOptions
                {
                    Careerist = Careerist.Model
                });
        }

        [Binding]
        public void Close()
        {
            Selector.Deselect(new PersonaSelectionType());
        }

        protected override void Start()
        {
            base.Start();
            
            StatsChanged.AddListener(TryUpdate);
            CareeristUpdate.AddListener(TryUpdate);
        }

        private void TryUpdate(Careerist careerist)
        {
            // The signals can carry any careerist, so only the one matching this card's model is
            // handled and the rest return early.
            if (careerist != Careerist.Model)
            {
                return;
            }
            
            // Refresh runs first, then the training effects are taken from the signalled
            // careerist's current state.
            Careerist.Refresh();
            Careerist.SetTrainingEffects(careerist.GetCurrentTrainingEffects());
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            // Because removal is null-conditional, a view destroyed before its signals were
            // injected skips unsubscribing instead of throwing.
            StatsChanged?.RemoveListener(TryUpdate);
            CareeristUpdate?.RemoveListener(TryUpdate);
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
