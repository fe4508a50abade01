namespace GalraLio.MyGym.Core.Network.Requests {
	/// <summary>
	/// What a request came to: GenericStatus tells whether the server could be asked at all.
	/// </summary>
	public class ApiResponse {
		public GenericNetworkStatus GenericStatus { get; set; }

		public bool IsNewestApi { get; set; }

		public virtual bool IsOk => GenericStatus == GenericNetworkStatus.OK;

		public virtual int ErrorCode => (int) GenericStatus;
	}
}
