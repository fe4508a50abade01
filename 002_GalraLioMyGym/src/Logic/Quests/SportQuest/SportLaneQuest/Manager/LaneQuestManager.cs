/*
 * Drives the lane quests through a cycle of phases (Tutorial, WaitForNewQuests as a cooldown, and
 * ProgressAccumulation), each run by its own state object keyed by LaneQuestState. PostConstruct
 * injects and prepares the three states, wires their completion events to advance the cycle, and
 * then starts Tutorial with no data. The parameterless switch moves Tutorial and
 * ProgressAccumulation to WaitForNewQuests and the cooldown to ProgressAccumulation. Each switch
 * releases the current state and starts the next one with the outgoing state's save model, so one
 * model travels between phases. onQuestsUpdated relays completions and quest-logic changes to
 * outside listeners.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Manager
{
    public class LaneQuestManager
    {
        public class LaneQuestPersistentData
        {
            /// <summary>
            /// Json.NET reads and writes this field under the key given here, not under the field
            /// name, so saved data only matches while that key stays unchanged.
            /// </summary>
            [JsonProperty(PropertyName = "fisrtEnter")]
            public bool firstEnter = true;
            public Data.Quests.SportQuest.SportLaneQuestData[]  questDatas;
            public Data.Quests.SportQuest.SportObjectiveData[][] objectiveDatas;
            public LaneQuestState                               questState;
            public TimerFloat                                   questStateTimer;
            public bool                                         isLastProgressAccumulationFailed;
        }

        [Inject]
        public strange.extensions.injector.api.IInjectionBinder Binder { get; set; }

        /// <summary>
        /// Filled once in PostConstruct; every lookup by currentState depends on that having run.
        /// </summary>
        private readonly Dictionary<LaneQuestState, LaneQuestManagerState> states = new Dictionary<LaneQuestState, LaneQuestManagerState>();
        public readonly  UnityEvent                                        onQuestsUpdated = new UnityEvent();

        /// <summary>
        /// With the default of false, a finished cooldown waits for FinishCooldownStateIfCan
        /// instead of advancing by itself.
        /// </summary>
        public Func<bool> CanAutoFinishCooldown = () => false;
        
        public bool IsCurentQuestTutorial => currentState == LaneQuestState.Tutorial;
        /// <summary>
        /// Set when the cooldown completes without auto-finish, and cleared when
        /// FinishCooldownStateIfCan uses it.
        /// </summary>
        private bool readyToFininshCooldownState;
        public  LaneQuestLogic CurrentLaneQuest => states[currentState].LaneQuestLogic;

        private               LaneQuestState                  currentState;
        /// <summary>
        /// Resolves through the current state, so after a switch it returns the new state's model.
        /// </summary>
        private LaneQuestSaveModel persistentData => states[currentState].persistentData;

        [PostConstruct]
        public void PostConstruct()
        {
            states.Add(LaneQuestState.Tutorial,              new LaneQuestManagerTutorialState());
            states.Add(LaneQuestState.WaitForNewQuests,      new LaneQuestManagerCooldownState());
            states.Add(LaneQuestState.ProgressAccumulation, new LaneQuestManagerCollectProgressState());

            foreach (var state in states.Values)
            {
                // Injection runs before Prepare so that the state's injected properties are
                // already set when it prepares.
                Binder.injector.Inject(state, false);
                state.Prepare();
                if (state is LaneQuestManagerCooldownState)
                    state.onStateCompleted.AddListener(() =>
                    {
                        // A null delegate is treated the same as one that returns false.
                        if (CanAutoFinishCooldown != null && CanAutoFinishCooldown())
                            SwitchQuestState();
                        else
                            readyToFininshCooldownState = true;
                        // Raised in both branches, so listeners learn that the cooldown ended even
                        // while the switch still waits.
                        onQuestsUpdated.Invoke();
                    });
                else
                    state.onStateCompleted.AddListener(() => SwitchQuestState());
                state.onQuestLogicUpdated.AddListener(() => onQuestsUpdated.Invoke());
            }

            SwitchQuestState( LaneQuestState.Tutorial, null);
        }

        public bool FinishCooldownStateIfCan()
        {
            lock (this)
            {
                // Returns false outside the cooldown or before it has completed; the flag is
                // cleared before switching, so a repeated call cannot switch twice.
                if (currentState != LaneQuestState.WaitForNewQuests || readyToFininshCooldownState == false)
                    return false;
                readyToFininshCooldownState = false;
                SwitchQuestState();
                return true;
            }
        }

        private void SwitchQuestState()
        {
            // Example: from Tutorial the next phase is WaitForNewQuests, and from WaitForNewQuests
            // it is ProgressAccumulation.
            LaneQuestState next = (currentState == LaneQuestState.Tutorial || currentState == LaneQuestState.ProgressAccumulation)
                                      ? LaneQuestState.WaitForNewQuests
                                      : LaneQuestState.ProgressAccumulation;
            LaneQuestManagerState currentStateState = states[currentState];
            SwitchQuestState(next, currentStateState.persistentData);
        }

        private void SwitchQuestState(LaneQuestState next, LaneQuestSaveModel data)
        {
            // The outgoing state is released before currentState changes, so its listeners and
            // coroutines stop before the next state starts.
            states[currentState].Release();
            currentState = next;
            states[currentState].Start(data);
        }

        public void RestoreData(LaneQuestSaveModel laneQuestPersistentData)
        {
            // Jumps straight to the saved phase; the collect state sees a model already marked
            // ProgressAccumulation and resumes its timer instead of resetting it.
            SwitchQuestState(laneQuestPersistentData.questState, laneQuestPersistentData);
        }


        public LaneQuestSaveModel GetPersistentData()
        {
            return persistentData;
        }

        public void PushTimer(TimeSpan timeSpan)
        {
            // Time is passed to the state as float seconds.
            states[currentState].FastForwardTimer((float) timeSpan.TotalSeconds);
        }

        public void StartTutorialQuest()
        {
            SwitchQuestState(LaneQuestState.Tutorial,null);
        }
        
        public ISkippable CurrentSkippable => states[currentState].Skippable;
    }
}
