/*
 * Plain player profile fields. level starts at 1, and experienceFract is a decimal like ExpLevel's
 * ExpFract. ToString prints only the four progression values.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Data.Leaderboards;
using GalraLio.MyGym.Data.Localization;
using GalraLio.MyGym.Data.Quests;

namespace GalraLio.MyGym.Data.PlayerProfile
{
	public class PlayerProfileData
	{
		public int fitPoints;
		public int level = 1;
		public int experience;
		public decimal experienceFract;
		public bool alreadyRateUs;
		public bool wasConnectToFacebook;

		public override string ToString()
		{
			return $"{nameof(fitPoints)}: {fitPoints}, {nameof(level)}: {level}, {nameof(experience)}: {experience}, {nameof(experienceFract)}: {experienceFract}";
		}
	}
}
