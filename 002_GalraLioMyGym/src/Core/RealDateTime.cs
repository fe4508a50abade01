/*
 * IDateTime backed directly by the system clock, reading DateTime.Now and UtcNow anew on each
 * access.
 */
using GalraLio.MyGym.Core.Strange.Entities;
using System;

namespace GalraLio.MyGym.Core
{
	public class RealDateTime : IDateTime
	{
		public DateTime Now => DateTime.Now;
		public DateTime UtcNow => DateTime.UtcNow;
		public DateTime MinValue => DateTime.MinValue;
		public DateTime MaxValue => DateTime.MaxValue;
	}
}
