/*
 * Reopens a pending mini-game result window from a saved record. Execute reads a JSON record from
 * PlayerPrefs under the profile id plus ".mvo". If the record cannot be deserialized, the key is
 * deleted. The command also stops silently if the key is absent, the names are missing, the event
 * is not available or the careerist no longer exists. Otherwise it builds the same window options
 * as PlayMiniGameCommand. It then fills the other places from the saved names and requests the
 * result window.
 */
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Rewards.Lootboxes;
using GalraLio.MyGym.Modules.Career.Events;
using GalraLio.MyGym.Modules.Career.MiniGames.VO;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Career.MiniGames
{
    public class TryRestoreMiniGameRewardCommand : strange.extensions.command.impl.Command
    {
        [Inject] public ICareerEventProvider CareerEventProvider { get; set; }
        [Inject] public IPersonaSpawner PersonaSpawner { get; set; }
        [Inject] public IPersonaManager PersonaManager { get; set; }
        [Inject] public ILootboxGenerator LootboxGenerator { get; set; }

        [Inject] public SaveMiniGameRewardChannel SaveMiniGameRewardChannel { get; set; }
        [Inject] public Session Session { get; set; }

        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        public override void Execute()
        {
            // With no session or session data, the key is just ".mvo".
            string key = Session?.Data?.profileId + ".mvo";
            if (PlayerPrefs.HasKey(key) == false) return;
            string data = PlayerPrefs.GetString(key);
            MiniGameResultVO resultVo;
            try
            {
                resultVo = JsonConvert.DeserializeObject<MiniGameResultVO>(data);
            }
            catch (System.Exception)
            {
                //ключ содержит несериализованные данные, удаляем их
                PlayerPrefs.DeleteKey(key);
                return;
            }

            //в случае с javascript-ной версии структура JSON объекта отличается и десериализуется в пустышку
            if (resultVo.names == null) return;

            // Matched by id among the currently available events; if none matches, nothing is
            // shown and the saved key is left as is.
            var careerEvent = CareerEventProvider.AvailableEvents.FirstOrDefault(entry => entry.Id.Equals(resultVo.EventId));
            if (careerEvent == null) return;

            // Looks up the owner by comparing person ids with the saved id.
            var careeristPersona = PersonaManager.GetAll<Persons.Careerist>().FirstOrDefault(entry => entry.Person.Id.Equals(resultVo.id));
            // check if owner exist
            if (careeristPersona == null) return;

            #region same with PlayMinigameCommand - prepare options
            var careeristName = careeristPersona.Person.Name;
            // The lootbox is generated again from the event for the saved place, not read from the
            // record.
            var lootbox = careerEvent.PrepareLootboxForPlace(LootboxGenerator, resultVo.place, false);
            var options = new MiniGameWindowOptions
            {
                Careerist = careeristPersona,
                Results = new System.Collections.Generic.List<MiniGameResultRecord>
                {
                    new MyMiniGameResultRecord{Place = resultVo.place, Name = careeristName},
                },
                Lootbox = lootbox,
                XpReward = resultVo.xp
            };
            #endregion

            #region same with PlayMinigameCommand - fill results
            // Takes names from the saved list in place, so it needs one name per other place. For
            // saved place 4, it fills places 1, 2 and 3.
            for (int i = 1; i <= 4; i++)
            {
                if (i == resultVo.place) continue;
                options.Results.Add(new MiniGameResultRecord { Place = i, Name = resultVo.names[0] });
                resultVo.names.RemoveAt(0);
            }
            #endregion

            // Collecting the reward dispatches a default record on the save channel, as
            // PlayMiniGameCommand does.
            options.AfterCollectRewardAction = () => SaveMiniGameRewardChannel.Dispatch(default(MiniGameResultVO));

            WindowWithOptionsRequest.Dispatch(new MiniGameResultWindowType(), options);
        }
    }
}
