/*
 * A JSON-saved juice order that pairs a storable type with a countdown timer. Only the two
 * JsonProperty members are written, and the protected constructor lets Json.NET rebuild the
 * object.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.JuiceBar
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class JuiceOrder
	{
		[JsonProperty]
		public StorableType id { get; private set; }

		[JsonProperty]
		public TimerFloat time { get; private set; }

		public JuiceOrder(StorableType id, TimeSpan time)
		{
			this.id = id;
			this.time = new TimerFloat((float)time.TotalSeconds);
		}

		[JsonConstructor]
		protected JuiceOrder() { }
	}
}
