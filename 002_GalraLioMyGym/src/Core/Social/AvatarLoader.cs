/*
 * Produces avatar sprites for social network ids and caches them by id. GetAvatarAsync checks the
 * cache first. It then needs the network to be known to ISocialManager and a loader for that
 * network, and builds a centered sprite from the downloaded texture. RefreshAvatarFor seeds the
 * cache with an avatar the Player already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network.Friends;
using UnityEngine;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.Utils;

namespace GalraLio.MyGym.Core.Social
{
	public class AvatarLoader
	{
		[Inject] public ISocialManager SocialManager { get; set; }

		/// <summary>
		/// Keyed by id alone, so the same id on two networks shares one entry.
		/// </summary>
		private readonly IDictionary<string, Sprite> avatarsCache = new Dictionary<string, Sprite>();

		private readonly List<SocialNetworkAvatarLoader> loaders = new List<SocialNetworkAvatarLoader>
		{
			new FacebookAvatarLoader(),
			new GameCenterAvatarLoader()
		};

		public async Task<Sprite> GetAvatarAsync(SocialNetworkType socialNetwork, string id)
		{
			if (id == null)
			{
				return null;
			}

			if (avatarsCache.ContainsKey(id))
			{
				return avatarsCache[id];
			}

			if (SocialManager.Get(socialNetwork) == null)
			{
				return null;
			}
				
			var avatarLoader = loaders
				.FirstOrDefault(al => al.Type == socialNetwork);
			if (avatarLoader == null)
			{
				return null;
			}

			var texture = await avatarLoader.GetAvatar(id);

			// Failed loads are not cached, so the next call for that id tries again.
			if (texture == null)
			{
				return null;
			}

			var rect = new Rect(0, 0, texture.width, texture.height);
			// Pivot at the center and 100 pixels per unit, so a 256x256 texture becomes a
			// 2.56-unit sprite.
			var sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), 100);

			avatarsCache[id] = sprite;

			return sprite;
		}

		public async Task<Sprite> RefreshAvatarFor(Player player)
		{
			if (player.Avatar == null)
			{
				return await GetAvatarAsync(player.SocialNetwork, player.NetworkId);
			}

			// A player with an avatar overwrites any cached sprite for that NetworkId without
			// loading anything.
			avatarsCache[player.NetworkId] = player.Avatar;
			return player.Avatar;
		}
	}
}
