/*
 * A server message carrying localized news text, a startup flag and a currency reward list read
 * through CurrenciesListJsonConverter.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Providers;
using UnityEngine;

	namespace GalraLio.MyGym.Network.Messages
	{
		public class NewsMessage : Message
		{
			[Inject]
			public INewsProvider NewsProvider { get; set; }

			[JsonProperty("Message")]
			public List<NewsLocalization> Message { get; set; } = new List<NewsLocalization>();

			[JsonProperty("ShowOnStartup")]
			public bool ShowOnStartup { get; set; }

			[JsonProperty("CurrenciesReward")]
			[JsonConverter(typeof(CurrenciesListJsonConverter))]
			public List<Logic.Currencies.ICurrency> CurrenciesReward { get; set; } = new List<Logic.Currencies.ICurrency>();

			/// <summary>
			/// Registers the news with the provider, then deletes it from the server at once, so
			/// each message is consumed when it arrives.
			/// </summary>
			public override void OnMessageArrived()
			{
				NewsProvider.Register(this);

				Remove();
			}
		}
	}
