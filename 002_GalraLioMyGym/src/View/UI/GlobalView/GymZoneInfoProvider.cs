/*
 * Builds the gym zone's status icons from visitors and equipment. Each idle visitor adds one icon.
 * Each exercise-complete visitor that has a quest adds one icon chosen by the quest's state, and
 * each broken machine adds one broken-equipment icon. The base class's ShowStatusIcons then groups
 * them, so the most frequent kind comes first.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Facade;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView
{
    public class GymZoneInfoProvider : ZoneInfoProvider
    {
        [Inject]
        public IPersonManager PersonManager { get; set; }
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }
        [Inject]
        public LogicQuests Quests { get; set; }

        protected override string ZoneNameKey => "NotificationDailyQuestTitle";

        protected override IEnumerable<Sprite> GetStatusIcons()
        {
            // Only visitors are scanned, because OfType drops persons that are not
            // IPersonVisitorInfo. States other than Idle and ExerciseComplete add nothing.
            foreach (var person in PersonManager.persons.Values.OfType<IPersonVisitorInfo>())
            {
                if (person.state == Data.Person.PersonState.Idle)
                {
                    yield return Icons.GlobalView.NewClient;
                }
                else if (person.state == Data.Person.PersonState.ExerciseComplete)
                {
                    var quest = Quests.visitorQuests.GetVisitorQuest(person.id);
                    // A finished visitor without a visitor quest adds no icon.
                    if (quest == null) continue;

                    // Checks run in this order: an unfinished quest shows as a new client, and a
                    // trainer client takes the trainer icon even when ShouldBecomeSportsman is
                    // set.
                    if (!quest.Completed)
                    {
                        yield return Icons.GlobalView.NewClient;
                    }
                    else if (person is IPersonTrainerClientInfo)
                    {
                        yield return Icons.GlobalView.TrainerWorkComplete;
                    }
                    else if (quest.ShouldBecomeSportsman)
                    {
                        yield return Icons.GlobalView.AthletRewardAvailable;
                    }
                    else
                    {
                        yield return Icons.GlobalView.CoinsRewardAvailable;
                    }
                }
            }

            // Adds one icon per broken machine, so three broken machines give three icons that are
            // grouped together.
            var equipments = EquipmentManager.Equipments.Values;
            foreach (var equipment in equipments)
            {
                if (equipment.isBroken)
                {
                    yield return Icons.GlobalView.BrokenEquipment;
                }
            }
        }
    }
}
