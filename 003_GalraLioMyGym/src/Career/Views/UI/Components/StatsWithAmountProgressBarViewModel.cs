/*
 * Exposes, for data binding, a required exercise stat level as two bar fractions and a color, each
 * level divided by 10. The constructor fills both bars with the required amount. CompareWith then
 * reads the careerist's stat of the same type and sets the color and which bar shows the larger
 * level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityWeld.Binding;

using GalraLio.MyGym.Data;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.View.UI.UnlockWindow;

namespace GalraLio.MyGym.Career.Views.UI.Components
{
	[Binding]
	public class StatsWithAmountProgressBarViewModel : StatsWithAmountViewModel
	{
		private float _progressBar;
		private float _additionalProgressBar;
		private Color _progressBarColor;

		/// <summary>
		/// There is no clamping, so a level of 12 gives 1.2.
		/// </summary>
		private const int Max = 10;

		public StatsWithAmountProgressBarViewModel(ExerciseType type, int amount, bool bigIcons = false, string prefix = "") : base(type, amount, bigIcons, prefix)
		{
			ProgressBar = AdditionalProgressBar = CalculateValue(Value);
		}

		[Binding]
		public float ProgressBar
		{
			get => _progressBar;
			private set
			{
				// This is an exact float comparison, and an unchanged value raises no change
				// notification.
				if (_progressBar == value) return;
				_progressBar = value;
				OnPropertyChanged("ProgressBar");
			}
		}

		[Binding]
		public float AdditionalProgressBar
		{
			get => _additionalProgressBar;
			private set
			{
				if (_additionalProgressBar == value) return;
				_additionalProgressBar = value;
				OnPropertyChanged("AdditionalProgressBar");
			}
		}

		[Binding]
		public Color ProgressBarColor
		{
			get => _progressBarColor;
			private set
			{
				if (EqualityComparer<Color>.Default.Equals(_progressBarColor, value)) return;
				_progressBarColor = value;
				OnPropertyChanged("ProgressBarColor");
			}
		}
		
		private float CalculateValue(int value)
		{
			return (float)value / Max;
		}

		public override void CompareWith(Careerist careerist, ColorTriad requirementsColors)
		{
			base.CompareWith(careerist, requirementsColors);
			
			// First throws if the careerist has no stat of this Type.
			var stat = careerist.Stats.First(e => e.Type == Type);
			var statCurrentValue = stat.LeveledValue.Level;
			
			// Example: required 6 and current 4 give the not-enough color, ProgressBar 0.6 and
			// AdditionalProgressBar 0.4, while current 8 gives 0.8 and 0.6.
			if (statCurrentValue >= Value)
			{
				ProgressBarColor = requirementsColors.EnoughColor;
				ProgressBar = CalculateValue(statCurrentValue);
				AdditionalProgressBar = CalculateValue(Value);
			}
			else
			{
				ProgressBarColor = requirementsColors.NotEnoughColor;
				ProgressBar = CalculateValue(Value);
				AdditionalProgressBar = CalculateValue(statCurrentValue);
			}
		}
		
	}
}
