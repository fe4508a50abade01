/*
 * Holds the login response, mapped from snake_case JSON keys. With OptIn serialization only the
 * fields marked JsonProperty are read or written. Missing ids stay as empty strings and missing
 * timestamps stay as DateTime.MinValue.
 */
using Newtonsoft.Json;
using System;

namespace GalraLio.MyGym.Core.Network
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LoginData
    {
        [JsonProperty("level")]
        public int level;

        [JsonProperty("experience")]
        public int experience;

        [JsonProperty("profile_id")]
        public string profileId = string.Empty;

        [JsonProperty("last_cid")]
        public string lastClientId = string.Empty;

        [JsonProperty("active_cid")]
        public string activeClientId = string.Empty;

        [JsonProperty("profile_saved")]
        public DateTime profileSaved = DateTime.MinValue;

        [JsonProperty("link_saved")]
        public DateTime linkSaved = DateTime.MinValue;
    }
}
