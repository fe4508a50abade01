/*
 * Defines the task result codes and the base class for person tasks. Start calls the OnStart hook
 * and then marks the task started. Update polls OnUpdate and calls OnComplete whenever the result
 * is not Running. Subclasses also get helpers that send animations to the view's body controller.
 */
using DG.Tweening;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Persons.Views;
using GalraLio.MyGym.View.NavigationHelpers;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Settings;
using UnityEngine.AI;
using UnityEngine;


namespace GalraLio.MyGym.Persons.Tasks
{
    public enum UpdateResult
    {
        Running = 0,
        Complete = 1,
        Canceled = 2
    }

    public abstract class PersonTask
    {
        /// <summary>
        /// Set only after OnStart returns, so it is still false while OnStart runs.
        /// </summary>
        public bool WasStarted = false;

        [Inject]
        public ICoroutineProvider Coroutiner { get; set; }

        public PersonView PersonView { get; set; }

        /// <summary>
        /// Shortcut to the view's controller; PersonView must be assigned before this is read.
        /// </summary>
        protected NavigationController NavigationController => PersonView.NavigationController;
        
        public void Start()
        {
            // OnStart's return value is not checked; the task counts as started either way.
            OnStart();
            WasStarted = true;
        }

        protected virtual bool OnStart()
        { 
            return true;
        }

        public UpdateResult Update(float dt)
        {
            var result = OnUpdate(dt);

            // Complete and Canceled both run OnComplete. No flag is kept here, so a caller that
            // keeps updating a finished task runs OnComplete again.
            if (result != UpdateResult.Running)
            {
                OnComplete();
            }

            return result;
        }

        public virtual void OnPostLoad(float timePassed)
        {

        }

        public virtual UpdateResult OnUpdate(float dt)
        {
            return UpdateResult.Running;
        }

        protected virtual void OnAborted()
        {
        }

        protected virtual void OnComplete()
        { 
        }

        protected virtual void OnActivated()
        {
        }

        protected virtual void OnDeactivated()
        {
        }

        public void Deactivate()
        {
        }

        /// <summary>
        /// Sends the category, index and speed to the view's body controller.
        /// </summary>
        protected void SetAnimation(string categoryName, int animationIdx, float speed)
        {
            var navAgent = PersonView.NavMeshAgent;
            if (navAgent != null
                && navAgent.enabled
                && navAgent.hasPath
                && categoryName != CharacterCategory.Walking)
            {
            }
            PersonView.BodyController.SetAnimation(categoryName, animationIdx, speed);
        }

        protected void SetIdle()
        {
            const bool doIdleComplete = true;
            // Because the flag is a constant, IdleComplete is always chosen and IdlePassive is
            // never used.
            SetAnimation(doIdleComplete ? CharacterCategory.IdleComplete : CharacterCategory.IdlePassive, -1, 1f);
        }
    }
}
