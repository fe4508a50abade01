/*
 * Supplies the global-view zone sign for the juice bar: its header key, feature availability from
 * the juice bar logic, and the juice bar room's skippable timed process. GetStatusIcons lazily
 * yields one icon per reason for attention. Each juicer whose quest is completed but unclaimed
 * gives a coin icon; otherwise, a juicer in Workout state gives a new-client icon. Then each fruit
 * tree at cap gives an item icon, and so does each uncollected juice.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView.Zones
{
    public class JuiceBarZoneInfoProvider : UnblockableZoneInfoProvider
    {
        [Inject] public LogicJuiceBar JuiceBar { get; set; }

        [Inject] public IPersonManager PersonManager { get; set; }

        [Inject] public LogicQuests Quests { get; set; }

        [Inject] public IRoomManager RoomManager { get; set; }

        protected override string ZoneNameKey => "unlockJuiceBarHeader";

        protected override CanUseFeatureResult FeatureAvailable => JuiceBar.CanUseMyFeature;

        protected override Logic.Common.SkipLogic.ITimedProcess TimedProcess => RoomManager.Get<JuiceBarRoom>().Skippable;

        protected override IEnumerable<Sprite> GetStatusIcons()
        {
            // Only persons that implement the juicer info interface are checked, and each one
            // yields at most one icon.
            var juicers = PersonManager.persons.Values.OfType<Data.Person.Info.IPersonJuicerInfo>();
            foreach (var juicer in juicers)
            {
                var quest = Quests.juiceQuests.GetQuest(juicer.id);
                if (quest != null && quest.Completed && !quest.Claimed)
                {
                    yield return Icons.GlobalView.CoinsRewardAvailable;
                }
                else
                {
                    if (juicer.state == Data.Person.PersonState.Workout)
                    {
                        yield return Icons.GlobalView.NewClient;
                    }
                }
            }

            foreach (var node in JuiceBar.FruitTrees.Values)
            {
                if (node.IsAtCap)
                {
                    // Icons are not merged, so two capped trees of the same type give two icons.
                    yield return Storable.GetIcon(node.Definition.type);
                }
            }

            foreach (var juice in JuiceBar.UncollectedJuices)
            {
                yield return Storable.GetIcon(juice);
            }
        }

        public override void OnSignClicked()
        {
            // Does nothing if no PresentationJuiceBarGame exists in the scene.
            GameObject.FindObjectOfType<PresentationJuiceBarGame>()?.CityClickLocker();
        }
    }
}
