/*
 * Facebook implementation of the social network contract: it wraps the Facebook SDK's callback
 * calls in TaskCompletionSource tasks so the shared login-and-sync flow can await them. Login
 * first initializes the SDK if needed. It then reuses an existing session only when that session
 * already holds both requested permissions; otherwise it opens the read-permission login. User
 * data is fetched once and cached until SignOut. Friends are read from the Graph API and turned
 * into UserData records. Several failure paths log out of Facebook so the next call starts from a
 * fresh login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Facebook.Unity;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.PlayerProfile;
using HttpMethod = Facebook.Unity.HttpMethod;

namespace GalraLio.MyGym.Core.Social.Networks
{
	public class FacebookNetwork : SocialNetwork
	{
		/// <summary>
		/// Login counts as complete only when both of these are granted; the same array is passed
		/// to the login dialog.
		/// </summary>
		private readonly string[] requestedPermissions = { "user_friends", "public_profile" };
		private UserData userData;
		
		public override SocialNetworkType Type => SocialNetworkType.Facebook;

		public override bool SupportsFriends => true;
		
		public override bool AutoLogin => false;

		protected override async Task<bool> InitializeInternalAsync()
		{
			if (FB.IsInitialized)
			{
				return true;
			}

			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			// The init callback reports FB.IsInitialized, so the task yields false if the SDK
			// finished without initializing.
			FB.Init(() => {tcs.SetResult(FB.IsInitialized);});

			return await tcs.Task;
		}

		public override async Task<bool> NeedRelogin(IPlayerProfileManager profile)
		{
			// A live SDK session is dropped when the profile does not record a Facebook
			// connection, and false is returned.
			if (FB.IsLoggedIn && !profile.wasFBConnected)
			{
				FB.LogOut();
				return false;
			}

			return FB.IsLoggedIn;
		}

		private async Task<List<string>> FetchPermissions()
		{
			if (!FB.IsLoggedIn)
			{
				return new List<string>();
			}
			
			TaskCompletionSource<List<string>> tcs = new TaskCompletionSource<List<string>>();
			FB.API("/me/permissions", HttpMethod.GET, res =>
			{
				// On a Graph error the session is logged out and an empty list is returned, which
				// makes TryLoginAsync open the login dialog again.
				if (res.Error != null)
				{
					FB.LogOut();
					tcs.SetResult(new List<string>());
					return;
				}

				if (!res.Cancelled && res.ResultDictionary != null)
				{	
					var res_tmp = new List<string>();
					// Each entry under data carries a permission name and a status; only entries
					// with status granted are kept.
					foreach (Dictionary<string, object> each in (List<object>)res.ResultDictionary ["data"])
					{
						if (each["status"].Equals("granted"))
						{
							res_tmp.Add(each["permission"].ToString());
						}
					}
					tcs.SetResult(res_tmp);
				}
				else
				{
					// If the request was cancelled or had no dictionary, fall back to the current
					// access token's permissions, or to an empty list when there is no token.
					tcs.SetResult(AccessToken.CurrentAccessToken?.Permissions.ToList() ?? new List<string>());
				}
			});

			return await tcs.Task;
		}

		protected override async Task<bool> TryLoginAsync()
		{
			Debug.LogWarning("Facebook: trying to login");

			// InitializeAsync is used rather than FB.Init directly because it also moves State to
			// LoggedOut on success.
			if (!FB.IsInitialized && !await InitializeAsync())
			{
				throw new Exception("Facebook: Could not login, initializtion failed");
			}

			if (FB.IsLoggedIn)
			{
                List<string> fetchedPermissions = await FetchPermissions();
                // The dialog is skipped only when every requested permission is among the granted
                // ones; one missing permission falls through to a new login.
                if (requestedPermissions.All(permission => fetchedPermissions.Contains(permission)))
                {
                    Debug.LogWarning("Facebook: all permissions are correct");
                    return true;
                }
            }

            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			FB.LogInWithReadPermissions(requestedPermissions, res =>
			{
				if (res.Error != null)
				{
					Debug.LogError($"{"Facebook: Error Response:"} {res.Error}\n");
					FB.LogOut();
					tcs.SetResult(false);
				}
				else if (!FB.IsLoggedIn)
				{
					Debug.Log("Facebook: Login canceled by Player.");
					FB.LogOut();
					tcs.SetResult(false);
				}
				else
				{
					Debug.Log("Facebook: Logged in.");
					tcs.SetResult(true);
				}
			});

			return await tcs.Task;
		}

		public override async Task<UserData> GetUserDataAsync()
		{
			// User data is cached until SignOut.
			if (userData != null)
			{
				return userData;
			}
			
			// Login is tried only when no session exists; a failed login throws here rather than
			// returning null.
			if (!FB.IsLoggedIn && !await TryLoginAsync())
			{
				throw new Exception("Facebook: Could not fetch user data, login failed");
			}
			
			TaskCompletionSource<UserData> tcs = new TaskCompletionSource<UserData>();
			
			const string query = "/me?fields=id,name";
			FB.API(query, HttpMethod.GET, result =>
			{
				if (result != null
				    && result.Error == null
				    && !result.Cancelled
				    && result.ResultDictionary != null)
				{
					Debug.LogFormat("Facebook: Got information about me.");
					
					IDictionary<string, object> meDict = result.ResultDictionary;
					// The id field is read directly and must be present. Name is optional and
					// stays an empty string when absent.
					userData = new UserData(meDict["id"].ToString());

					if (meDict.ContainsKey("name"))
					{
						userData.name = meDict["name"].ToString();
					}
					
					tcs.SetResult(userData);
					return;
				}
				
				Debug.LogError($"Facebook: 'GET /me' request failed: {result?.Error}.");
				
				// The task completes with null before logging out. The cache field stays null, so
				// a later call repeats the request.
				tcs.SetResult(null);

				FB.LogOut();
			});

			return await tcs.Task;
		}

		public override async Task<UserData[]> GetFriends()
		{
			if (!FB.IsLoggedIn && !await TryLoginAsync())
			{
				throw new Exception("Facebook: Could not fetch friends, login error");
			}
			
			TaskCompletionSource<UserData[]> tcs = new TaskCompletionSource<UserData[]>();
			
			const string query = "me/friends?fields=id,name";
			// ProcessFriendsResponse never returns null, so failures reach callers as an empty
			// array.
			FB.API(query, HttpMethod.GET, result => { tcs.SetResult(ProcessFriendsResponse(result)); });

			return await tcs.Task;
		}

		public override void SignOut()
		{
			FB.LogOut();
			// Clearing the cache makes the next GetUserDataAsync call query the Graph API again.
			userData = null;
		}

		[Pure]
		private static UserData[] ProcessFriendsResponse(IResult result)
		{
			// Returned for a failed, cancelled or empty response.
			UserData[] emptyResult = new UserData[0];
			
			if (result == null
			    || result.Cancelled
			    || result.ResultDictionary == null)
			{
				Debug.LogError($"Facebook: 'GET /me/friends' request failed: {result?.Error}.");
				return emptyResult;
			}
			
			if (!result.ResultDictionary.ContainsKey("data"))
			{
				Debug.LogError($"Facebook: 'GET /me/friends' response doesn't contained data: Data available: {result.ResultDictionary}.");
				return emptyResult;
			}
			
			// A data section that is not enumerable or has no entries yields the empty array.
			if (!(result.ResultDictionary["data"] is IEnumerable<object> dataSection) 
			    || !dataSection.Any())
			{
				return emptyResult;
			}
					
			// The data section is cast to List<object> and each entry to a dictionary. Every
			// friend entry must contain both id and name keys.
			return ((List<object>)dataSection)
				.Cast<Dictionary<string, object>>()
				.Select(i => new UserData(i["id"].ToString(), i["name"].ToString()))
				.ToArray();
		}
	}
}
