/*
 * Creates and owns the quest managers (exercise equipment selector, visitor, juice and daily
 * quests, daily bonus) and a statistics object, and exposes four of the managers as its persistent
 * parts. PreStart builds the managers, injects dependencies into the persistent ones and hooks the
 * static subscribe and unsubscribe events. Start then starts the managers, so PreStart must have
 * run first. CleanUp unhooks the events and destroys each manager and the statistics object.
 * Between these, Update advances every quest that registered itself for time updates through the
 * subscribe event.
 */
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Statistics;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyBonus;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportSwitchQuest;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Presentation.Facades;

namespace GalraLio.MyGym.Logic.Quests.Facade {
    public class LogicQuests : LogicComponent<PresentationQuests, LogicQuests>, IPersistentMulti {

        private StatisticsLogic statistics;

        public ExerciseEquipSelector exerciseEquipSelector { get; private set; }
        public VisitorQuestsManager visitorQuests { get; private set; }
        public DailyQuestManager DailyQuests { get; private set; }
        public JuiceQuestManager juiceQuests { get; private set; }
        public DailyBonusLogic DailyBonus { get; private set; }

        /// <summary>
        /// Handed out through Persistents; exerciseEquipSelector and statistics are not in this
        /// array, so they are neither injected here nor saved through this component.
        /// </summary>
        private IPersistent[] persistentInterfaces;

        /// <summary>
        /// Filled and emptied only by the two static event handlers below, which keep each quest in
        /// the list at most once.
        /// </summary>
        private List<IBaseQuestLogicTime> questTimers = new List<IBaseQuestLogicTime>();

        public IPersistent[] Persistents => persistentInterfaces;
        
        protected override void PreStart() {
            exerciseEquipSelector = new ExerciseEquipSelector();
            visitorQuests = new VisitorQuestsManager();
            juiceQuests = new JuiceQuestManager();
            DailyQuests = new DailyQuestManager();
            DailyBonus = new DailyBonusLogic();


            persistentInterfaces = new IPersistent[] {
                visitorQuests,
                DailyQuests,
                DailyBonus,
                juiceQuests
            };

            // Injection runs in PreStart, so the [Inject] properties of the persistent managers
            // are set before Start calls them.
            foreach (IPersistent persistent in Persistents) {
                Binder.injector.Inject(persistent);
            }


            statistics = new StatisticsLogic();

            // Hooked in PreStart rather than Start, so quests that register during their managers'
            // Start are already caught.
            StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event += OnSubscribeTimeUpdate;
            StaticEvent<UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event += OnUnSubscribeTimeUpdate;
        }
        
        protected override void Start() {
            base.Start();
            
            DailyQuests.Start();
            visitorQuests.Start();
            juiceQuests.Start();
            DailyBonus.Start();
        }

        protected override void CleanUp() {
            base.CleanUp();
            
            // The handlers are removed before the managers are destroyed and nulled, so later
            // event sends no longer reach this component.
            StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event -= OnSubscribeTimeUpdate;
            StaticEvent<UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event -= OnUnSubscribeTimeUpdate;

            persistentInterfaces = null;
            juiceQuests.OnDestroy();
            juiceQuests = null;
            visitorQuests.OnDestroy();
            visitorQuests = null;
            statistics.Destroy();
            statistics = null;
            DailyQuests.OnDestroy();
            DailyQuests = null;
            DailyBonus.Destroy();
            DailyBonus = null;
        }

        protected override void Update() {
            base.Update();
            // An indexed loop is used because a foreach over a List throws if UpdateTime causes a
            // subscribe or unsubscribe that changes the list during iteration.
            for (int i = 0; i < questTimers.Count; ++i) {
                questTimers[i].UpdateTime();
            }
        }

        /// <summary>
        /// The match is by reference equality on the interface. A second registration of the same
        /// quest only logs an error and leaves the list unchanged.
        /// </summary>
        private void OnSubscribeTimeUpdate(IBaseQuestLogicTime quest) {
            foreach (var item in questTimers) {
                if (item == quest) {
                    Debug.LogError("trying to add quest second time");
                    return;
                }
            }
            questTimers.Add(quest);
        }

        /// <summary>
        /// Removes the first matching entry and returns at once, so the foreach enumerator is never
        /// advanced after the list changed. A quest that was never registered only logs an error.
        /// </summary>
        private void OnUnSubscribeTimeUpdate(IBaseQuestLogicTime quest) {
            foreach (var item in questTimers) {
                if (item == quest) {
                    questTimers.Remove(item);
                    return;
                }
            }
            Debug.LogError("Can't unsubscribe");
        }
    }
}
