/*
 * Runtime state of one person: name, appearance, type and the task queue that drives its view. The
 * constructor links the type back to this persona. Prepare, called once a view exists, starts the
 * queue and the type's first intent; each completed intent asks the type for the next one until it
 * returns null. Selection changes and kill requests go to subscribers as events.
 */
using System;
using strange.extensions.injector.api;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Persons.Intents;
using GalraLio.MyGym.Persons.Tasks;
using GalraLio.MyGym.Persons.Views;
using GalraLio.MyGym.Rooms;
using UnityEngine.Events;

namespace GalraLio.MyGym.Persons
{
	public class Persona : ISelectable
	{
		private readonly IInjectionBinder binder;
		public PersonIntent Intent { get; private set; }
		public PersonTask CurrentTask 
		{
			get
			{
				PersonTask nextTask;

				// Null when the queue has no topmost PersonTask.
				return tasksTasksQueue.TryGetTopmost<PersonTask>(out nextTask) ? nextTask : null;
			}
		}
		private TasksQueue tasksTasksQueue;
		public PersonaType CurrentType { get; }
		public PersonAppearance Appearance { get; set; }
		public int Id { get; private set; }
		public string Name { get; private set; }
		/// <summary>
		/// A new selection type object is made on each read.
		/// </summary>
		public ISelectableType Type => new PersonaSelectionType();

		public void OnChangeSelection(bool isSelectedNow)
		{
			SelectionChanged?.Invoke(isSelectedNow);
		}

		public event Action<bool> SelectionChanged;
		public event Action<Persona> KillRequested;
			
		public Persona(string name, PersonaType currentType, IInjectionBinder binder)
		{
			CurrentType = currentType;
			Name = name;
			this.binder = binder;
			// The type is injected and bound to this persona before any view or queue exists.
			binder.injector.Inject(currentType);
			currentType.Init(this);
		}

		public void Prepare(PersonView view)
		{
			tasksTasksQueue = new TasksQueue(view);
			binder.injector.Inject(tasksTasksQueue);
			tasksTasksQueue.StartProcessing();
			
			TryStartIntent(CurrentType.GenerateInitialIntent(), view);
		}

		private void TryStartIntent(PersonIntent intent, PersonView view)
		{
			Intent = intent;

			if (Intent == null)
			{
				return;
			}

			binder.injector.Inject(intent);
			// The intent gets the injected services, the shared task queue and the view; on
			// completion it re-enters here through OnIntentComplete.
			intent?.Init(tasksTasksQueue, view);
			intent.IntentComplete += OnIntentComplete;
		}

		private void OnIntentComplete(PersonIntent intent)
		{
			intent.IntentComplete -= OnIntentComplete;
			// Unsubscribing first keeps a finished intent from triggering the chain again.
			TryStartIntent(CurrentType.GetNextIntent(), intent.View);
		}

		public void Kill()
		{
			KillRequested?.Invoke(this);
		}

		public void TryToGoTo(Destination destination)
		{
			var movementSettings = new MovementSettings()
			{
				mode = View.Actors.Settings.MovementMode.Go,
				numRetries = -1,
				blendAnimations = false,
				retryDelay = 1f,
				priorityDelta = 11
			};
			
			GoToPersonTask goToTask;
			// An existing topmost move task is retargeted instead of a second one being queued.
			if (tasksTasksQueue.TryGetTopmost<GoToPersonTask>(out goToTask))
			{
				goToTask.UpdateDestinationTo(destination, movementSettings);
			}
			else
			{
				GoToPersonTask newGoToTask = new GoToPersonTask(destination, movementSettings);
				tasksTasksQueue.AddTasksAndStartNext(newGoToTask);
			}
		}
	}

	public class PersonaSelectionType : SelectableType
	{
		
	}
}
