/*
 * Record of a network user's id, display name and optional picture, built by the network classes
 * from their API responses.
 */
using UnityEngine;

namespace GalraLio.MyGym.Core.Social.Networks
{
	public class UserData
	{
		public string userId;
		public string name;
		public Texture2D picture;

		public UserData(string userID)
		{
			this.userId = userID;
			// The id-only constructor leaves name empty rather than null.
			this.name = string.Empty;
		}

		public UserData(string userID, string name)
		{
			this.userId = userID;
			this.name = name;
		}

		public UserData(string userID, string name, string email, Texture2D picture)
		{
			this.userId = userID;
			this.name = name;
			this.picture = picture;
		}

		public override string ToString()
		{
			return $"UserID: {userId}, Name: '{name}', E-mail: ''";
		}
	}
}
