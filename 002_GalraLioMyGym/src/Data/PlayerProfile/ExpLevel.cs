/*
 * Tracks experience against a level table and converts raw experience into a level plus a fraction
 * toward the next level. AddExp climbs levels until the ratio drops below 1. SetExp rebuilds the
 * state from either raw experience or a saved level and fraction. With autoLevelUp off, the real
 * level still advances, while Level reports a separate manual level that only LevelUpManually
 * raises; ReadyToLevelUp fires meanwhile. Events are raised through virtual On methods after the
 * state has changed.
 */
using System;

namespace GalraLio.MyGym.Data.PlayerProfile
{
	public class ExpLevel
	{
		/// <summary>
		/// Each event starts with an empty delegate, so invoking it needs no subscribers.
		/// </summary>
		public event Action<int, int> ExperienceUpdated = delegate { };

		public event Action<int> LeveledUp = delegate { };

		public event Action Updated = delegate { };

		public event Action ReadyToLevelUp = delegate { };

		private int _manuallyUpdatedLevel;
		private readonly int _maxLevel;
		private readonly bool _autoLevelUp;

		private int RealLevel { get; set; }

		private ExperienceLevels ExperienceLevels { get; }

		public int Experience { get; private set; }

		public decimal ExpFract { get; private set; }

		public float ExpFractF => (float) ExpFract;

		/// <summary>
		/// True while the computed level is ahead of the manually confirmed one.
		/// </summary>
		public bool CanLevelUp => _manuallyUpdatedLevel < RealLevel;

		/// <summary>
		/// The setter writes RealLevel even when reads return the manual level.
		/// </summary>
		public int Level
		{
			get => _autoLevelUp ? RealLevel : _manuallyUpdatedLevel;
			private set => RealLevel = value;
		}

		/// <summary>
		/// Returns -1 at the top level; otherwise returns the table value for Level + 1, where
		/// Level may be the manual level.
		/// </summary>
		public int NeedForNextLevel => Level < _maxLevel ? ExperienceLevels.ExpByLvl(Level + 1) : -1;

		public ExpLevel(int exp, decimal expFract, int level, int[] expTable, bool autoLevelUp = true, int manuallyUpdatedLevel = 0)
		{
			_autoLevelUp = autoLevelUp;
			ExperienceLevels = new ExperienceLevels(expTable);
			// Table index 0 counts as a level, so an 11-entry table gives a maximum level of 10.
			_maxLevel = expTable.Length - 1;
			SetExp(exp, expFract, level, manuallyUpdatedLevel);
		}

		public void SetExp(int exp, decimal expFract, int level, int manuallyUpdatedLevel = 0)
		{
			Experience = exp;
			ExpFract = expFract;
			Level = level;
			// A fraction of 0 or less replays exp through AddExp from zero, starting at the given
			// level. A positive fraction makes level and fraction the source and recomputes
			// experience from them.
			if (expFract <= 0)
			{
				Experience = 0;
				AddExp(exp, true);
			}
			else
			{
				Experience = 0;
				// At or past the top, for example level 10 with fraction 1 in an 11-entry table,
				// experience is pinned to the maximum.
				if (level > _maxLevel || (level == _maxLevel && expFract == 1))
				{
					SetExpToMax();
				}
				else
				{
					var expToAdd = ExperienceLevels.GetExpByLevelAndExpFraction(expFract, level);
					// Events fire only when the saved level differs from the manual level.
					AddExp(expToAdd, level != manuallyUpdatedLevel);
				}
			}

			// A manual level outside 1..level falls back to level, so with auto level-up off Level
			// starts equal to the loaded level.
			if (manuallyUpdatedLevel > 0 && manuallyUpdatedLevel <= level)
			{
				_manuallyUpdatedLevel = manuallyUpdatedLevel;
			}
			else
			{
				_manuallyUpdatedLevel = level;
			}
		}

		public void AddExp(int toAdd, bool fireEvent = true)
		{
			var expPrev = Experience;
			var maxExperience = ExperienceLevels.MaxExp;
			var expCurrent = Experience + toAdd;
			// Reaching MaxExp goes straight to SetExpToMax, which fires its events even when
			// fireEvent is false.
			if (expCurrent >= maxExperience)
			{
				SetExpToMax();
				return;
			}

			var levelPrev = Level;
			// Starts one below the current level so the first pass tests that level. It then
			// climbs while GetExpRatio returns 1 or more, and the first ratio under 1 becomes
			// ExpFract. The level never goes down here.
			var levelCurrent = Level - 1;
			decimal expRatio;
			do
			{
				levelCurrent++;
				expRatio = ExperienceLevels.GetExpRatio(expCurrent, levelCurrent);
			} while (expRatio >= 1);

			Experience = expCurrent;
			Level = levelCurrent;
			ExpFract = expRatio;
			if (fireEvent)
			{
				FireEvents(toAdd, expPrev, levelPrev);
			}
		}

		private void SetExpToMax()
		{
			var expPrev = Experience;
			var levelPrev = Level;
			Experience = ExperienceLevels.MaxExp;
			Level = _maxLevel;
			ExpFract = 1.0m;
			// The added amount is the distance to MaxExp, which is 0 when already at the maximum,
			// so only level-based events can fire then.
			FireEvents(Experience - expPrev, expPrev, levelPrev);
		}

		private void FireEvents(int added, int prevExp, int prevLevel)
		{
			if (prevExp != Experience)
			{
				OnExperienceUpdated(Experience, added);
			}

			// Compares against RealLevel, so with manual levelling a level gain raises
			// ReadyToLevelUp instead of LeveledUp.
			if (prevLevel != RealLevel)
			{
				if (_autoLevelUp)
				{
					OnLeveledUp(Level);
				}
				else
				{
					OnReadyToLevelUp();
				}
			}

			// Compares against Level, which is the manual level when auto level-up is off.
			if (prevExp != Experience || prevLevel != Level)
			{
				OnUpdated();
			}
		}

		public (int Experience, decimal ExpFract, int Level) GetAll()
		{
			return (Experience, ExpFract, Level);
		}

		/// <summary>
		/// With auto level-up off, the fourth item is the manual level; with it on, both level
		/// items are RealLevel.
		/// </summary>
		public (int Experience, decimal ExpFract, int RealLevel, int ManualLevel) GetAllWithManual()
		{
			return (Experience, ExpFract, RealLevel, Level);
		}

		protected virtual void OnExperienceUpdated(int current, int diff)
		{
			ExperienceUpdated?.Invoke(current, diff);
		}

		protected virtual void OnLeveledUp(int current)
		{
			LeveledUp?.Invoke(current);
		}

		protected virtual void OnUpdated()
		{
			Updated?.Invoke();
		}

		protected virtual void OnReadyToLevelUp()
		{
			ReadyToLevelUp?.Invoke();
		}

		/// <summary>
		/// Raises the manual level by one per call, so several calls are needed when the real level
		/// is more than one ahead.
		/// </summary>
		public void LevelUpManually()
		{
			if (!CanLevelUp)
			{
				return;
			}

			_manuallyUpdatedLevel++;
			OnLeveledUp(_manuallyUpdatedLevel);
			OnUpdated();
		}
	}
}
