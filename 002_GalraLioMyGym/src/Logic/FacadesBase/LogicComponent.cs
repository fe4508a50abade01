/*
 * Provides base classes for injected logic services. After construction, Init subscribes
 * Deconstruct once to the game-mode context removal signal, and Prepare runs PreStart and then
 * Start before announcing that the component has started. The generic variant binds a presenter:
 * Prepare stores it, subscribes both sides between PreStart and Start, and registers Update and
 * LateUpdate with the coroutine provider. OnPresenterDestroyed undoes all of that and then calls
 * CleanUp.
 */
using System.Collections;
using JetBrains.Annotations;
using Logic.FacadesBase;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Serialization;

namespace GalraLio.MyGym.Logic.FacadesBase
{
	public abstract class LogicComponent : ILogic
	{
		[Inject]
		public GameModeContextRemoved GameModeContextRemoved { get; set; }
		[Inject]
		public LogicComponentStartedSignal LogicComponentStartedSignal { get; set; }
		[Inject]
		public ICoroutineProvider Coroutiner { get; set; }
		[Inject]
		public IAnalytics Analytics { get; set; }
		[Inject]
		public IInjectionBinder Binder { get; set; }
		[Inject]
		public SaveRequested SaveRequested { get; set; }
		[Inject]
		public UserSpentSomething UserSpentSomething { get; set; }
		[Inject] 
		public UserGainedSomething UserGainedSomething { get; set; }

		protected LogicComponent()
		{
		}

		/// <summary>
		/// Runs the action one frame later; a null action is ignored.
		/// </summary>
		public void DelayedInvoke(System.Action action)
		{
			Coroutiner.StartCoroutine(DelayedInvokeCoroutine(action));
		}

		[PostConstruct]
		public void Init()
		{
			GameModeContextRemoved.AddOnce(Deconstruct);
		}

		private static IEnumerator DelayedInvokeCoroutine(System.Action action)
		{
			yield return null;
			action?.Invoke();
		}

		public virtual void Prepare()
		{
			PreStart();
			Start();
			LogicComponentStartedSignal.Dispatch(this);
		}

		protected virtual void CleanUp()
		{
		}

		protected virtual void PreStart()
		{
		}

		protected virtual void Start()
		{
		}

		public virtual void OnGameStarted(GameStartedData startedData)
		{
		}

		protected virtual void Deconstruct()
		{
			CleanUp();
		}

		/// <summary>
		/// Enum values other than the two handled here dispatch nothing.
		/// </summary>
		protected void ScheduleSave(ScheduledSaveType type = ScheduledSaveType.SaveOnThisFrame)
		{
			switch (type)
			{
				case ScheduledSaveType.SaveOnThisFrame:
					SaveRequested.Dispatch(SaveType.OnThisFrame);
					break;
				case ScheduledSaveType.SaveSoon:
					SaveRequested.Dispatch(SaveType.Soon);
					break;
			}
		}
	}

	public abstract class LogicComponent<TPresenter, TLogic>
		: LogicComponent, ILogic<TLogic, TPresenter>
		where TPresenter : class, IPresenter<TLogic, TPresenter>
		where TLogic : class, ILogic<TLogic, TPresenter>
	{
		[NotNull]
		protected TPresenter epm;

		/// <summary>
		/// The presenter must be stored before PreStart so that subclasses can use epm there.
		/// </summary>
		public void Prepare(TPresenter presenter)
		{
			epm = presenter;

			PreStart();
			Subscribe(epm);
			epm.Subscribe(this as TLogic);
			Start();
			LogicComponentStartedSignal.Dispatch(this);
			Coroutiner.PerformOnUpdate(Update);
			Coroutiner.PerformOnLateUpdate(LateUpdate);
		}

		/// <summary>
		/// Empty, so context removal never calls CleanUp for presenter-bound components;
		/// OnPresenterDestroyed calls it instead.
		/// </summary>
		protected override void Deconstruct()
		{
		}

		public void OnPresenterDestroyed(TPresenter presenter)
		{
			// The per-frame callbacks stop before unsubscribing, so none of them runs against a
			// half-detached presenter.
			Coroutiner.StopAction(Update);
			Coroutiner.StopAction(LateUpdate);
			Unsubscribe(presenter);
			presenter.Unsubscribe(this as TLogic);
			CleanUp();
		}
		
		protected virtual void Update()
		{
		}

		protected virtual void LateUpdate()
		{
		}

		protected virtual void Subscribe(TPresenter t)
		{
		}

		protected virtual void Unsubscribe(TPresenter t)
		{
		}
	}
}
