using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    /// <summary>
    /// One step of save conversion: it applies to the versions CanConvertFromVersion accepts
    /// (read from header.serializationVersion) and leaves the save at GoalVersion.
    /// </summary>
    public abstract class IncrementalSaveConverter
    {
        public abstract int GoalVersion { get; }

        protected abstract bool CanConvertFromVersion(int version);

        protected abstract void ConvertInternal(JObject jObject);

        public bool CanConvert(JObject json)
        {
            var version = json["header"]?["serializationVersion"];
            return version != null && CanConvertFromVersion(version.Value<int>());
        }

        public void Convert(JObject json)
        {
            ConvertInternal(json);
            json["header"]["serializationVersion"] = GoalVersion;
        }
    }
}
