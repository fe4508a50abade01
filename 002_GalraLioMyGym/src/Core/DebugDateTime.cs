/*
 * An IDateTime whose Now and UtcNow stay fixed at the values last set by Init.
 */
using System;
using GalraLio.MyGym.Core.Strange.Entities;

namespace GalraLio.MyGym.Core
{
	public class DebugDateTime : IDateTime
	{
		public DateTime Now { get; private set; }
		public DateTime UtcNow { get; private set; }
		public DateTime MinValue => DateTime.MinValue;
		public DateTime MaxValue => DateTime.MaxValue;

		/// <summary>
		/// Treats time as wall-clock time in timeZone, so 12:00 in a UTC+2 zone gives UtcNow 10:00
		/// while Now stays 12:00.
		/// </summary>
		public void Init(DateTime time, TimeZoneInfo timeZone)
		{
			// ConvertTimeToUtc throws when a Local or Utc kind disagrees with the source zone, so
			// the kind is cleared first.
			var timeToConvert = DateTime.SpecifyKind(time, DateTimeKind.Unspecified);
			UtcNow = TimeZoneInfo.ConvertTimeToUtc(timeToConvert, timeZone);
			Now = time;
		}
	}
}
