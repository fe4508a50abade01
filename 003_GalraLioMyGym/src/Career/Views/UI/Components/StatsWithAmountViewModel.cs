/*
 * Pairs a stat icon with a text amount for one exercise type. The text is either a plain prefixed
 * number or, after CompareWith, a coloured "current level/required" requirement. AmountValue is
 * the only source for the bound Amount, and its setter notifies both names.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Modules.Career.Persons;
using static GalraLio.MyGym.View.UI.Icons;
using GalraLio.MyGym.View.UI.UnlockWindow;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Career.Views.UI.Components
{
    [Binding]
    public class StatsWithAmountViewModel : IconWithAmountViewModel, INotifyPropertyChanged
    {
        [Binding] public override string Amount => AmountValue;
        [Binding] public override Sprite Icon { get; }

        private string AmountValue
        {
            get => _amountValue;
            set
            {
                // Assigning the same text again raises no notifications.
                if (string.Equals(_amountValue, value)) return;
                _amountValue = value;
                // Amount has no setter of its own and reads AmountValue, so bindings on Amount
                // must be notified here.
                OnPropertyChanged(nameof(Amount));
                OnPropertyChanged(nameof(AmountValue));
            }
        }
        
        protected ExerciseType Type;
        protected readonly int Value;
        private string _amountValue;

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add => _propertyChanged += value;
            remove => _propertyChanged -= value;
        }
        
        public StatsWithAmountViewModel(ExerciseType type, int amount, bool bigIcons = false, string prefix = "")
        {
            Type = type;
            Value = amount;
            // With prefix "+" and amount 5 the text becomes "+5"; the default empty prefix leaves
            // just "5".
            AmountValue = $"{prefix}{amount}";
            
            Icon = GalraLio.MyGym.View.UI.Icons.Stats.GetStatIcon(type, bigIcons);
        }
        
        public virtual void CompareWith(Careerist careerist, ColorTriad requirementsColors)
        {
            // First throws if the careerist has no stat of this type.
            var stats = careerist.Stats.First(careeristStat => careeristStat.Type == Type);
            
            // A requirement counts as met at equality: level 5 against Value 5 uses EnoughColor,
            // and level 3 against 5 uses NotEnoughColor.
            Color color = stats.LeveledValue.Level >= Value
                ? requirementsColors.EnoughColor
                : requirementsColors.NotEnoughColor;
            
            // The Unity rich-text tag colours only the current level, so level 3 against Value 5
            // shows a coloured 3 followed by "/5".
            AmountValue = $"<color={color.ToRGBHex()}>{stats.LeveledValue.Level}</color>/{Value}";
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
