/*
 * Models a gym careerist persona with stats, an experience level and energy. It runs either a
 * timed training sequence or a single exercise, and when that work finishes it adds the exercise
 * effects to its stats. Every state change is announced through injected signals, and most of them
 * also request a regular save. InitInternal must run first, because it creates Stats, ExpLevel and
 * Energy. After that, a sequence runs from StartTrainingSequence to FinishCurrentTraining, and a
 * single exercise runs from StartSingleExercise to FinishSingleExercise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Modules.Career.Analytics;
using GalraLio.MyGym.Modules.Career.Config;
using GalraLio.MyGym.Modules.Career.Persons.Training;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Persons.Intents;
using GalraLio.MyGym.View.UI.Windows.Dialogs;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Career.Persons
{
	public class Careerist : PersonaType
	{
		private Exercise _currentExercise;
		/// <summary>
		/// Effects shown as pending while work is in progress. The field is null until something
		/// starts, and it is reset to an empty list once the effects are applied.
		/// </summary>
		private List<ExerciseEffect> _currentTrainingEffects;

		[Inject]
		public SaveRequested SaveRequested { get; set; }

		[Inject]
		public IPlayerProfileManager PlayerProfile { get; set; }

		[Inject]
		public CareerConfig CareerConfig { get; set; }

		[Inject]
		public TrainingSequenceStarted TrainingSequenceStarted { get; set; }

		[Inject]
		public TrainingSequenceEnded TrainingSequenceEnded { get; set; }

		[Inject]
		public SingleExerciseStarted SingleExerciseStarted { get; set; }
		
		[Inject]
		public ICoroutineProvider CoroutineProvider { get; set; }
		
		[Inject]
		public IRewarder Rewarder { get; set; }

		[Inject]
		public ICareerCenter CareerCenter { get; set; }
		
		[Inject]
		public IModalDialog ModalDialog { get; set; }

		[Inject]
		public CareeristStatsChanged CareeristStatsChanged { get; set; }

		[Inject]
		public CareeristStatLevelUp CareeristStatLevelUp { get; set; }

		[Inject]
		public CareeristLevelUp CareeristLevelUp { get; set; }

		[Inject]
		public CareeristUpdate CareeristUpdate { get; set; }

		[Inject]
		public CareeristReadyToLevelUp CareeristReadyToLevelUp { get; set; }

		[Inject]
		public CareeristEnergyPurchased CareeristEnergyPurchased { get; set; }

		[Inject]
		public IDateTime DateTime { get; set; }

		public List<CareeristStat> Stats { get; internal set; }

		public CareeristEnergy Energy { get; private set; }

		public ExpLevel ExpLevel { get; internal set; }

		public TimeSpan? CurrentExerciseDuration => _currentExercise?.duration;
		public TrainingSequence TrainingSequence { get; private set; }

		/// <summary>
		/// A sequence stops counting as running once its rewards are collected, even before
		/// FinishCurrentTraining clears the reference.
		/// </summary>
		public bool IsPerformingTrainingSequence => TrainingSequence != null && !TrainingSequence.RewardsCollected;

		/// <summary>
		/// StartTrainingSequence refuses to start unless this is true, but StartSingleExercise does
		/// not check it.
		/// </summary>
		public bool IsAvailable => !IsPerformingTrainingSequence && _currentExercise == null;

		public override string TypeString => "Careerist";

		public CareeristStat GetStat(ExerciseType type)
		{
			// First throws if no stat has this type, so the stats generated from config must cover
			// every effect type used.
			return Stats.First(stat => stat.Type == type);
		}

		protected override void InitInternal()
		{
			Stats = CareerConfig.GenerateDefaultStats();
			// Each stat's own level-up event is forwarded together with the stat and this
			// careerist.
			Stats.ForEach(stat => stat.LeveledValue.LevelUp += lvl => CareeristStatLevelUp.Dispatch(stat, this));

			ExpLevel = new ExpLevel(0, decimal.Zero, 0, CareerConfig.General.CareeristExpBounds, true, 0);
			// Experience events are re-raised as careerist signals, and any experience change also
			// triggers a save.
			ExpLevel.Updated += () => CareeristUpdate.Dispatch(this);
			ExpLevel.ExperienceUpdated += (i, i1) => RequestSave();
			ExpLevel.LeveledUp += level => CareeristLevelUp.Dispatch(this);
			ExpLevel.ReadyToLevelUp += () => CareeristReadyToLevelUp.Dispatch(this);

			// Built after ExpLevel because the energy takes the level as input.
			Energy = new CareeristEnergy(ExpLevel, CareerConfig, DateTime);
		}

		public void StartTrainingSequence(TrainingSequence trainingSequence, DateTime? originalStartTime = null)
		{
			if (!IsAvailable)
				throw new Exception("Can not start training sequence - careerist is already busy");

			TrainingSequence = trainingSequence;
			TrainingSequenceStarted.Dispatch(TrainingSequence, this);

			// A passed start time keeps the original timing of a sequence that began earlier.
			DateTime startTime = originalStartTime ?? DateTime.UtcNow;
			TrainingSequence.Start(startTime);

			var timeToSkipAnimation = TimeSpan.FromSeconds(15);
			TimeSpan timePassed = DateTime.UtcNow - startTime;
			// A sequence whose start was more than 15 seconds ago skips the animation. For
			// example, if it started 20 seconds ago, the first Update receives true, while a fresh
			// start passes false.
			bool immediateStart = timePassed > timeToSkipAnimation;
			
			CoroutineProvider.StartCoroutine(TrainingCoroutine(immediateStart));
			_currentTrainingEffects = TrainingSequence.Effects;

			RequestSave();
		}

		public async Task<bool> TrySpendEnergy(int amount, string purpose, Action<bool> onShowingModalDialog = null)
		{
			int cost = amount;

			// Example: with amount 10 and Energy.Value 4, the gap is 6 and restoreCost is (int)(6
			// × EnergyRestoreCost), truncated toward zero. If the player agrees and pays, cost
			// drops to 4, which is exactly the energy available.
			int energyGap = cost - Energy.Value;
			if (energyGap > 0)
			{
				onShowingModalDialog?.Invoke(true);
				
				int restoreCost = (int) (energyGap * CareerConfig.Energy.EnergyRestoreCost);
				var price = new ItemPrice(restoreCost.Of<FitBucks>());
				bool buyMoreEnergy = await ModalDialog.AskForEnergyRestore(energyGap, price);
				// If the player declines or the money cannot be spent, the callback gets false and
				// nothing is spent. On success the callback is never called with false.
				if (!buyMoreEnergy || !PlayerProfile.SpendMoney(price, new SpendingInfo("Energy", "Energy")))
				{
					onShowingModalDialog?.Invoke(false);
					return false;
				}

				cost -= energyGap;
				CareeristEnergyPurchased.Dispatch(new CareeristEnergyPurchasedArgs {Cost = restoreCost, Need = purpose});
			}

			// The result of TrySpend is ignored, and the method reports success regardless.
			Energy.TrySpend(cost);
			return true;
		}

		private IEnumerator TrainingCoroutine(bool immediateStart)
		{
			// The loop ends once rewards are collected or the sequence is cleared. immediateStart
			// only affects the first Update.
			while (IsPerformingTrainingSequence)
			{
				TrainingSequence.Update(immediateStart);
				immediateStart = false;
				yield return new WaitForSeconds(0.5f);
			}
		}

		public override PersonIntent GenerateInitialIntent() => GetCurrentCareeristIntent();
		public override PersonIntent GetNextIntent() => GetCurrentCareeristIntent();

		/// <summary>
		/// Used for both the first and later intents, so the careerist keeps waiting until the
		/// career becomes available.
		/// </summary>
		private PersonIntent GetCurrentCareeristIntent()
		{
			if (CareerCenter.IsCareerAvailable)
				return new CareerIntent(this);

			return new WaitForCareerStartIntent();
		}
		
		public void FinishCurrentTraining()
		{
			if (TrainingSequence == null)
				return;

			// Effects are applied and the pending list is cleared before rewards are collected.
			// The reference is nulled only after the end signal, so listeners still see the
			// sequence.
			ApplyEffects(TrainingSequence.Effects, true);
			TrainingSequence.CollectRewards(Rewarder, CareerConfig);
			
			TrainingSequenceEnded.Dispatch(TrainingSequence, this);
			TrainingSequence = null;

			RequestSave();
		}

		/// <summary>
		/// Adds each effect's value to the stat of the same type, then announces the change and
		/// requests a save.
		/// </summary>
		private void ApplyEffects(IEnumerable<ExerciseEffect> effects, bool clearCurrentEffects)
		{
			foreach (ExerciseEffect effect in effects)
			{
				CareeristStat stat = GetStat(effect.Type);
				stat.Add(effect.Value);
			}

			if (clearCurrentEffects)
			{
				_currentTrainingEffects = new List<ExerciseEffect>();
			}
				

			CareeristStatsChanged.Dispatch(this);
			RequestSave();
		}

		/// <summary>
		/// The effects come from the equipment config for this exercise and are stored only as
		/// pending until FinishSingleExercise. Passing dispatchEvent false suppresses only the
		/// start signal, not the save.
		/// </summary>
		public void StartSingleExercise(Exercise exercise, bool dispatchEvent = true)
		{
			CareerEquipConfig careerEquipConfig = CareerConfig.GetEquipConfigForSingle(exercise);
			List<ExerciseEffect> exerciseEffects = CreateExerciseEffects(careerEquipConfig).ToList();

			_currentExercise = exercise;
			SetTrainingEffects(exerciseEffects);

			if (dispatchEvent)
				SingleExerciseStarted.Dispatch(this, exercise);

			RequestSave();
		}

		private void SetTrainingEffects(List<ExerciseEffect> exerciseEffects)
		{
			_currentTrainingEffects = exerciseEffects;
			CareeristStatsChanged.Dispatch(this);
		}

		public void FinishSingleExercise(Exercise exercise)
		{
			// The effects are rebuilt from config rather than taken from the pending list.
			CareerEquipConfig equipConfig = CareerConfig.GetEquipConfigForSingle(exercise);
			IEnumerable<ExerciseEffect> exerciseEffects = CreateExerciseEffects(equipConfig);
			ApplyEffects(exerciseEffects, true);
			
			_currentExercise = null;

			RequestSave();
		}

		private static IEnumerable<ExerciseEffect> CreateExerciseEffects(CareerEquipConfig careerEquipConfig)
		{
			// Each config entry becomes one effect: its key is the exercise type and its value is
			// the amount.
			return careerEquipConfig.Effects.Select(pair => new ExerciseEffect(pair.Key, pair.Value));
		}

		/// <summary>
		/// Returns the stored list itself, not a copy, and it may be null before anything has
		/// started.
		/// </summary>
		public List<ExerciseEffect> GetCurrentTrainingEffects()
		{
			return _currentTrainingEffects;
		}
		
		private void RequestSave()
		{
			SaveRequested.Dispatch(SaveType.Regular);
		}
	}

	/// <summary>
	/// These signals are raised by Careerist and instantiated through the Strange framework.
	/// </summary>
	[StrangelyInstantiated]
	public class TrainingSequenceStarted : Signal<TrainingSequence, Careerist>
	{
	}

	[StrangelyInstantiated]
	public class TrainingSequenceEnded : Signal<TrainingSequence, Careerist>
	{
	}

	[StrangelyInstantiated]
	public class SingleExerciseStarted : Signal<Careerist, Exercise>
	{
	}

	[StrangelyInstantiated]
	public class CareeristStatsChanged : Signal<Careerist>
	{
	}

	[StrangelyInstantiated]
	public class CareeristLevelUp : Signal<Careerist>
	{
	}

	[StrangelyInstantiated]
	public class CareeristUpdate : Signal<Careerist>
	{
	}

	[StrangelyInstantiated]
	public class CareeristReadyToLevelUp : Signal<Careerist>
	{
	}

	/// <summary>
	/// Dispatched from each stat's LevelUp handler, which is attached in InitInternal.
	/// </summary>
	[StrangelyInstantiated]
	public class CareeristStatLevelUp : Signal<CareeristStat, Careerist>
	{
	}
}
