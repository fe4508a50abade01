/*
 * Runs the progress-accumulation phase, a timed window in which all lane quests must be claimed.
 * Start either resumes a model already in this phase or, when arriving from another phase, gives
 * the model a fresh timer of one day per objective entry and marks it as this phase. The phase
 * ends in one of two ways: through OnQuestClaim once every quest is claimed, which generates the
 * sequence reward, or through StateTimer or FastForwardTimer when time runs out, which sets
 * isLastProgressAccumulationFailed. Both paths raise onStateCompleted, and the manager answers
 * that by calling Release, which removes the claim listener and stops the timer coroutine.
 */
using System;
using System.Collections;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Manager
{
    public class LaneQuestManagerCollectProgressState : LaneQuestManagerState
    {
        private            bool isStateRestored;
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IAnalytics Analytics { get; set; }

        /// <summary>
        /// Seconds in the given number of days, computed in int before conversion; for example, 3
        /// gives 3 * 86400 = 259200.
        /// </summary>
        private static readonly System.Func<int, float> CollectingTimeGetter = questsCount => questsCount * 60 * 60 * 24;

        public override string DebugStateName => "Collect progress";

        public override void Start(LaneQuestSaveModel oldData)
        {
            // oldData is dereferenced here before anything else, so starting this state with a
            // null model throws.
            if (oldData.questState == LaneQuestState.ProgressAccumulation)
            {
                // Only this resume branch sets the flag, which FastForwardTimer reads to decide
                // whether to send the analytics event.
                isStateRestored = true;
                persistentData = oldData;
                LoadQuestFromPersistent();
                QuestClaimed.AddListener(OnQuestClaim);
                StartCoroutine(StateTimer());
            }
            else
            {
                isStateRestored = false;
                persistentData = oldData;

                // The timer length comes from the number of entries in objectiveDatas, not from
                // questDatas.
                float time = CollectingTimeGetter(persistentData.objectiveDatas.Length);
                persistentData.questStateTimer  = new TimerFloat(time);
                // The shared model is changed in place, so a later save or restore sees it as
                // already in this phase.
                persistentData.questState       = LaneQuestState.ProgressAccumulation;
                
                LoadQuestFromPersistent();
                QuestClaimed.AddListener(OnQuestClaim);
                StartCoroutine(StateTimer());
                SportLaneQuestLogic.ResetSequenceReward();
                
                base.Start(oldData);
            }
        }

        private void OnQuestClaim(BaseQuestLogic<SingleSportLaneQuest, Data.Quests.SportQuest.SportLaneQuestData> quest)
        {
            // The check runs on every claim, so the phase completes on the claim that leaves no
            // quest unclaimed.
            if (LaneQuestLogic.GetQuestList().All(q1 => q1.Claimed))
            {
                SportLaneQuestLogic.GenerateSequenceReward();
                
                persistentData.isLastProgressAccumulationFailed = false;
                onStateCompleted.Invoke();
            }
        }

        private IEnumerator StateTimer()
        {
            // Polls once per frame; a null timer also ends the wait and is counted as a failure.
            while (persistentData.questStateTimer != null && persistentData.questStateTimer.SecondsToFinish > 0f)
                yield return null;

            Debug.Log("LaneQuests: state progress accumulation failed by timer...");

            persistentData.isLastProgressAccumulationFailed = true;
            onStateCompleted.Invoke();
        }

        public override void Release()
        {
            QuestClaimed.RemoveListener(OnQuestClaim);
            StopAllCoroutines();
        }

        public override void FastForwardTimer(float totalSeconds)
        {
            // Does nothing when there is no model or timer yet.
            if (persistentData?.questStateTimer == null)
                return;
            persistentData.questStateTimer.FastForward(totalSeconds);

            // Anything at or under one second counts as expired; for example, 0.5 s left after a
            // push ends the phase at once rather than waiting for the coroutine.
            if (persistentData.questStateTimer.SecondsToFinish <= 1f)
            {
                // The phase is marked failed; only one resumed from a save is reported to
                // analytics.
                if (isStateRestored)
                {
                    Debug.Log("LaneQuests: state progress accumulation failed by timer...");
                
                    persistentData.isLastProgressAccumulationFailed = true;
                    // The manager's handler switches phases and releases this state inside this
                    // call, so the analytics event below is sent after the switch.
                    onStateCompleted.Invoke();   
                    Analytics.GameEvent("Sport Lane Quest Failed", new GameEventParam("Level", PlayerProfile.level));
                }
                else
                {
                    persistentData.isLastProgressAccumulationFailed = true;
                    onStateCompleted.Invoke();  
                }
            }
        }

        protected override void LoadQuestFromPersistent()
        {
            base.LoadQuestFromPersistent();
            
            if (persistentData != null && persistentData.questDatas.Length > 0)
                for (int i = 0; i < persistentData.questDatas.Length; i++)
                {
                    var questData = persistentData.questDatas[i];
                    // Null or empty type ids are filled by position from QuestTypeIds, so that
                    // list needs at least as many entries as questDatas.
                    if (questData.questTypeId == null || questData.questTypeId == string.Empty)
                        questData.questTypeId = LaneQuestManagerState.QuestTypeIds[i];
                }
        }
    }
}
