/*
 * A scene view implementing IDateTime that takes its time from an optional SettableDateOptions
 * asset and falls back to the system clock when none is assigned.
 */
using GalraLio.MyGym.Core.Strange.Entities;
using System;
using strange.extensions.context.api;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core
{
    using View = strange.extensions.mediation.impl.View;
	/// <summary>
	/// DateTime that can be changed on scene, in editor only.
	/// </summary>
	public class SettableDateTime : View, IDateTime
	{
		public SettableDateOptions DateOptions;

		public DateTime Now
		{
			get
			{
				if (!DateOptions)
				{
					return DateTime.Now;
				}

				// With options assigned, Now also returns a UTC-kind value, so Now and UtcNow
				// match.
				return DateOptions.Now;
			}
		}

		public DateTime UtcNow
		{
			get
			{
				if (!DateOptions)
				{
					return DateTime.UtcNow;
				}

				// DateOptions.Now is always UTC-kind, so ToUniversalTime returns it unchanged.
				return DateOptions.Now.ToUniversalTime();
			}
		}

		public DateTime MinValue => DateTime.MinValue;
		public DateTime MaxValue => DateTime.MaxValue;

		protected override void Start()
		{
			base.Start();

			// Outside the editor the component destroys itself after the base Start has run.
			if (!Application.isEditor)
			{
				Destroy(this);
			}
		}
	}
}
