/*
 * Requests one page of a leaderboard for the current client, the "fitpoints" board by default. The
 * start index and the friends-only flag travel as LeaderboardRequestData. The reply fills
 * LeaderboardResponseData with the records, the client's own record and a more-records flag.
 */
using Newtonsoft.Json;
using HttpMethods = BestHTTP.HTTPMethods;

namespace GalraLio.MyGym.Core.Network.Requests {
	public class GetLeaderboardRequest : ApiRequest<GetLeaderboardStatus, LeaderboardResponseData> {
		private readonly int index;
		private readonly bool friendsOnly;
		private readonly string leaderboardType;
		#region Properties
		public override string Uri => "api/leaderboard/" + leaderboardType + "/" + CurrentClientId;


		public override bool IsAllowedInReadOnly => true;


		public override HttpMethods Method => HttpMethods.Get;
		#endregion

		public GetLeaderboardRequest(int index, bool friendsOnly, string leaderboardType = "fitpoints") {
			this.index = index;
			this.friendsOnly = friendsOnly;
			this.leaderboardType = leaderboardType;
		}

		protected override object GetRequestData() {
			// Only the index and the flag go into the body; the leaderboard type is part of the
			// path.
			return new LeaderboardRequestData {
				friendsOnly = friendsOnly,
				startIndex = index
			};
		}

		protected override void AddStatusHandlings(System.Collections.Generic.IDictionary<System.Net.HttpStatusCode, GetLeaderboardStatus> statusHandlings) {
			base.AddStatusHandlings(statusHandlings);
			// A 416 reply is reported as NoSocialProfile.
			statusHandlings[System.Net.HttpStatusCode.RequestedRangeNotSatisfiable] = GetLeaderboardStatus.NoSocialProfile;
		}
	}

	[JsonObject]
	public class LeaderboardResponseData {
		/// <summary>
		/// IgnoreAndPopulate sets absent fields to their type default: null for the array and the
		/// record, false for hasMoreRecords.
		/// </summary>
		[JsonProperty("records", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		public LeaderboardRecord[] records;

		[JsonProperty("myRecord", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		public LeaderboardRecord myRecord;

		[JsonProperty("hasMoreRecords", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		public bool hasMoreRecords;
	}

	#region Nested
	public class LeaderboardRequestData {
		[JsonProperty]
		public bool friendsOnly;

		[JsonProperty]
		public int startIndex;
	}
	#endregion
}
