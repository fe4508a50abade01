/*
 * Asks the admin endpoint for a client id by posting a pid and a key, and the id comes back in
 * cid. The flags mark the request as needing the boot request but no login, and as allowed in
 * read-only mode.
 */
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests.Admin
{
    public class GetClientIdRequest : ApiRequest<GenericResponseStatus, GetClientIdResponseData>
    {
        private readonly string pid;
        private readonly string key;

        public override string Uri => "api/admin/getcid";
        public override HTTPMethods Method => HTTPMethods.Post;

        public override bool NeedBootRequest => true;
        public override bool NeedLogin => false;
        public override bool IsAllowedInReadOnly => true;

        public GetClientIdRequest(string pid, string key)
        {
            this.pid = pid;
            this.key = key;
        }

        /// <summary>
        /// Builds a new body object on each call, holding the values passed to the constructor.
        /// </summary>
        protected override object GetRequestData()
        {
            return new GetClientIdRequestData
            {
                key = key,
                pid = pid
            };
        }
    }

    public class GetClientIdResponseData
    {
        public string cid;
    }

    public class GetClientIdRequestData
    {
        public string pid;
        public string key;
    }
}
