using Newtonsoft.Json;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.DataProcessing;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.Quests.Juicer
{
	/// <summary>
	/// Subquest that should be completed for JuiceQuest to end.
	/// </summary>
	public class JuiceQuestObjectiveData : BaseQuestObjectiveData
    {
        public StorableType juiceId;

        public int amount;
    }
}
