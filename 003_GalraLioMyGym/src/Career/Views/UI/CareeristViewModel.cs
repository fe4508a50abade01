/*
 * Binds one careerist to the UI: experience, energy, portrait and four per-exercise stat panels,
 * plus a preview of how pending training effects would move each stat. UpdateViewWith is the entry
 * point. It sets the model, subscribes to careerist updates, rebuilds the stat panels through
 * Refresh, resolves the portrait and then applies training effects. Refresh replaces the four stat
 * view models with new instances, so preview text set on the old ones is lost until
 * SetTrainingEffects runs again. Most displayed values are computed from Model on read and are
 * re-announced only through the Model setter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Modules.Career.Persons.Training;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Actors;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Career.Views.UI
{
	[Binding]
	public class CareeristViewModel : INotifyPropertyChanged
	{
		[Inject]
		public CareeristUpdate CareeristUpdate { get; set; }
		
		[Binding]
		public bool CanStartTraining => Model?.IsAvailable ?? false;

		[Binding]
		public bool IsPerformingTrainingSequence => Model?.IsPerformingTrainingSequence ?? false; 
		
		[Binding]
		public int Level => Model?.ExpLevel.Level ?? 0;
		
		/// <summary>
		/// A non-positive requirement for the next level shows a full bar instead of a fraction. A
		/// null Model also counts as zero here.
		/// </summary>
		[Binding]
		public float ExpRatio => (Model?.ExpLevel.NeedForNextLevel ?? 0) <= 0 ? 1 : Model?.ExpLevel.ExpFractF ?? 0;

		/// <summary>
		/// Follows the same rule as ExpRatio: with no next-level requirement the text reads Max, so
		/// a view model without a careerist also shows Max.
		/// </summary>
		[Binding]
		public string ProgressString =>
			(Model?.ExpLevel.NeedForNextLevel ?? 0) > 0
				? $"{Model?.ExpLevel.Experience}/{Model?.ExpLevel.NeedForNextLevel}"
				: "Max";

		[Binding]
		public CareeristStatsViewModel Arms
		{
			get => arms;
			private set
			{
				if (Equals(arms, value))
					return;

				arms = value;
				OnPropertyChanged();
			}
		}

		[Binding]
		public CareeristStatsViewModel Legs
		{
			get => legs;
			private set
			{
				if (Equals(legs, value))
					return;

				legs = value;
				OnPropertyChanged();
			}
		}

		[Binding]
		public CareeristStatsViewModel Torso
		{
			get => torso;
			private set
			{
				if (Equals(torso, value))
					return;

				torso = value;
				OnPropertyChanged();
			}
		}

		[Binding]
		public CareeristStatsViewModel Cardio
		{
			get => cardio;
			private set
			{
				if (Equals(cardio, value))
					return;

				cardio = value;
				OnPropertyChanged();
			}
		}

		[Binding]
		public float AdditionalArms { get => additionalArms; private set
		{
			if (additionalArms == value)
				return;

			additionalArms = value;
			OnPropertyChanged();
		}}
		
		[Binding]
		public float AdditionalLegs { get => additionalLegs; private set
		{
			if (additionalLegs == value)
				return;

			additionalLegs = value;
			OnPropertyChanged();
		}}
		
		[Binding]
		public float AdditionalTorso { get => additionalTorso; private set
		{
			if (additionalTorso == value)
				return;

			additionalTorso = value;
			OnPropertyChanged();
		}}
		
		[Binding]
		public float AdditionalCardio { get => additionalCardio; private set
		{
			if (additionalCardio == value)
				return;

			additionalCardio = value;
			OnPropertyChanged();
		}}

		[Binding]
		public IPersonView Portrait
		{
			get => portrait;
			private set
			{
				if (Equals(portrait, value))
					return;

				portrait = value;
				OnPropertyChanged();
			}
		}
		
		[Binding]
		public string Name => Model?.Person.Name ?? "";
		
		[Binding]
		public int EnergyValue => Model?.Energy.Value ?? 0;
		
		[Binding]
		public float EnergyProgress => Model?.Energy.Ratio ?? 0;
		
		/// <summary>
		/// Empty unless IsRestoringEnergy holds, so paused energy shows no countdown.
		/// </summary>
		[Binding]
		public string TimeTillRestore
		{
			get
			{
				if (!IsRestoringEnergy)
					return string.Empty;
				
				var timeTillRestore = Model?.Energy.TimeTillNextRestore;
				return timeTillRestore.HasValue
					? timeTillRestore.Value.ToShortTimeString()
					: "";
			}
		}

		[Binding]
		public bool IsRestoringEnergy =>
			Model != null && !Model.Energy.IsPaused && Model.Energy.TimeTillNextRestore.HasValue;

		/// <summary>
		/// Assigning any value, even the current one, re-raises change events for every derived
		/// read-only property. Those properties compute from Model and have no backing fields that
		/// could notice a change.
		/// </summary>
		[Binding]
		public Careerist Model
		{
			get => careerist;
			set
			{
				careerist = value;
				OnPropertyChanged(nameof(CanStartTraining));
				OnPropertyChanged(nameof(IsPerformingTrainingSequence));
				OnPropertyChanged(nameof(Level));
				OnPropertyChanged(nameof(ExpRatio));
				OnPropertyChanged(nameof(ProgressString));
				OnPropertyChanged(nameof(Name));
				OnPropertyChanged(nameof(EnergyValue));
				OnPropertyChanged(nameof(EnergyProgress));
				OnPropertyChanged(nameof(TimeTillRestore));
				OnPropertyChanged(nameof(IsRestoringEnergy));
				OnPropertyChanged();
			}
		}
		
		[DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		private float additionalArms;
		
		[DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		private float additionalLegs;
		
		[DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		private float additionalTorso;
		
		[DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		private float additionalCardio;
		
		[DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		private IPersonView portrait;
		
		[DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		private Careerist careerist;

		/// <summary>
		/// Stat panels start as zero placeholders so bindings have an object before a careerist is
		/// set.
		/// </summary>
		[DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		private CareeristStatsViewModel arms = CareeristStatsViewModel.NullValue();
		
		[DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		private CareeristStatsViewModel legs = CareeristStatsViewModel.NullValue();
		
		[DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		private CareeristStatsViewModel torso = CareeristStatsViewModel.NullValue();
		
		[DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		private CareeristStatsViewModel cardio = CareeristStatsViewModel.NullValue();
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// CareeristUpdate is still null while this constructor body runs, so this path adds no
		/// update listener.
		/// </summary>
		public CareeristViewModel(Careerist model, IPersonaManager manager)
		{
			UpdateViewWith(model, manager); 
		}

		/// <summary>
		/// Refreshes only for the careerist currently shown and ignores updates about other
		/// careerists.
		/// </summary>
		private void UpdateCareeristHandler(Careerist careerist)
		{
			if (ReferenceEquals(careerist, Model))
			{
				Refresh();
			}
		}

		public CareeristViewModel() 
		{ }

		/// <summary>
		/// Requires a non-null careerist and manager, since both are dereferenced. Refresh must run
		/// before SetTrainingEffects, because the effects write their preview text into the stat
		/// view models that Refresh has just created.
		/// </summary>
		public void UpdateViewWith(Careerist careerist, IPersonaManager manager)
		{
			Model = careerist;
			CareeristUpdate?.TryAddListener(UpdateCareeristHandler);
			Refresh();
			Portrait = manager.GetView((PersonaType) careerist);
			SetTrainingEffects(careerist.GetCurrentTrainingEffects());
		}

		public void Refresh()
		{
			// Self-assignment fires the Model setter's notifications without changing the model.
			Model = Model;
			// Each call builds new instances, and CareeristStatsViewModel does not override
			// Equals, so these setters always raise PropertyChanged.
			Arms = GetStatViewModel(ExerciseType.Arms);
			Cardio = GetStatViewModel(ExerciseType.Cardio);
			Legs = GetStatViewModel(ExerciseType.Legs);
			Torso = GetStatViewModel(ExerciseType.Torso);
		}

		public void SetTrainingEffects(List<ExerciseEffect> effects)
		{
			AdditionalArms = CalculateTrainingEffect(ExerciseType.Arms, effects);
			AdditionalCardio = CalculateTrainingEffect(ExerciseType.Cardio, effects);
			AdditionalLegs = CalculateTrainingEffect(ExerciseType.Legs, effects);
			AdditionalTorso = CalculateTrainingEffect(ExerciseType.Torso, effects);
		}

		/// <summary>
		/// Falls back to a zero Arms stat when there is no model or the model has no stat of this
		/// type.
		/// </summary>
		private CareeristStatsViewModel GetStatViewModel(ExerciseType type)
		{
			var stat = Model?.Stats.FirstOrDefault(stat => stat.Type == type);

			if (stat == null)
			{
				stat = new CareeristStat(ExerciseType.Arms, 0, 0);
			}

			return new CareeristStatsViewModel(stat);
		}

		/// <summary>
		/// Simulates the gain on a copy of the displayed stat, built from its value and limits, so
		/// the real stat is left untouched. It also sets the preview text on the displayed panel.
		/// Returns the copy's progress when the level stays the same, and 1 when the gain reaches a
		/// different level, so the preview bar fills completely. Example: a stat at level 2 whose
		/// copy reaches level 3 returns 1. A null list or a missing type means a gain of 0.
		/// </summary>
		private float CalculateTrainingEffect(ExerciseType type, List<ExerciseEffect> effects)
		{
			var currentStatViewModel = GetCategoryViewModel(type, effects);
			var currentStat = new CareeristStat(type, currentStatViewModel.Value, currentStatViewModel.Limits);
			var additionalValue = effects?.FirstOrDefault(tuple => tuple.Type == type)?.Value ?? 0;
			currentStat.LeveledValue.AddValue(additionalValue, true);
			currentStatViewModel.SetAdditionalValue(additionalValue);
			return currentStatViewModel.Level == currentStat.LeveledValue.Level
				? currentStat.Progress
				: 1;
		}

		private CareeristStatsViewModel GetCategoryViewModel(ExerciseType type, List<ExerciseEffect> effects)
		{
			// Unknown types get a fresh placeholder, so their preview is written to an object
			// nothing binds to.
			return type switch
			       {
				       ExerciseType.Cardio => Cardio,
				       ExerciseType.Torso => Torso,
				       ExerciseType.Arms => Arms,
				       ExerciseType.Legs => Legs,
				       _ => CareeristStatsViewModel.NullValue()
			       };
		}

		public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
