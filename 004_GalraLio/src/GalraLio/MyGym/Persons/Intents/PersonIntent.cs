/*
 * Defines a person's intent as a base class. Once it is given a task queue and a view, it starts
 * itself and listens for the queue emptying. Subclasses queue tasks and call FireIntentComplete,
 * which runs cleanup before raising IntentComplete. WalkAroundIntent queues a walk to a despawn
 * zone and then a kill task.
 */
using System;
using GalraLio.MyGym.Core.Strange;
using strange.extensions.command.impl;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Persons.Tasks;
using GalraLio.MyGym.Persons.Views;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors.Settings;


namespace GalraLio.MyGym.Persons.Intents
{
	public abstract class PersonIntent
	{
		public PersonView View { get; private set; }

        protected TasksQueue Queue;

        public event Action<PersonIntent> IntentComplete;

        public void Init(TasksQueue queue, PersonView view)
        {
            Queue = queue;
            // Subscribed before Start runs, so an emptying caused by the subclass's own first
            // tasks already reaches OnTasksAreOver.
            Queue.BecomeEmpty += OnTasksAreOver;
            View = view;

            // Start relies on Queue and View, which is why both are assigned before it is called.
            Start();
        }

        protected abstract void Start();

        protected virtual void OnTasksAreOver()
        {
            
        }

        protected void FireIntentComplete()
        {
            // Cleanup runs before listeners are notified, so handlers of IntentComplete see an
            // intent that has already cleaned up.
            CleanUp();
            IntentComplete?.Invoke(this);
        }

        protected virtual void CleanUp()
        {
            
        }
    }

    public class WalkAroundIntent : PersonIntent
    {
        protected override void Start()
        {
            Queue.AddTasksAndStartNext(
                new GoToPersonTask(new ZoneDestination("passerby_despawn"), new MovementSettings(MovementMode.Normal, blendAnimations: true, priorityDelta: 15, jumpDelta: -1)),
                new KillPersonTask()
                );
        }
    }
}
