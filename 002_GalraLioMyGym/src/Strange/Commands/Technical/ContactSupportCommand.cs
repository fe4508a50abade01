/*
 * Opens a mail to the configured support address, with the request's topic as subject, optionally
 * followed by the profile id and the app version, and the request's message as body. The request's
 * Action is invoked afterwards even when no address is configured and no mail is opened.
 */
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Social.Networks;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Network.Messages;

using UnityEngine;

using strange.extensions.command.impl;

using PlayerPrefs = GalraLio.MyGym.Utils.Global.BeltatorPlayerPrefs;

using UnityEngine.Networking;

using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.View.UI;

using Object = UnityEngine.Object;
using GalraLio.MyGym.Utils;
using GalraLio.Utils;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.Logic.Rooms;

namespace GalraLio.MyGym.Strange.Commands.Technical
{
	public class ContactSupportCommand : Command
	{
		// Inject
		[Inject] public SupportRequest SupportRequest { get; set; }

		[Inject] public AppSettings AppSettings { get; set; }

		[Inject] public LocallySavedData LocallySavedData { get; set; }

		public override void Execute()
		{
			string email = AppSettings.Data.SupportEmail;
			string subject = SupportRequest.Topic;

			// Parts are joined with "; ", e.g. a topic "Bug" with profile id 42 becomes "Bug;
			// Profile ID: 42".
			if (SupportRequest.IncludeProfileId) {
				subject += "; Profile ID: " + LocallySavedData.ProfileId;
			}

			if (SupportRequest.IncludeApplicationVersion)
			{
				subject += "; v." + Application.version;
			}

			if (!string.IsNullOrEmpty(email))
			{
				Application.OpenURL("mailto:" + email + "?subject=" + MyEscapeURL(subject) + "&body=" + MyEscapeURL(SupportRequest.Message));
			}

			SupportRequest.Action?.Invoke();
		}

		private string MyEscapeURL(string url)
		{
			// EscapeURL writes spaces as "+", which a mailto subject or body can show literally,
			// so each "+" becomes %20 to keep them as spaces.
			return UnityWebRequest.EscapeURL(url).Replace("+","%20");
		}

	}
}
