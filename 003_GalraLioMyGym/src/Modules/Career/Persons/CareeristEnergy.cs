/*
 * Auto-restoring energy whose ceiling is read from the config's per-level table at experience
 * level minus one. The constructor passes that entry as both of its first two base arguments, with
 * the restore interval in seconds from config, then subscribes to LeveledUp. Each level-up calls
 * UpdateMaximum with the entry for the current level, clamped to the last entry.
 */
using System.Linq;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Modules.Career.Config;
using GalraLio.Shared.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Career.Persons
{
	/// <summary>
	/// Защищеное авторестор значение. Обновляет свое максимальное значение при увеличении уровня игрока.
	/// </summary>
	public sealed class CareeristEnergy : AutoRestoringValue
	{
		private readonly ExpLevel _experience;
		private readonly CareerConfig _config;

		public CareeristEnergy(ExpLevel experience, CareerConfig config, IDateTime dateTime)
			: base(ByIndexOrBoundary(config.Energy.CareeristEnergyValues, experience.Level - 1), ByIndexOrBoundary(config.Energy.CareeristEnergyValues, experience.Level - 1),
				   System.TimeSpan.FromSeconds(config.Energy.RestoreEnergySeconds))
		{
			_experience = experience;
			_config = config;
			_experience.LeveledUp += OnLevelUp;
			DateTime = dateTime;
		}

		/// <summary>
		/// Когда уровень игрока меняется, мы модифицируем максмальное значение сабиджи
		/// </summary>
		public void OnLevelUp( int level )
		{
			int[] energy = _config.Energy.CareeristEnergyValues;
			UpdateMaximum(_experience.Level > energy.Length 
				              ? energy.Last()
				              : energy[ Mathf.Max( _experience.Level - 1, 0 ) ],
			              true);
		}

		/// <summary>
		/// Clamps the index to the table's ends: with 5 entries, index -1 gives entry 0 and index 7
		/// gives entry 4; an empty table throws.
		/// </summary>
		private static int ByIndexOrBoundary( int[] array, int index )
		{
			if( index >= 0 && index < array.Length )
			{
				return array[index];
			}
			return index < 0 ? array[0] : array[array.Length -1];
		}
	}
}
