/*
 * Chooses, starts and finishes scenario tutorials and persists which ones are done. OnGameStarted
 * builds the session's candidates from the provider, then injects those that pass the finished and
 * mode filters and keeps the ones whose Init succeeds. StartNeededSequences starts the
 * highest-priority needed candidate when none is current. Completion records the Id in the save
 * model, lifts the HUD and save blocks, saves and queues the next selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logic.FacadesBase;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Strange.Signals.Tutorial;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Scenarios;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial
{
    public class LogicTutorial : LogicComponent<PresentationTutorial, LogicTutorial>,
                                 IPersistent<TutorialSaveModel>
    {
        /// <summary>
        /// TutorSequenceBase sequences; they are pruned of finished IDs and destroyed in CleanUp.
        /// </summary>
        private List<TutorSequenceBase> sequences = new List<TutorSequenceBase>(32);

        //save data
        private TutorialSaveModel savedData = new TutorialSaveModel();
        private bool isInitialStart = false;

        /// <summary>
        /// Candidates for this session, rebuilt in OnGameStarted; a sequence leaves the list when
        /// it finishes or is aborted.
        /// </summary>
        private List<TutorialSequence> tutSequences = new List<TutorialSequence>();

        /// <summary>
        /// Null when no tutorial runs; it is set only after the scenario runner has been started.
        /// </summary>
        private TutorialSequence currentTutorial = null;

        [Inject] public GameStarted GameStarted { get; set; }
        [Inject] public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }
        [Inject] public Game Game { get; set; }
        [Inject] public ITutorialsProvider TutorialsProvider { get; set; }
        [Inject] public IScenarioRunner ScenarioRunner { get; set; }
        [Inject] public ForceTutorialStart ForceTutorialStart { get; set; }
        [Inject] public OnTutorialFinished OnTutorialFinished { private get; set; }
        [Inject] public OnTutorialStarted OnTutorialStarted { get; set; }
        [Inject] public TutorialStateProvider TutorialStateProvider { get; set; }
        [Inject] public ReloadGym ReloadGym { get; set; }

        public PresentationTutorial Presenter => epm;

        public bool ForceBlockTutorialsStart { get; set; }

        public Priority LoadPriority => Priority.HigestPriority;

        /// <summary>
        /// A non-blocking current tutorial reads as false here, yet it still stops
        /// StartNeededSequences.
        /// </summary>
        public bool IsAnyTutorialRunning => currentTutorial != null && currentTutorial.IsBlocking;

        public bool TutorialsEnabled => !LocalDebugData.NoTutorialsMode;

        [PostConstruct]
        public void PostConstruct()
        {
            TutorialStateProvider.LogicTutorial = this;
            ReloadGym.AddListener(CleanCurrentTutorial);
        }

        protected override void CleanUp()
        {
            ReloadGym.RemoveListener(CleanCurrentTutorial);
            sequences.ForEach(i =>
            {
                i.OnDestroy();
            });
            sequences.Clear();
        }

        public bool IsTutorialRunning<T>() => currentTutorial is T;

        /// <summary>
        /// True when no remaining candidate is of type T, including when T was never a candidate or
        /// was filtered out.
        /// </summary>
        public bool IsTutorialFinished<T>() => tutSequences.All(s => !(s is T));

        public void StartNeededSequences()
        {
            // Only one tutorial runs at a time. Any current tutorial, blocking or not, stops
            // selection, as do the no-tutorials debug mode and ForceBlockTutorialsStart.
            if (!TutorialsEnabled || ForceBlockTutorialsStart || currentTutorial != null)
            {
                return;
            }

            // The highest Priority wins. OrderByDescending is stable, so ties go to the earlier
            // sequence in provider order.
            var nextTut = tutSequences.Where(s => s.IsNeeded)
                                      .OrderByDescending(sequence => sequence.Priority)
                                      .FirstOrDefault();

            if (nextTut != null)
            {
                StartTutorial(nextTut.Id);
            }
        }

        public override void OnGameStarted(GameStartedData startedData)
        {
            base.OnGameStarted(startedData);
            isInitialStart = startedData.IsInitialSave;

            // Finished ids come from savedData, so the saved model must be loaded before this for
            // finished tutorials to stay hidden.
            tutSequences = TutorialsProvider
                .GetTutorialSequences()
                .Where(sequence => !savedData.FinishedTutorials.Contains(sequence.Id))
                .Where(sequence => sequence.IsAvailableOn(Game.Mode))
                .ToList();

            foreach (var sequence in tutSequences)
            {
                // Injection comes before Init because subclass Init and IsNeeded read injected
                // managers.
                Binder.injector.Inject(sequence);
            }

            // A sequence whose Init returns false is gone for the rest of the session.
            tutSequences = tutSequences
                          .Where(sequence => sequence.Init())
                          .ToList();
            
            // Forced starts go straight to StartTutorial and bypass the checks in
            // StartNeededSequences.
            ForceTutorialStart.AddListener(StartTutorial);

            ClearFinishedTutorials();
        }

        private void StartTutorial(string id)
        {
            // Only current candidates can be started; a finished, aborted or rejected id throws.
            var tut = tutSequences.FirstOrDefault(sequence => sequence.Id == id);

            if (tut == null)
            {
                throw new Exception($"Can not fnd tutorial '{id}'");
            }

            if (tut.BlockHud)
            {
                Presenter.SetHudState(false);
            }

            if (tut.NeedBlockGameSave)
            {
                ChangeSaveBehaviour.Dispatch(SaveBehaviour.SaveDisabled, SaveBlockingContext.Tutorial);
            }

            ScenarioRunner.Run(tut);

            currentTutorial = tut;
            OnTutorialStarted.Dispatch();
        }

        /// <summary>
        /// Also bound to ReloadGym, so a reload stops the tutorial without adding it to
        /// FinishedTutorials. The tutorial only leaves this session's candidates.
        /// </summary>
        private void CleanCurrentTutorial()
        {
            if (currentTutorial == null)
            {
                return;
            }

            ScenarioRunner.Stop(currentTutorial.Id);

            // Saving is re-enabled only in main mode, so outside it the save block set by
            // StartTutorial stays.
            if (currentTutorial.NeedBlockGameSave && Game.IsInMainMode)
            {
                ChangeSaveBehaviour.Dispatch(SaveBehaviour.SaveEnabled, SaveBlockingContext.Tutorial);
            }

            if (currentTutorial.BlockHud)
            {
                Presenter.SetHudState(true);
            }

            tutSequences.Remove(currentTutorial);
            currentTutorial = null;
        }

        public void CompleteCurrentTutorial()
        {
            // The id must be recorded before CleanCurrentTutorial clears currentTutorial. Calling
            // this with no current tutorial dereferences null.
            savedData.FinishedTutorials.Add(currentTutorial.Id);

            CleanCurrentTutorial();

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            // The next selection is queued through Coroutiner with zero delay instead of being
            // called inline.
            Coroutiner.DelayedInvoke(StartNeededSequences, 0);

            OnTutorialFinished.Dispatch();

            ClearFinishedTutorials();
        }

        private void ClearFinishedTutorials()
        {
            // Filters the TutorSequenceBase list against the saved finished IDs; tutSequences is
            // filtered in OnGameStarted.
            sequences = sequences.Where(sequence => !savedData.FinishedTutorials.Contains(sequence.ID)).ToList();
        }

        #region IPersistent

        void IPersistent.InitDefaultData()
        {
            //nothing here...
        }

        bool IPersistent<TutorialSaveModel>.Deserialize(TutorialSaveModel obj)
        {
            savedData = obj;
            return true;
        }

        TutorialSaveModel IPersistent<TutorialSaveModel>.Serialize()
        {
            return savedData;
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            ClearFinishedTutorials();
        }

        void IPersistent.OnLoadSkipped()
        {
            ClearFinishedTutorials();
        }

        #endregion
    }

    /// <summary>
    /// Flag holder read by LinaGymTutorialSequence.IsNeeded; setting the flag makes that tutorial
    /// eligible at the next selection.
    /// </summary>
    public class TutorialSharedState
    {
        public bool LinaGymTutorialNeeded { get; set; }

        public void Reset()
        {
            LinaGymTutorialNeeded = false;
        }
    }
}
