/*
 * Owns the message queue and keeps it filled from the server. Init creates and injects the queue,
 * fetches once, then listens for RefreshMessages, which is also scheduled every 40 seconds. In
 * main mode it requests the player's own messages; otherwise it requests the public messages of
 * the gym's owner. Both requests pass the queue's LastMessageTime, and only successful non-null
 * results reach ProcessMessages.
 */
using System;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Entities;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Network.Messages
{
	public class Messaging
	{
		[Inject]
		public IServerApi ServerApi { get; set; }

		[Inject]
		public IInjectionBinder Binder { get; set; }

		[Inject]
		public GymOwner GymOwner { get; set; }

		[Inject("Game")]
		public SignalScheduler SignalScheduler { get; set; }
		
		[Inject]
		public RefreshMessages RefreshMessagesRequest { get; set; }

		[Inject]
		public Game Game { get; set; }

		public MessageQueue Queue { get; private set; }

		public void Init()
		{
			Queue = new MessageQueue();
			Binder.injector.Inject(Queue);

			// The queue must exist before the first refresh, since both fetches read
			// Queue.LastMessageTime.
			RefreshMessages();

			RefreshMessagesRequest.AddListener(RefreshMessages);
			SignalScheduler.SchedulePeriodicly<RefreshMessages>(TimeSpan.FromSeconds(40), true);
		}

		public void RefreshMessages()
		{
			if(Game.IsInMainMode)
				UpdatePrivateMessageQueue();
			else
				UpdatePublicMessageQueue();
		}

		/// <summary>
		/// async void, so refreshes can overlap; MessageQueue drops ids it already holds.
		/// </summary>
		private async void UpdatePrivateMessageQueue()
		{
			Debug.Log("Updating private messages");
			var result = await ServerApi.GetAllMessages(Queue.LastMessageTime);

			if (!result.IsOk || result.Result == null)
			{
				return;
			}

			Queue.ProcessMessages(result.Result.messages);
			Debug.Log("Got private messages from server");
		}

		private async void UpdatePublicMessageQueue()
		{
			Debug.Log("Updating all messages");
			var result = await ServerApi.GetPublicMessages(Queue.LastMessageTime, GymOwner.Owner.ProfileId);

			if (!result.IsOk || result.Result == null)
			{
				return;
			}

			Queue.ProcessMessages(result.Result.messages);
			Debug.Log("Got all messages from server");
		}
	}
}
