/*
 * Runs an ordered list of tutorial steps one at a time. currentStepIdx is -1 when idle, and each
 * step's completion callback advances it. Running past the last step, or a cancel, finishes the
 * sequence and notifies OnSequenceFinished. Subclasses add steps through AddStep before calling
 * Start.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using GalraLio;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Facades;
using strange.extensions.injector.api;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.Tutorial
{
    public abstract class TutorSequenceBase
	{
		public Action<TutorSequenceBase> OnSequenceFinished;

		protected List<TutorStepLogic> Steps { get; } = new List<TutorStepLogic>(32);

		private int currentStepIdx = -1;

		[Inject] public Game Game { get; set; }
		[Inject] public IAnalytics Analytics { get; set; }
		[Inject] public LogicTutorial Logic { get; set; }
		[Inject] public ICoroutineProvider Coroutiner { get; set; }
		[Inject] public IInjectionBinder Binder { get; set; }

		public abstract string ID { get; }

		public PresentationTutorial Presenter => Logic.Presenter;

		public bool IsRunning => CurrentStep != null;

		/// <summary>
		/// Any index outside 0 to Count-1 yields null, which is what IsRunning tests.
		/// </summary>
		protected TutorStepLogic CurrentStep =>
			currentStepIdx > -1 && currentStepIdx < Steps.Count ? Steps[currentStepIdx] : null;

		public virtual bool IsNeeded => false;
		public virtual bool NeedBlockGameSave => false;
		public virtual bool IsRepeatable => false;
		public virtual bool NeedBlockHUD => true;
		public virtual bool TryToSaveAfterCompletion => true;
		public bool WasStarted { get; private set; } = false;

		public virtual bool Init()
		{
			// Steps already present on a non-repeatable sequence mean it was initialized before,
			// so a second Init fails.
			if (!IsRepeatable && Steps.Count > 0)
			{
				Debug.LogError($"[Tutorial] Trying to initialize sequence {ID} for second time!");
				return false;
			}

			return true;
		}

		public virtual void Start()
		{
			if (IsRunning)
			{
				Debug.LogError($"[Tutorial] Trying to run sequence {ID} for second time!");
				return;
			}

			// With no steps, a non-repeatable sequence still completes so listeners hear it
			// finish; a repeatable one just returns.
			if (Steps.Count < 1)
			{
				Debug.LogError($"[Tutorial] There are no steps in sequence {ID}, starting aborted. Try to add steps before Start() method call.");
				if (!IsRepeatable)
				{
					CompleteSequence();
				}
				return;
			}

			currentStepIdx = 0;
			WasStarted = true;
			Debug.Log($"[Tutorial] Starting Sequence {ID}!");
			CurrentStep.Start();

			// Every step gets RunNextStep as a listener here, and CompleteSequence removes all
			// listeners again.
			Steps.ForEach(s => s.onCompletedCallback.AddListener(RunNextStep));
		}

		protected void RunNextStep(bool cancelAllSteps)
		{
			if (cancelAllSteps)
			{
				CompleteSequence();
				return;
			}

			// Example: with three steps, completing step 2 moves the index to 3, CurrentStep
			// becomes null and the sequence completes.
			currentStepIdx++;

			if (IsRunning)
			{
				CurrentStep.Start();
			}
			else
			{
				CompleteSequence();
			}
		}

		protected virtual void CompleteSequence()
		{
			currentStepIdx = -1;

			Debug.Log($"[Tutorial] Sequence {ID} finished!");

			Steps.ForEach(s => s.onCompletedCallback.RemoveAllListeners());

			OnSequenceFinished?.Invoke(this);
		}

		protected TutorStepLogic AddStep()
		{
			var step = new TutorStepLogic();
			// Each step is injected before it is added, so it has its dependencies before Start
			// runs it.
			Binder.injector.Inject(step);
			Steps.Add(step);

			return step;
		}

		public virtual void OnDestroy()
		{
			// Steps are destroyed only for a sequence that was started at least once.
			if (WasStarted)
			{
				Steps.ForEach(s => s.Destroy());
			}
		}
	}

	/// <summary>
	/// UnityEvent carrying one bool, matching the cancelAllSteps parameter of RunNextStep.
	/// </summary>
	public class OnCompleteCallback : UnityEvent<bool>
	{
		
	}
}
