using System;
using GalraLio.MyGym;

namespace GalraLio.Shared.Utils
{
    /// <summary>
    /// A value that refills by one point each RestorePeriod of real time (read from DateTime,
    /// the clock itself when unset) until it reaches Maximum. While paused no time counts toward
    /// the next point.
    /// </summary>
    public class AutoRestoringValue
    {
        private int value;
        /// <summary>When the point being restored started to count; null while full.</summary>
        private DateTime? restoreStart;
        private DateTime? pausedAt;

        public AutoRestoringValue(int value, int maximum, TimeSpan restorePeriod)
        {
            Maximum = maximum;
            RestorePeriod = restorePeriod;
            this.value = Math.Min(value, maximum);
            if (this.value < maximum) restoreStart = Now;
        }

        public IDateTime DateTime { get; set; }

        public int Maximum { get; private set; }

        public TimeSpan RestorePeriod { get; set; }

        public bool IsPaused => pausedAt.HasValue;

        public int Value
        {
            get
            {
                Restore();
                return value;
            }
        }

        public float Ratio => Maximum > 0 ? (float) Value / Maximum : 0f;

        /// <summary>Time until the next point comes; null when full.</summary>
        public TimeSpan? TimeTillNextRestore
        {
            get
            {
                Restore();
                if (restoreStart == null) return null;
                return restoreStart.Value + RestorePeriod - (pausedAt ?? Now);
            }
        }

        /// <summary>Spends the amount if there is that much; false (and nothing spent) otherwise.</summary>
        public bool TrySpend(int amount)
        {
            Restore();
            if (amount > value) return false;
            value -= amount;
            if (restoreStart == null && value < Maximum) restoreStart = pausedAt ?? Now;
            return true;
        }

        public void FullRestore()
        {
            value = Math.Max(value, Maximum);
            restoreStart = null;
        }

        /// <summary>
        /// Sets a new maximum; with fill the value becomes that maximum, otherwise it is kept but
        /// not above it.
        /// </summary>
        public void UpdateMaximum(int maximum, bool fill)
        {
            Restore();
            Maximum = maximum;
            value = fill ? maximum : Math.Min(value, maximum);
            if (value >= Maximum) restoreStart = null;
            else if (restoreStart == null) restoreStart = pausedAt ?? Now;
        }

        public void Pause()
        {
            Restore();
            if (!IsPaused) pausedAt = Now;
        }

        public void Unpause()
        {
            if (!IsPaused) return;
            if (restoreStart != null) restoreStart += Now - pausedAt.Value;
            pausedAt = null;
        }

        /// <summary>The state AutoRestoringValueSerialized saves and restores.</summary>
        internal (int value, DateTime? restoreStart, DateTime? pausedAt) State
        {
            get
            {
                Restore();
                return (value, restoreStart, pausedAt);
            }
            set
            {
                this.value = Math.Min(value.value, Maximum);
                restoreStart = this.value < Maximum ? value.restoreStart ?? Now : (DateTime?) null;
                pausedAt = value.pausedAt;
            }
        }

        private DateTime Now => DateTime?.UtcNow ?? System.DateTime.UtcNow;

        private void Restore()
        {
            if (restoreStart == null || IsPaused || RestorePeriod <= TimeSpan.Zero) return;
            var points = (int) ((Now - restoreStart.Value).Ticks / RestorePeriod.Ticks);
            if (points <= 0) return;
            value = Math.Min(Maximum, value + points);
            restoreStart = value < Maximum ? restoreStart.Value + TimeSpan.FromTicks(RestorePeriod.Ticks * points) : (DateTime?) null;
        }
    }
}
