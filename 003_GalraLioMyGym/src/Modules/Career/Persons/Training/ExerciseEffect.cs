using System;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Modules.Career.Persons.Training
{
	/// <summary>
	/// Модификатор в тренировке карьеристов.
	/// Пример: Power +10;
	/// </summary>
	public class ExerciseEffect
	{
		/// <summary>
		/// Тип эффекта = тип характеристики
		/// </summary>
		public ExerciseType Type { get; set; }
			
		/// <summary>
		/// Количество изменения характеристики
		/// </summary>
		public int Value { get; set; }
		
		public ExerciseEffect( ExerciseType type, int value )
		{
			Type = type;
			Value = value;
		}

		/// <summary>
		/// Попытка объединить эффекты через сложение
		/// </summary>
		public bool TryCombineWith( ExerciseEffect another )
		{
			// Only effects of the same type merge. For example, Power +10 combined with Power +5
			// becomes Power +15, and the other effect is left unchanged.
			if( another.Type == Type )
			{
				Value += another.Value;
				return true;
			}
			
			return false;
		}
	}
}
