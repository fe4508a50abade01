using System;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Core.Utils
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// The time in its largest whole unit only, rounded up so a running countdown never shows
        /// less than is left: 5 h 10 min prints as 6 hours, 40 s as 40 seconds. Uses the short
        /// unit texts of PrintHelper.ToShortTimeString ("timeShortHours", ...).
        /// </summary>
        public static string PrintTimeRounded(this TimeSpan time)
        {
            if (time.TotalDays > 1) return Loc.Get("timeShortDays", (int) Math.Ceiling(time.TotalDays));
            if (time.TotalHours > 1) return Loc.Get("timeShortHours", (int) Math.Ceiling(time.TotalHours));
            if (time.TotalMinutes > 1) return Loc.Get("timeShortMinutes", (int) Math.Ceiling(time.TotalMinutes));
            return Loc.Get("timeShortSeconds", (int) Math.Ceiling(Math.Max(0, time.TotalSeconds)));
        }
    }
}
