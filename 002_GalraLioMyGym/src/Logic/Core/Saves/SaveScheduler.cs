/*
 * Turns save signals into at most one deferred save per late-update check, or an immediate save.
 * Saves are suppressed while any blocking context is registered or the game has not started.
 * Transactional requests save right away through the same gate. A finished save is dispatched
 * through SaveReady with a transaction.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;

namespace GalraLio.MyGym.Logic.Core.Saves
{ 
	public class SaveScheduler
	{
		[Inject] public SaveRequested SaveRequested { get; set; }
		[Inject] public Game Game { get; set; }
		[Inject] public TransactionalSaveRequested TransactionalSaveRequested { get; set; }
		[Inject] public ICoroutineProvider Coroutiner { get; set; }
		[Inject] public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }
		[Inject] public GameModeContextRemoved GameModeContextRemoved { get; set; }
		[Inject] public SaveReady SaveReady { get; set; }
		[Inject] public ISaver Saver { get; set; }
		
		private bool frameSaveRequested;
		/// <summary>
		/// The list starts with the Initial blocker, so no save happens until a SaveEnabled change
		/// removes that context.
		/// </summary>
		private readonly List<SaveBlockingContext> saveBlockers = new List<SaveBlockingContext>{ SaveBlockingContext.Initial };
		
		[PostConstruct]
		public void Init()
		{
			SaveRequested.AddListener(OnSaveRequested);
			TransactionalSaveRequested.AddListener(OnTransactionalSaveRequested);
			ChangeSaveBehaviour.AddListener(OnChangeSaveBehaviour);
			GameModeContextRemoved.AddListener(OnGameContextRemoved);
			
			// Registers the deferred-save check with the coroutine provider's late update.
			Coroutiner.PerformOnLateUpdate(CheckForSave);
		}

		private void OnGameContextRemoved()
		{
			// Only these three listeners are detached. The SaveRequested listener stays attached.
			TransactionalSaveRequested?.RemoveListener(OnTransactionalSaveRequested);
			ChangeSaveBehaviour?.RemoveListener(OnChangeSaveBehaviour);
			GameModeContextRemoved?.RemoveListener(OnGameContextRemoved);
		}

		private void OnTransactionalSaveRequested(Transaction transaction)
		{
			PerformSave(transaction);
		}
		
		private void OnChangeSaveBehaviour(SaveBehaviour saveBehaviour, SaveBlockingContext context)
		{
			if (saveBehaviour == SaveBehaviour.SaveDisabled)
			{
				// Adding does not check for duplicates. A context disabled twice needs two
				// SaveEnabled changes before it stops blocking.
				saveBlockers.Add(context);
				Debug.Log($"Added save blocker {context}");
			}

			if (saveBehaviour == SaveBehaviour.SaveEnabled)
			{
				// An unknown context only logs an error. List.Remove then returns false and the
				// list is unchanged.
				if(!saveBlockers.Contains(context)) Debug.LogError($"trying to remove {context} blocking context when it wasn't blocking!");
				saveBlockers.Remove(context);
				Debug.Log($"Removed save blocker {context}");
			}
		}

		private void CheckForSave()
		{
			if (!frameSaveRequested)
			{
				return;
			}

			// The flag is cleared before saving, so a request raised during the save schedules
			// another one for a later check.
			frameSaveRequested = false;

			PerformSave();
		}

		private void PerformSave(Transaction transaction = null)
		{
			if (LocalDebugData.NoSaveMode)
			{
				transaction?.CompleteSuccessfuly();
				return;
			}
			// When saving is suppressed, the transaction is still completed successfully even
			// though nothing was written.
			if (saveBlockers.Any() || !Game.HasStarted)
			{
				Debug.LogWarning("Save was not performed - " + string.Join(",", saveBlockers));
				transaction?.CompleteSuccessfuly();
				return;
			}
			// Without a caller transaction, a new one is created, so SaveReady always receives a
			// transaction.
			SaveReady.Dispatch(Saver.CreateSave(), transaction ?? new Transaction());
		}

		private void OnSaveRequested(SaveType saveType)
		{
			// Soon and Big are both deferred. Several requests before the next check produce a
			// single save. SaveType values other than Soon, Big and Immediate do nothing.
			if (saveType == SaveType.Soon || saveType == SaveType.Big)
			{
				frameSaveRequested = true;
				return;
			}

			if (saveType == SaveType.Immediate)
			{
				PerformSave();
			}
		}
	}
}
