using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Modules.Career.Config;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Career.Persons.Training
{
	/// <summary>
	/// Модель тренировки на текущий день.
	/// </summary>
	public class TrainingSequence
	{
		private const int SecondsPerExercise = 30;

		/// <summary>
		/// Слоты программы
		/// </summary>
		private TrainingSequenceSlot[] slots = new TrainingSequenceSlot[4];
		
		/// <summary>
		/// Время окончания тренировки
		/// </summary>
		private DateTime endTime;

		public IDateTime DateTime { get; set; }
		
		/// <summary>
		/// Коллекция модификаторов
		/// </summary>
		public List<ExerciseEffect> Effects { get; private set; } = new List<ExerciseEffect>();
		
		public event Action<bool> Complete;
		public event Action<bool> PartSwitched;
		
		/// <summary>
		/// Есть ли упражнения в программе
		/// </summary>
		/// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
		public bool IsEmpty => !NonEmptySlots.Any();

		/// <summary>
		/// Стоимость программы в энергии
		/// </summary>
		/// <value>The energy cost.</value>
		public int EnergyCost => NonEmptySlots.Sum(slot => slot.EnergyCost);

		/// <summary>
		/// The sum of the non-empty slots' minutes. For example, slots of 10 and 20 minutes give 30
		/// minutes.
		/// </summary>
		public TimeSpan Duration => TimeSpan.FromMinutes( NonEmptySlots.Sum( slot => slot.DurationMinutes ) );

		public TimeSpan TimeLeft => endTime - DateTime.UtcNow;
		
        /// <summary>
		/// Выведение отсортированного листа непустых слотов из прогарммы
		/// </summary>
        private IEnumerable<TrainingSequenceSlot> NonEmptySlots => slots.Where(slot => slot != null).ToList();
		
		/// <summary>
		/// Закончена ли программа
		/// </summary>
		public bool IsCompleted { get; private set; }

		/// <summary>
		/// Были ли собраны награды
		/// </summary>
		public bool RewardsCollected { get; private set; }

		public TrainingSequenceSlot CurrentSlot { get; private set; }
		
		public IEnumerable<TrainingSequenceSlot> Slots => slots;

		public DateTime EndTime => endTime;

		public DateTime StartTime { get; set; }

		/// <summary>
		/// Возвращает слот по индексу (или null, если индекса нет)
		/// </summary>
		public TrainingSequenceSlot GetSlotAt( int place )
		{
			// An index past the end returns null; a negative index throws.
			if( slots.Length <= place )
				return null;
			return slots[place];
		}
		
		
		//обновление слотов
		/// <summary>
		/// Выведение занятых тренажерами слотов из прогарммы
		/// </summary>
		public List<EstateType> GetOccupiedEquipments()
		{
			return NonEmptySlots.Select(slot => slot.GetOccupiedEquipment())
					.Where(type => type != null)
					.ToList();
		}

		/// <summary>
		/// Помещение нового слота на указанное место в программе 
		/// </summary>
		public void FillSlot( TrainingSequenceSlot slot, int place )
		{
			slots[place] = slot;
			// Effects are rebuilt from scratch after every slot change.
			RecalculateTraining();
		}

		/// <summary>
		/// Обнуление выбранного слота 
		/// </summary>
		public void CleanSlotAt( int place )
		{
			FillSlot( null, place );
		}
		
		public void CollectRewards( IRewarder rewarder, GalraLio.MyGym.Modules.Career.Config.CareerConfig config )
		{
			rewarder.GiveRewards( new Logic.Rewards.Reward[] {new ExpReward( config.General.TrainingSequenceExpReward )} );
			RewardsCollected = true;
		}
		
		/// <summary>
		/// Переподсчет характеристик из-за модификации программы
		/// </summary>
		private void RecalculateTraining()
		{
			Effects = new List<ExerciseEffect>();
			foreach( TrainingSequenceSlot slot in NonEmptySlots )
			{
				ExerciseEffect effect = slot.GetEffect();
				// Any stops at the first effect that merged, so each type appears only once in
				// Effects.
				if( Effects.Any( exerciseEffect => exerciseEffect.TryCombineWith( effect ) ) )
				{
					continue;
				}

				Effects.Add( effect );
			}
		}
		
		/// <summary>
		/// Получение слота под текущее упражнение, в зависимости от времени
		/// </summary>
		/// <param name="time">Time.</param>
		private TrainingSequenceSlot GetSlotAtTime( DateTime time )
		{	
			// Every slot gets an equal share of the total time, whatever its own minutes. For
			// example, 4 slots over 40 minutes with 25 minutes passed give a ratio of 2.5, which
			// is slot index 2.
			var startTime = endTime - Duration;
			double secondsPassed = (time - startTime).TotalSeconds;
			int nonEmptySlotsCount = slots.Count( slot => slot != null );
			double currentSlotRatio = secondsPassed / Duration.TotalSeconds * nonEmptySlotsCount;
			int i = Mathf.Min( (int)currentSlotRatio, nonEmptySlotsCount - 1 );
            
			// The index counts only non-empty slots, so it matches array positions only once Start
			// has removed the nulls.
			return slots[i];
		}

		/// <summary>
		/// Запуск программы. Проверка и удаление слотов, замыкание программы 
		/// </summary>
		public void Start( DateTime startTime )
		{
			StartTime = startTime;
			
			// Nulls are removed so that positions match the non-empty order. The array shrinks
			// from its initial length of 4.
			slots = slots.Where(slot => slot != null).ToArray();
			
			// The end time is fixed from the duration at start; later slot changes do not move it.
			endTime = startTime + Duration;
		}
		
		public void SpeedUp()
		{
			// Assumes at least one slot; on an empty array, slots[slots.Length-1] throws.
			for( int i = 0; i < slots.Length - 1; i++ )
			{
				slots[i].MarkAsComplete();
			}
			
			CurrentSlot = slots[slots.Length-1];
			// Ending two seconds from now lets a later Update complete the sequence.
			endTime = DateTime.UtcNow + TimeSpan.FromSeconds( 2 );
		}

		/// <summary>
		/// Обновление состояний на текущее время (оно известно в модельке Карьериста). 
		/// Переключение завершенно/текущее/предстоящее. 
		/// </summary>
		public void Update(bool immediateStart)
		{
			// Once the sequence is completed, Update does nothing more.
			if( IsCompleted )
			{
				return;
			}

			DateTime now = DateTime.UtcNow;
			
			if( now > endTime )
			{
				IsCompleted = true;
				foreach( TrainingSequenceSlot exercise in slots )
				{
					if( exercise == null )
						continue;
					exercise.MarkAsComplete();
				}

				CurrentSlot = null;
				// Complete is raised with false here.
				Complete?.Invoke( false );
			}
			else
			{
				TrainingSequenceSlot slot = GetSlotAtTime( now );
				if( slot != CurrentSlot )
				{
					// Every slot before the new current one is marked complete.
					foreach( TrainingSequenceSlot exercise in slots )
					{
						if( exercise == slot )
						{
							break;
						}

						exercise.MarkAsComplete();
					}
					
					// The previous current slot is completed before switching. PartSwitched passes
					// on immediateStart.
					CurrentSlot?.MarkAsComplete();
					CurrentSlot = slot;
					PartSwitched?.Invoke( immediateStart );
				}
			}
		}
	}
}
