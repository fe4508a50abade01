/*
 * Moves a save from version 21 to 22 by copying the Club room's wallId onto each of its blocks as
 * defaultWall. Saves without Rooms.roomsData.Club.blocks are left unchanged.
 */
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class DefaultWallProcessor : IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version)
        {
            return version == 21;
        }

        public override int GoalVersion => 22;

        protected override void ConvertInternal(JObject jObject)
        {
            var club = jObject["Rooms"]
                ?["roomsData"]?
                ["Club"];
            var blocks = club
                ?["blocks"]
                ?.AsJEnumerable();
            // Only blocks needs the check, since it can only be non-null when club was found.
            if (blocks == null) return;
            var wallId = club["wallId"].Value<int>();
            foreach (var token in blocks)
            {
                token["defaultWall"] = wallId;
            }
        }
    }
}
