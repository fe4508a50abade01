/*
 * Quest state tied to one juicer by its id. The constructor fixes the type to Juice and sets
 * isNew, which the base initializer also sets.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Quests;

namespace GalraLio.MyGym.Data.Quests.Juicer
{
    [JsonObject(MemberSerialization.OptIn, IsReference = true)]
    public class JuiceQuestData : BaseQuestData
    {
        [JsonProperty]
        public int juicerId;

        public JuiceQuestData(int juicerId) : base(QuestType.Juice)
        {
            isNew = true;
            this.juicerId = juicerId;
        }
    }
}
