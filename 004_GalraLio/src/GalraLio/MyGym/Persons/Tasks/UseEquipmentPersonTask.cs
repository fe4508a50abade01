/*
 * Keeps a person exercising on a given piece of equipment, using the exercise at index Tier of its
 * estate type. The exercise lasts for Duration, or until ForceOver is set when Duration is
 * TimeSpan.MaxValue. While it runs, the task ties the person's selection to the equipment's
 * selection. Clicking the person requests the equipment's selection. Selecting or deselecting the
 * equipment selects or deselects the person. Selecting the person shows the HUD skip panel for
 * Skippable. OnStart subscribes these handlers and OnComplete removes them and releases the
 * equipment, so the two must run as a pair.
 */
using System;
using strange.extensions.signal.impl;
using DG.Tweening;
using UnityEngine;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Persons.Views;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.HUD;

namespace GalraLio.MyGym.Persons.Tasks
{
    public class UseEquipmentPersonTask : PersonTask, IEquipmentTask
    {
        [Inject]
        public IDateTime DateTime { get; set; }
        [Inject]
        public InteractionHub InteractionHub { get; set; }
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }
        [Inject]
        public ISelector Selector { set; get; }

        [Inject] public SelectableSelectionChanged SelectableSelectionChanged { get; set; }

        [Inject]
        public IEquipmentInteractionProvider EquipmentInteractionProvider { get; set; }
        
        public IEquipmentInfo EquipmentInfo { get; set; }
        private Equipment Equipment { get; set; }
        public IEquipmentActor EquipmentActor { get; set; }
        /// <summary>
        /// Indexes the estate type's exercises by Tier, so Tier must be a valid index there.
        /// </summary>
        public Exercise Exercise => EquipmentInfo.estateType.exercises[Tier];
        public ISkippable Skippable { get; set; }
        public int Tier { get; set; }
        public TimeSpan Duration { get; set; }
        private IHandler clickHandler;
        private IHandler clickOnEquipHandler;
        public DateTime EndTime { get; set; }
        public bool ForceOver { get; set; }
        /// <summary>
        /// When set before start, the end time counts from this moment instead of from now.
        /// </summary>
        public DateTime? StartedAt { get; set; }
        
        protected override bool OnStart()
        {
            Equipment = (Equipment) EquipmentInfo;

            // With no exercise at this tier nothing is started and EndTime keeps its value, by
            // default DateTime.MinValue, so the task completes on its first update.
            if (Exercise == null) {
                Equipment = null;
                EquipmentActor = null;
                return true;
            }

            EquipmentActor = EquipmentInteractionProvider.ActorOf(Equipment);
            Equipment.StartPendingExercise(PersonData.NewPersonaId, Exercise, speed: 1.0f);
            
            var navPoint = EquipmentActor.StartUsingEquipment(PersonView.transform, Tier);
            PersonView.NavigationController.StopMovement();
            PersonView.NavMeshAgent.enabled = false;
            PersonView.BodyController.SetAnimation(nameof(AnimationState.Equipment), Exercise.characterAnimation);
            PersonView.transform.position = navPoint.position;
            PersonView.transform.rotation = navPoint.rotation;
            
            // A separate branch is needed because adding TimeSpan.MaxValue to a time would
            // overflow DateTime and throw.
            if (Duration != TimeSpan.MaxValue)
            {
                if (StartedAt != null)
                {
                    // For example, StartedAt 10:00 with a Duration of 30 minutes gives an EndTime
                    // of 10:30, even if the task starts at 10:20.
                    EndTime = StartedAt.Value + Duration;
                }
                else
                {
                    EndTime = DateTime.UtcNow + Duration;
                    StartedAt = DateTime.UtcNow;
                }
            }
            else
            {
                EndTime = System.DateTime.MaxValue;
                StartedAt = StartedAt ?? DateTime.UtcNow;
            }

            clickHandler = InteractionHub.Handle<ClickInteractionEvent<PersonView>>()
                .With(HandleClickOnPerson)
                .WithPriority(20);
            
            EquipmentInteractionProvider.onEquipmentSelected += HandleEquipmentSelected;
            EquipmentInteractionProvider.onEquipmentDeselected += HandleEquipmentDeselected;

            SelectableSelectionChanged.AddListener(OnSomethingSelected);
            
            return true;
        }

        private void HandleEquipmentDeselected(int id)
        {
            // Deselection of any other equipment is ignored.
            if (id != EquipmentInfo.id) return;

            Selector.Deselect(PersonView.Person);
        }

        private void HandleEquipmentSelected(int id, IEquipmentInfo equipmentinfo)
        {
            // Compares by reference after the cast, so only this exact equipment instance counts
            // as mine.
            var isMine = (Equipment) equipmentinfo == EquipmentInfo;
            if (isMine == false)
            {
                Selector.Deselect(PersonView.Person);
                return;
            }
            
            Selector.Select(PersonView.Person);
        }

        private void OnSomethingSelected(ISelectable selectable, bool isSelected)
        {
            if (selectable != PersonView.Person)
            {
                // Selecting another person while this equipment is selected drops the equipment
                // selection, using the same -1 request as OnComplete.
                if (isSelected && selectable?.Type is PersonaSelectionType && EquipmentManager.IsSelected(EquipmentActor.id))
                {
                    EquipmentManager.SelectEquipmentRequest(-1);
                }

                return;
            }

            if (isSelected)
            {
                if (Skippable != null)
                {
                    // The skip panel only appears when a Skippable was supplied.
                    GameObject.FindObjectOfType<HUD>().skipPanel.Display(Skippable, false, null, null, Loc.Get("idDoingExercise"));
                }
            }
            else
            {
                GameObject.FindObjectOfType<HUD>().skipPanel.Hide();
            }
        }

        /// <summary>
        /// Only clicks on this task's own person trigger the request; the return value is true in
        /// both cases.
        /// </summary>
        private bool HandleClickOnPerson(ClickInteractionEvent<PersonView> arg)
        {
            if (arg.View != PersonView)
                return true;
            
            EquipmentManager.SelectEquipmentRequest(EquipmentActor.id);
            
            return true;
        }

        protected override void OnComplete()
        {
            Selector.Deselect(PersonView.Person);
            // The equipment selection is cleared only if it belongs to this equipment, so other
            // selections survive.
            if (EquipmentActor != null && EquipmentManager.IsSelected(EquipmentActor.id))
                EquipmentManager.SelectEquipmentRequest(-1);
            
            EquipmentActor?.StopUsingEquipment();
            EquipmentActor = null;
            Equipment?.EndExercise();
            Equipment = null;
            
            InteractionHub.RemoveHandler(clickHandler);
            InteractionHub.RemoveHandler(clickOnEquipHandler);
            
            EquipmentInteractionProvider.onEquipmentSelected -= HandleEquipmentSelected;
            EquipmentInteractionProvider.onEquipmentDeselected -= HandleEquipmentDeselected;
            SelectableSelectionChanged.RemoveListener(OnSomethingSelected);
            
            base.OnComplete();
        }

        public override UpdateResult OnUpdate(float dt)
        {
            if (ForceOver)
                return UpdateResult.Complete;

            // With EndTime at DateTime.MaxValue this never turns false, so only ForceOver ends the
            // task.
            if (DateTime.UtcNow < EndTime)
                return UpdateResult.Running;
            
            return UpdateResult.Complete;
        }

        public void SpeedUpExercise(float speed)
        {
            // The end time is reset to two seconds from now, whatever time was left. The
            // animator's ExerciseSpeed is tweened from 1 to the given speed over one second.
            EndTime = DateTime.UtcNow + TimeSpan.FromSeconds(2.0);
            DOTween.To(() => 1f, value => PersonView.Animator.SetFloat("ExerciseSpeed", value),
                speed, 1);
            EquipmentActor.ChangeExerciseSpeed(speed);
        }
    }
}
