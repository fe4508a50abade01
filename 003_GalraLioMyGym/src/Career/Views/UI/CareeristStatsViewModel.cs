/*
 * Formats one careerist stat for UI binding and can preview extra training gain on top of it. The
 * constructor builds the progress text at once, and SetAdditionalValue stores a preview amount and
 * then rebuilds that text. ValueProgress, Level, Value and Limits read the wrapped stat on every
 * get and raise no notifications of their own, so showing a changed stat needs a fresh instance.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Modules.Career.Persons;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Career.Views.UI
{
	[Binding]
	public class CareeristStatsViewModel : INotifyPropertyChanged
	{
		[Binding]
		public float ValueProgress => stat.Progress;

		[Binding]
		public int Level => stat.LeveledValue.Level;

		[Binding]
		public int Value => stat.LeveledValue.Value;

		[Binding]
		public string Progress
		{
			get => progress;
			private set
			{
				if (string.Equals(progress, value))
					return;

				progress = value;
				OnPropertyChanged();
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string progress;

		public int[] Limits => stat.LeveledValue.Limits;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int additionalValue;
		private readonly CareeristStat stat;

		public event PropertyChangedEventHandler PropertyChanged;

		private int AdditionalValue
		{
			get => additionalValue;
			set
			{
				if (additionalValue == value)
					return;

				additionalValue = value;
				OnPropertyChanged();
			}
		}

		public CareeristStatsViewModel(CareeristStat stat)
		{
			this.stat = stat;
			RefreshProgress();
		}

		/// <summary>
		/// Placeholder for slots with no real stat: a zero-valued Arms stat.
		/// </summary>
		public static CareeristStatsViewModel NullValue()
		{
			return new CareeristStatsViewModel(new CareeristStat(ExerciseType.Arms, 0, 0));
		}

		public void SetAdditionalValue(int value)
		{
			AdditionalValue = value;
			RefreshProgress();
		}

		/// <summary>
		/// With no preview, the whole fraction is white. With a preview, the numerator is the
		/// current value plus the preview, capped at the next-level requirement, and sits outside
		/// the white tag. Example: current 3 and need 10 with preview 4 gives 7/10, and preview 20
		/// gives 10/10.
		/// </summary>
		private void RefreshProgress()
		{
			var leveledValue = stat.LeveledValue;
			
			if (AdditionalValue == 0)
			{
				Progress = $"<color=#ffffff>{leveledValue.CurrentLevelValue}/{leveledValue.NeedForNextLevel}</color>";
				return;
			}
			
			var additionalValue = Math.Min(
				leveledValue.NeedForNextLevel,
				leveledValue.CurrentLevelValue + AdditionalValue
			);
			Progress = $"{additionalValue}<color=#ffffff>/{leveledValue.NeedForNextLevel}</color>";
		}

		public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
