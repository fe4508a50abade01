using System;

namespace GalraLio.Shared.Utils
{
    /// <summary>
    /// A growing value with levels: Limits are the ascending values at which the next level is
    /// reached, so with Limits {24, 60, 114} values 0..23 are level 1, 24..59 level 2 and 114 and
    /// more level 4 (the last). With StripOnLevelUp an addition that reaches the next limit stops
    /// there, so one addition gains at most one level and the rest is dropped (and the value stays
    /// at the last limit once it is reached).
    /// </summary>
    public class LeveledValue
    {
        public struct Bounds
        {
            public int Min;
            public int Max;

            public int Delta => Max - Min;
        }

        public LeveledValue(int value, int[] limits)
        {
            Limits = limits ?? new int[0];
            Value = Math.Max(0, value);
        }

        /// <summary>Raised with the new level for each level gained by a notifying change.</summary>
        public event Action<int> LevelUp;

        public bool StripOnLevelUp { get; set; }

        public int[] Limits { get; }

        public int Value { get; private set; }

        public int Level
        {
            get
            {
                var level = 1;
                while (level - 1 < Limits.Length && Value >= Limits[level - 1]) level++;
                return level;
            }
        }

        /// <summary>
        /// The values between which the current level lies; at the last level, those of the level
        /// before it, so progress there reads as complete.
        /// </summary>
        public Bounds CurrentBounds
        {
            get
            {
                if (Limits.Length == 0) return new Bounds { Min = 0, Max = Math.Max(Value, 1) };
                var index = Math.Min(Level - 1, Limits.Length - 1);
                return new Bounds { Min = index > 0 ? Limits[index - 1] : 0, Max = Limits[index] };
            }
        }

        public int CurrentLevelValue => Math.Min(Value, CurrentBounds.Max) - CurrentBounds.Min;

        public int NeedForNextLevel => CurrentBounds.Delta;

        public void AddValue(int amount, bool notify)
        {
            var target = Value + Math.Max(0, amount);
            if (StripOnLevelUp && Limits.Length > 0)
            {
                target = Math.Min(target, Limits[Math.Min(Level - 1, Limits.Length - 1)]);
            }
            SetValue(target, notify);
        }

        public void SubtractValue(int amount)
        {
            Value = Math.Max(0, Value - Math.Max(0, amount));
        }

        /// <summary>
        /// Sets the value; with isDirectSetup the levels gained raise LevelUp, otherwise (e.g.
        /// when restoring a save) the change is silent.
        /// </summary>
        public void SetValue(int value, bool isDirectSetup)
        {
            var before = Level;
            Value = Math.Max(0, value);
            if (!isDirectSetup) return;
            for (var level = before + 1; level <= Level; level++)
            {
                LevelUp?.Invoke(level);
            }
        }
    }
}
