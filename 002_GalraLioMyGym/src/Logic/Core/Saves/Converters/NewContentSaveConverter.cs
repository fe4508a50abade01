/*
 * Advances the version from one given number to another without editing the JSON, because
 * ConvertInternal is empty.
 */
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class NewContentSaveConverter : IncrementalSaveConverter
    {
        private readonly int from;

        /// <summary>
        /// The from value is the only version accepted, and to becomes GoalVersion.
        /// </summary>
        public NewContentSaveConverter(int from, int to)
        {
            this.from = from;
            GoalVersion = to;
        }

        protected override bool CanConvertFromVersion(int version)
        {
            return version == from;
        }

        public override int GoalVersion { get; }

        protected override void ConvertInternal(JObject jObject)
        {
            
        }
    }
}
