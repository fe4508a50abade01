/*
 * Asset holding a fixed date and time that replaces the real clock in debug builds.
 */
using System;
using GalraLio.MyGym.Core.Strange.Entities;
using UnityEngine;

namespace GalraLio.MyGym.Core
{
	[CreateAssetMenu(menuName = "MyGym/TimeOptions", fileName = "SettableTime")]
	public class SettableDateOptions : ScriptableObject
	{
		public bool UseRealDate;

		public int Day;
		public int Month;
		public int Year;
		public int Hours;
		public int Minutes;

		/// <summary>
		/// Returns the real UTC time unless UseRealDate is off and the build is a debug build.
		/// Invalid fields, such as Month 13, make the constructor throw; the exception is logged
		/// and the real UTC time is returned instead.
		/// </summary>
		public DateTime Now
		{
			get
			{
				if (UseRealDate || (!UnityEngine.Debug.isDebugBuild))
				{
					return DateTime.UtcNow;
				}

				try
				{
					return new DateTime(Year, Month, Day, Hours, Minutes, 0, DateTimeKind.Utc);
				}
				catch (Exception exc)
				{
					Debug.LogException(exc);
					return DateTime.UtcNow;
				}
			}
		}
	}
}
