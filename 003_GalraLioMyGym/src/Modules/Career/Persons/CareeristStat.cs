/*
 * Pairs an exercise type with a leveled value created with StripOnLevelUp set, and exposes add,
 * subtract and a progress ratio within the current bounds.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.Shared.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Career.Persons
{
	/// <summary>
	/// Характеристика Карьериста
	/// </summary>
	public class CareeristStat
	{
		/// <summary>
		/// Тип характеристики
		/// </summary>
		public ExerciseType Type { get; set; }
		
		/// <summary>
		/// Значение характеристики (включая левелинг)
		/// </summary>
		public LeveledValue LeveledValue { get; set; }
				
		//progress bar
		public float Progress => ((float)LeveledValue.Value - LeveledValue.CurrentBounds.Min) / LeveledValue.CurrentBounds.Delta;

		/// <summary>
		/// The starting value and the level thresholds go straight to LeveledValue; params lets
		/// callers list the thresholds inline.
		/// </summary>
		public CareeristStat(ExerciseType type, int value, params int[] levels)
		{
			Type = type;
			LeveledValue = new LeveledValue(value, levels) { StripOnLevelUp = true };
		}

		//сложение/вычитание
		public void Add(int value)
		{
			LeveledValue.AddValue(value, true);
		}
		
		public void Subtract(int value)
		{
			LeveledValue.SubtractValue(value);
		}
	}
}
