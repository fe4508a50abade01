/*
 * Formats durations and currency amounts for display, passing the numbers into localized templates
 * looked up by key through Loc.Get.
 */
using System;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View {
    public static class PrintHelper {
    	
	    public static string GetTimeString(float seconds)
	    {
	        return GetTimeString(TimeSpan.FromSeconds(seconds));
	    }
	    
	    /// <summary>
	    /// Picks the largest unit whose total is at least one. It pairs that whole total with the
	    /// remainder of the next unit, padded to two digits. For example, 3725 s gives "timerHours"
	    /// with "1" and "02". Anything under a minute shows seconds alone.
	    /// </summary>
	    public static string GetTimeString(this TimeSpan ts)
	    {
	        if (ts.TotalDays >= 1)
	        {
	            return Loc.Get("timerDays", ((int) ts.TotalDays).ToString("0"), ts.Hours.ToString("00"));
	        }
	        else if (ts.TotalHours >= 1)
	        {
	            return Loc.Get("timerHours", ((int) ts.TotalHours).ToString("0"), ts.Minutes.ToString("00"));
	        }
	        else if (ts.TotalMinutes >= 1)
	        {
	            return Loc.Get("timerMinutes", ((int) ts.TotalMinutes).ToString("0"), ts.Seconds.ToString("00"));
	        }
	        else
	        {
	            return Loc.Get("timerSeconds", (ts.Seconds).ToString("0"));
	        }
	    }
	    
	    /// <summary>
	    /// Builds two short parts, so 90061 s gives 1 day plus 1 hour. Durations under one second
	    /// return an empty string.
	    /// </summary>
	    public static string ToShortTimeString(this TimeSpan duration)
	    {
	        if (duration.TotalDays >= 1) {
	            return Loc.Get("timeShortDays", duration.Days) + Loc.Get("timeShortHours", duration.Hours);
	        } else if (duration.TotalHours >= 1) {
	            return Loc.Get("timeShortHours", duration.Hours) + Loc.Get("timeShortMinutes", duration.Minutes);
	        } else if (duration.TotalMinutes >= 1) {
	            return Loc.Get("timeShortMinutes", duration.Minutes) + Loc.Get("timeShortSeconds", duration.Seconds);
	        } else if (duration.TotalSeconds >= 1) {
	            return Loc.Get("timeShortSeconds", duration.Seconds);
	        }

	        return string.Empty;
	    }

        public static string FormatCurrencyAmount(int value) {
            // Trim removes the spaces left by unfilled # placeholders, so 1234567 becomes "1 234
            // 567". Zero is handled separately because no placeholder would print its digit.
            return value == 0 ? "0" : value.ToString("## ### ###").Trim();
        }

	}
}
