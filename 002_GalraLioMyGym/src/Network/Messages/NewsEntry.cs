/*
 * A news item built from a server NewsMessage, a save model, or a local or public config, and
 * turned back into a save model. fullSerialization is set for server messages and carried over
 * from saves. Only those entries save their text and rewards. Entries built from a config save
 * just id, date, acquired and startup flags.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Data.News;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Network.Messages
{
	public class NewsEntry : Message
	{
		private bool fullSerialization;

		public List<NewsLocalization> Message { get; private set; }
		public Sprite Picture {get; set;}
		public List<ICurrency> CurrenciesReward { get; set; } = new List<ICurrency>();
		public bool ShowOnStartup { get; private set; }

		public bool IsAcquired { get; set; }
		public bool HasBody => Message != null;

		/// <summary>
		/// Every constructor sets it; only MarkAsAcquired uses it.
		/// </summary>
		private SaveRequested SaveRequested { get; set; }

		public void OverrideIcon(Sprite sprite)
		{
			Picture = sprite;
		}

		public void MarkAsAcquired()
		{
			IsAcquired = true;

			// Requests an immediate save so the acquired state persists.
			SaveRequested.Dispatch(SaveType.OnThisFrame);
		}
		public NewsEntry(NewsMessage message, SaveRequested saveRequested)
		{
			SaveRequested = saveRequested;
			fullSerialization = true;
			// Date is the time the entry is created, not the message's date from the server.
			Date = DateTime.UtcNow;
			Id = message.Id;
			Message = message.Message;
			CurrenciesReward = message.CurrenciesReward;
			ShowOnStartup = message.ShowOnStartup;
		}

		public NewsEntry(NewsEntrySaveModel saveModel, SaveRequested saveRequested)
		{
			SaveRequested = saveRequested;

			Id = saveModel.Id;
			Message = saveModel.Message;
			Date = saveModel.Date;
			CurrenciesReward = saveModel.CurrenciesReward;
			IsAcquired = saveModel.IsAcquired;
			fullSerialization = saveModel.FullSerialization;
			ShowOnStartup = saveModel.ShowOnstartup;
		}

		public NewsEntry(LocalNewsConfig config, SaveRequested saveRequested)
		{
			SaveRequested = saveRequested;

			Message = config.Message;
			Picture = config.Picture;

			Id = config.Id;
			Date = DateTime.UtcNow;
			ShowOnStartup = config.ShowOnStartup;
			fullSerialization = false;

			// Zero amounts add nothing, so CoinsReward 50 with BucksReward 0 leaves a single Coins
			// entry.
			if (config.CoinsReward != 0)
			{
				CurrenciesReward.Add(new Coins(config.CoinsReward));
			}

			if (config.BucksReward != 0)
			{
				CurrenciesReward.Add(new FitBucks(config.BucksReward));
			}
		}

		public NewsEntry(PublicNewsConfig config, SaveRequested saveRequested)
		{
			SaveRequested = saveRequested;

			Id = config.Id;
			Message = config.Message;
			Date = DateTime.UtcNow;
			CurrenciesReward = config.CurrenciesReward;
			fullSerialization = false;
			ShowOnStartup = config.ShowOnStartup;
		}

		public NewsEntrySaveModel Serialize()
		{
			NewsEntrySaveModel result = new NewsEntrySaveModel()
			{
				Id = Id,
				Date = Date,
				IsAcquired = IsAcquired,
				FullSerialization = fullSerialization,
				ShowOnstartup = ShowOnStartup
			};

			if (fullSerialization)
			{
				result.Message = Message;
				result.CurrenciesReward = CurrenciesReward;
			}

			return result;
		}

		/// <summary>
		/// Copies the acquired state and date from a saved copy only when the ids match; otherwise
		/// nothing changes.
		/// </summary>
		public void RestoreWith(NewsEntry saved)
		{
			if (saved.Id == Id)
			{
				IsAcquired = saved.IsAcquired;
				Date = saved.Date;
			}
		}
	}
}
