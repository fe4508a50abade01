/*
 * Holds the messages received so far and admits new ones. ProcessMessages skips ids already held,
 * injects each new message and runs its arrival hook. In main mode an outdated message is then
 * removed from the server; otherwise the message is stored. A failure on one message is logged and
 * the rest continue.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Core;
using UnityEngine;

namespace GalraLio.MyGym.Network.Messages
{
	public class MessageQueue
	{
		[Inject]
		public IInjectionBinder Binder { get; set; }

		[Inject]
		public Game Game { get; set; }

		public List<Message> Messages { get; } = new List<Message>();

		public bool IsMine => Game.IsInMainMode;

		/// <summary>
		/// The oldest held date, or MinValue when the queue is empty, which asks the server for
		/// everything.
		/// </summary>
		public System.DateTime LastMessageTime => !this.Messages.Any()
			? System.DateTime.MinValue
			: this.Messages.Min(message => message.Date);

		public void ProcessMessages(IEnumerable<Message> messages)
		{
			foreach (var message in messages)
			{
				try
				{
					if (this.Messages.Any(msg => msg.Id == message.Id))
					{
						continue;
					}

					Binder.injector.Inject(message);

					message.OnMessageArrived();

					if (message.IsOutdated && IsMine)
					{
						message.Remove();
					}
					else
					{
						this.Messages.Add(message);
					}
				}
				catch (System.Exception exc)
				{
					Debug.LogError(exc);
				}
			}
		}
	}
}
