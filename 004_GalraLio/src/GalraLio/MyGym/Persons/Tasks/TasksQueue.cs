/*
 * Runs a person's tasks in order, with index 0 being the current one. A task is started lazily: it
 * gets the PersonView, has its dependencies injected through the binder, and is then started.
 * WasStarted prevents a second start. Once StartProcessing hooks Update into the frame loop, each
 * tick updates the top task. When that task stops reporting Running, it is dropped and the next
 * one is started, and BecomeEmpty is raised if none remain. ForceTask deactivates the current task
 * and puts the forced one in front of it, so the deactivated task stays queued behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Persons.Views;
using UnityEngine;

namespace GalraLio.MyGym.Persons.Tasks
{
    public class TasksQueue
    {
        [Inject]
        public IInjectionBinder Binder { get; set; }
        [Inject]
        public ICoroutineProvider Coroutiner { get; set; }

        public event Action BecomeEmpty;
        
        private List<PersonTask> tasks = new List<PersonTask>();
        private PersonTask TopTask => tasks[0];
        private bool HasTasks => tasks.Any();
        private PersonView personView;

        public TasksQueue(PersonView personView)
        {
            this.personView = personView;
        }

        public void AddTasksAndStartNext(params PersonTask[] newTasks)
        {
            tasks.AddRange(newTasks);
            // Only the top task is started; if it is already running, the added tasks just wait.
            StartNextTask();
        }

        public void AddTasks(params PersonTask[] newTasks)
        {
            tasks.AddRange(newTasks);
        }

        public void ForceTask(PersonTask task)
        {
            if (HasTasks)
            {
                TopTask.Deactivate();
            }

            tasks.Insert(0, task);
            StartNextTask();
        }

        private void StartNextTask()
        {
            if (TopTask.WasStarted)
                return;

            TopTask.PersonView = personView;
            // Injection happens right before Start, so injected properties are usable inside
            // OnStart.
            this.Binder.injector.Inject(TopTask, false);
            TopTask.Start();
        }

        public void StartProcessing()
        {
            Coroutiner.PerformOnUpdate(UpdateRoutine);
        }

        public void StopProcessing()
        {
            Coroutiner.StopAction(UpdateRoutine);
        }

        private void UpdateRoutine()
        {
            Update(UnityEngine.Time.deltaTime);
        }

        public void Update(float dt)
        {
            if (!HasTasks)
                return;
            
            if (!TopTask.WasStarted)
            {
                StartNextTask();
            }
            
            var state = TopTask.Update(dt);
            
            if (state == UpdateResult.Running)
                return;

            // Any result other than Running removes the task.
            tasks.RemoveAt(0);

            if (HasTasks)
            {
                StartNextTask();
            }
            else
            {
                BecomeEmpty?.Invoke();
            }
        }

        /// <summary>
        /// Returns the first task of type T in queue order, which need not be the top task.
        /// </summary>
        public bool TryGetTopmost<T>(out T goToPersonTask) where T : PersonTask
        {
            goToPersonTask = null;
            
            var ofType = tasks.OfType<T>().FirstOrDefault();
            if (ofType == null)
                return false;

            goToPersonTask = ofType;
            return true;
        }
    }

}
