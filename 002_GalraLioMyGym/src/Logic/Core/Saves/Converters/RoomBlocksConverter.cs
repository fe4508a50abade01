/*
 * Converts a version-20 save to 21. In the Club room it gives each unlocked block 25 floor tiles
 * set to the room's floorId plus its position index, and drops locked blocks. It then splits the
 * shop's purchasedPaints into copies named purchasedWalls and purchasedFloors.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class RoomBlocksConverter : IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version)
        {
            return version == 20;
        }

        public override int GoalVersion => 21;

        protected override void ConvertInternal(JObject jObject)
        {
            ProcessRooms(jObject);

            DivideShop(jObject);
        }

        private void DivideShop(JObject jObject)
        {
            var shop = jObject["Shopping"];
            if (shop == null) return;
            var purchasedPaints = (JArray) shop["purchasedPaints"];
             // Walls are copied before the append, so only purchasedFloors and purchasedPaints get
             // 29 when 35 is present.
             shop["purchasedWalls"] = purchasedPaints.DeepClone();
            if(purchasedPaints.Any(token => token.Value<int>() == 35))
            {
                purchasedPaints.Add(29);
            }
             shop["purchasedFloors"] = purchasedPaints.DeepClone();
        }

        private void ProcessRooms(JObject jObject)
        {
            var club = jObject["Rooms"]
                ?["roomsData"]?
                ["Club"];
            if (club == null) return;
            var blocks = club
                ["blocks"]
                ?.AsJEnumerable();
            if (blocks == null) return;
            var floorId = club["floorId"].Value<int>();
            // The index counts every block, including the ones dropped. For example, [unlocked,
            // locked, unlocked] keeps indices 0 and 2.
            var index = 0;
            var tokens = new List<JToken>();
            foreach (var token in blocks)
            {
                if (token["unlocked"].Value<bool>())
                {
                    // This is 25 entries, each equal to floorId.
                    token["floorTiles"] = new JArray(Enumerable.Repeat(floorId, 25).ToArray());
                    token["index"] = index;
                }
                else
                {
                    tokens.Add(token);
                }

                index++;
            }

            // Locked blocks are removed after the loop, so enumeration and indexing run over the
            // original list.
            tokens.ForEach(token => token.Remove());
        }
    }
}
