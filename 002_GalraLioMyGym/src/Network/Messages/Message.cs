/*
 * Abstract base for server messages read from JSON with an id and a date, with overridable arrival
 * and outdated hooks and removal through the injected server API.
 */
using Newtonsoft.Json;
using System;
using GalraLio.MyGym.Core.Network;

namespace GalraLio.MyGym.Network.Messages
{
	public abstract class Message
	{
		[Inject]
		public IServerApi ServerApi { get; set; }

		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("date")]
		public DateTime Date { get; set; }

		public virtual void OnMessageArrived()
		{		
		}

		public virtual bool IsOutdated => false;

		public async void Remove()
		{
			Debug.Log("Removing message");
			await ServerApi.RemoveMessageAsync(Id);
		}
	}
}
